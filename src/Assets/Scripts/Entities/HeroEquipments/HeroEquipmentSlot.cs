/*
 * Holds one equipped item and an empty flag. The constructor and setItem set the flag from whether
 * the item's model is named "Empty", and removeItem clears the item to null and marks the slot
 * empty.
 */
using System;
using UnityEngine;

public class HeroSlot {
    public HeroItem heroItem;
    public bool empty;
    private HeroSlot() {

    }

    public HeroSlot(HeroItem heroItem) {
        this.heroItem = heroItem;
        this.empty = heroItem.heroItemModel.Name.Equals("Empty");
    }

    public void setItem(HeroItem heroItem) {
        this.heroItem = heroItem;
        this.empty = heroItem.heroItemModel.Name.Equals("Empty");
    }

    public void removeItem() {
        this.heroItem = null;
        this.empty = true;
    }

    public HeroItem getItem() {
        return this.heroItem;
    }

    public bool isEmpty() {
        return this.empty;
    }
}
