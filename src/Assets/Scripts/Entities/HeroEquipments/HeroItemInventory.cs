/*
 * Keeps a list of item slots filled with a shared empty item as a sentinel, plus a count of
 * sentinel entries that drives isFull and getNumNonEmptyItems. The sentinel is static, so each new
 * inventory replaces it for every instance and for the static isEmptyItem check that other classes
 * use. addItem fills the first sentinel slot, setItem adjusts the count when an entry becomes or
 * stops being the sentinel, and incCapacity appends sentinels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using C5;
using System.Linq;

public class HeroItemInventory {
    private IList<HeroItem> items;
    private int maxItems;

    private static HeroItem defaultEmptyItem;

    // contains the number of empty items from the inventory..
    private int nEmptyItems;

	public HeroItemInventory(int maxElements, HeroItem emptyItem) {
        this.items = new List<HeroItem>(maxElements);
        this.maxItems = maxElements;
        defaultEmptyItem = emptyItem;
        this.nEmptyItems = maxElements;

        for(int i=0; i<this.nEmptyItems; i++)
            this.items.Add(defaultEmptyItem);
	}

    // ------------------------------------------STATIC------------------------------------------------
    public static bool isEmptyItem(HeroItem heroItem) {
        // Compares models rather than instances, so any item built from the sentinel's model
        // counts as empty. It throws NullReferenceException if no inventory has been constructed
        // yet.
        return (defaultEmptyItem.heroItemModel == heroItem.heroItemModel);
    }

    public static HeroItem getEmptyItem() {
        return defaultEmptyItem;
    }
    // ------------------------------------------------------------------------------------------------

    public int addItem(HeroItem heroItem) {
        if(!isFull()) {
            for(int i=0; i<this.items.Count; i++)  {
                // Slots are matched by reference to the sentinel, so an item merely built from the
                // Empty model is treated as occupied here and in the count.
                if(this.items[i] == defaultEmptyItem) {
                    this.items[i] = heroItem;
                    this.nEmptyItems--;

                    // The unseen-count event fires only when the added item is unseen and a
                    // listener is attached; setItem and setSeenAllItems never raise it.
                    if(!heroItem.seen && OnNumOfInvItemsUnSeenChanged != null){
                        OnNumOfInvItemsUnSeenChanged(this.getNumOfNonSeenItems());
                    }

                    return i;
                }
            }
        }

        return -1;
    }
    
    public HeroItem getItem(int indx) {
        return this.items[indx];
    }
    
    public bool isItemSeen(int indx) {
        return this.items[indx].seen;
    }

    public bool isEmptyAt(int indx) {
        return (items[indx].heroItemModel == HeroItemInventory.defaultEmptyItem.heroItemModel);
    }
    
    public void setItem(int indx, HeroItem heroItem) {
        // if we're setting a new item at an empty item position, decrement the nEmptyItems..
        if(this.items[indx] == HeroItemInventory.defaultEmptyItem) {
            this.nEmptyItems--;
        }
        
        // if we're re-setting a previous item by an empty item..
        if(heroItem == HeroItemInventory.defaultEmptyItem) {
            this.nEmptyItems++;
        }

        this.items[indx] = heroItem;
    }

    public int getMaxItems() {
        return this.maxItems;
    }
    
    public int getNumNonEmptyItems() {
        // For example, 20 slots holding 3 sentinels give 17.
        return (this.maxItems - this.nEmptyItems);
    }
    
    public IList<HeroItem> getItems() {
        // Returns the live list, so writes made through it bypass nEmptyItems.
        return this.items;
    }

    public HeroItem getDefaultEmptyItem() {
        return HeroItemInventory.defaultEmptyItem;
    }

    // Unconditionally add nItems to the maxItems of the inventory..
    public void incCapacity(int nItems) {
        this.maxItems += nItems;

        for(int i=0; i<nItems; i++) {
            this.items.Add(HeroItemInventory.defaultEmptyItem);
            this.nEmptyItems++;
        }
    }

    public bool isFull() {
        return (this.nEmptyItems == 0);
    }

    public int getNumOfNonSeenItems() {
        int items = 0;

        for(int i=0; i<this.items.Count; i++) {
            if(this.items[i] != HeroItemInventory.defaultEmptyItem && !this.items[i].seen) {
                items++;
            }
        }

        return items;
    }

    public void setSeenAllItems() {
        for(int i=0; i<this.items.Count; i++) {
            if(this.items[i] != HeroItemInventory.defaultEmptyItem && !this.items[i].seen) {
                this.items[i].seen = true;
            }
        }
    }

// EVENTS-----------------
    public event NumOfInvItemsUnSeenChanged OnNumOfInvItemsUnSeenChanged;
}
