/*
 * Maps each of six equipment slots to a HeroSlot and forwards get, set, remove and emptiness
 * queries to it by slot name. The constructor generates one Empty item and shares that single
 * instance across all six slots. setSeenAllItems walks the slot enum and flags each non-empty item
 * as seen, relying on HeroItemInventory's static empty item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class HeroEquipment {
	public IDictionary<HeroItemModel.SlotName, HeroSlot> slots;

	public HeroEquipment() {
        HeroItem emptyItem = HeroItemFactory.generateHeroItemFromModel(
            BaseModel<HeroItemModel>.findByProperty("Name", "Empty"));

        this.slots = new Dictionary<HeroItemModel.SlotName, HeroSlot>() {
            {HeroItemModel.SlotName.WAR_AXE, new HeroSlot(emptyItem)},
            {HeroItemModel.SlotName.ROUND_SHIELD, new HeroSlot(emptyItem)},
            {HeroItemModel.SlotName.WALL_STRUCTURE, new HeroSlot(emptyItem)},
            {HeroItemModel.SlotName.DEFENCE_TOWER, new HeroSlot(emptyItem)},
            {HeroItemModel.SlotName.VEHICLE, new HeroSlot(emptyItem)},
            {HeroItemModel.SlotName.PLANE, new HeroSlot(emptyItem)}
        };
    }

    public void setItem(HeroItemModel.SlotName slotName, HeroItem heroItem) {
        // The dictionary indexer throws KeyNotFoundException for any slot name outside the six
        // keys, EMPTY included.
        this.slots[slotName].setItem(heroItem);
    }

    public HeroItem getItem(HeroItemModel.SlotName slotName) {
        return this.slots[slotName].getItem();
    }

    public void removeItem(HeroItemModel.SlotName slotName) {
        this.slots[slotName].removeItem();
    }

    public bool isSlotEmpty(HeroItemModel.SlotName slotName) {
        return this.slots[slotName].isEmpty();
    }

    // Sets all items inside the HeroEquipment to seen.
    public void setSeenAllItems() {
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        for(int i=0; i<n; i++) {
            HeroItemModel.SlotName enumVal=(HeroItemModel.SlotName)i;
            if(enumVal == HeroItemModel.SlotName.EMPTY)
                continue;

            HeroItem hItem = getItem(enumVal);
            // isEmptyItem compares against the inventory's static empty item, so a
            // HeroItemInventory must have been constructed before this runs.
            if(HeroItemInventory.isEmptyItem(hItem))
                continue;

            hItem.seen = true;
        }
    }
}
