/*
 * Sums the stats of equipped items and reports differences, either between two equipments or
 * between the current equipment and the same equipment with one candidate item swapped in. Sums
 * skip the EMPTY slot name and any slot holding an empty item, and they accumulate into a fresh
 * profile, so item profiles are never modified. Each comparison returns other minus current, so a
 * positive field means the alternative has more of that stat. The swap overloads write into the
 * wrapped HeroEquipment for a moment and restore the old item before returning.
 */
using System;
using UnityEngine;
using C5;
using System.Linq;

public class HeroEquipmentStatistics {
    private HeroEquipment heroEquipment;

    public HeroEquipmentStatistics(HeroEquipment hEq) {
        this.heroEquipment = hEq;
    }

    public CombatProfile compareAndGetCombatPSum(HeroEquipment hEqOther) {
        CombatProfile cPThis = getCombatProfileSum(this.heroEquipment);
        CombatProfile cPOther = getCombatProfileSum(hEqOther);
        // The subtraction writes into cPOther, which is a freshly built sum, so neither equipment
        // is touched.
        return cPOther - cPThis;
    }

    public HeroCombatProfile compareAndGetHeroCombatPSum(HeroEquipment hEqOther) {
        HeroCombatProfile cPThis = getHeroCombatProfileSum(this.heroEquipment);
        HeroCombatProfile cPOther = getHeroCombatProfileSum(hEqOther);
        // Works the same way for the six-field hero profiles; the HeroCombatProfile operator
        // applies here, so all six fields are subtracted.
        return cPOther - cPThis;
    }

    // Similar to 'compareAndGetCombatPSum', but now it compares with an HeroItem to swap from.
    // First computes the sum before swaping out.. Does the swap, recomputes the sum and unswap it.
	public CombatProfile compareAndGetCombatPSum(HeroItem heroItemToSwap) {
        CombatProfile cPThis = getCombatProfileSum(this.heroEquipment);

        // we perform the swap..
        HeroItem heroItemOld = this.heroEquipment.getItem(heroItemToSwap.heroItemModel.Slot);
        this.heroEquipment.setItem(heroItemToSwap.heroItemModel.Slot, heroItemToSwap);

        CombatProfile cPOther = getCombatProfileSum(this.heroEquipment);

        // unswap
        this.heroEquipment.setItem(heroItemToSwap.heroItemModel.Slot, heroItemOld);
        return (cPOther - cPThis);
    }

    // Similar to the previous 'compareAndGetCombatPSum', but now we take into account the unitName associated with the item.
    public CombatProfile compareAndGetCombatPSum(HeroItem heroItemToSwap, string unitName, bool allEnabled) {
        // An empty candidate returns an all-zero profile without swapping anything.
        if(HeroItemInventory.isEmptyItem(heroItemToSwap))
            return new CombatProfile();

        // Both sums use the same unitName and allEnabled filter. A candidate that fails the filter
        // contributes nothing, so the result is minus whatever the replaced item contributed.
        CombatProfile cPThis = getCombatProfileSum(this.heroEquipment, unitName, allEnabled);

        // we perform the swap..
        HeroItem heroItemOld = this.heroEquipment.getItem(heroItemToSwap.heroItemModel.Slot);
        this.heroEquipment.setItem(heroItemToSwap.heroItemModel.Slot, heroItemToSwap);

        CombatProfile cPOther = getCombatProfileSum(this.heroEquipment, unitName, allEnabled);

        // unswap
        this.heroEquipment.setItem(heroItemToSwap.heroItemModel.Slot, heroItemOld);
        return (cPOther - cPThis);
    }

    public HeroCombatProfile compareAndGetHeroCombatPSum(HeroItem heroItemToSwap) {
        if(HeroItemInventory.isEmptyItem(heroItemToSwap))
            return new HeroCombatProfile();

        HeroItemModel.SlotName slot = heroItemToSwap.heroItemModel.Slot;
        // The sum is taken before the swap, so the difference reflects only the slot the candidate
        // replaces.
        HeroCombatProfile counterAttackCPThis = getHeroCombatProfileSum(this.heroEquipment);
        
        // we perform the swap..
        HeroItem heroItemOld = this.heroEquipment.getItem(slot);
        this.heroEquipment.setItem(slot, heroItemToSwap);

        HeroCombatProfile counterAttackCPOther = getHeroCombatProfileSum(this.heroEquipment);

        // unswap
        this.heroEquipment.setItem(slot, heroItemOld);
        return (counterAttackCPOther - counterAttackCPThis);
    }

    // returns the difference between the CriticalHitProb of the heroEquipped (this) and
    // the passed one.. NOTE that the CriticalHitProb doesn't depend on the unitActive so it
    // it's not included in this method.
    public int compareHeroCriticalProbSum(HeroEquipment hEqOther) {
        // Adds up the model's MinCriticalHitProbPercent for each equipped item, not the rolled
        // criticalHitProbPercent stored in the item's hero profile.
        int heroCHPThis = 0;
        int heroCHPOther = 0;
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        for(int i=0; i<n; i++) {
            HeroItemModel.SlotName enumVal=(HeroItemModel.SlotName)i;
            if(enumVal == HeroItemModel.SlotName.EMPTY)
                continue;
            
            HeroItem hItemThis = this.heroEquipment.getItem(enumVal);
            if(!HeroItemInventory.isEmptyItem(hItemThis))
                heroCHPThis += hItemThis.heroItemModel.MinCriticalHitProbPercent;
            
            // get the same item from the hEqOther 'heroEquipment'
            HeroItem hItemOther = hEqOther.getItem(enumVal);
            if(!HeroItemInventory.isEmptyItem(hItemOther))
                heroCHPOther += hItemOther.heroItemModel.MinCriticalHitProbPercent;
        }

        // For example, if this equipment sums to 5 and the other to 12, the result is 7.
        return heroCHPOther - heroCHPThis;
    }

    public static CombatProfile getCombatProfileSum(HeroEquipment heroEquipment, string unitName, bool allEnabled = true) {
        CombatProfile unitCombatProfile = new CombatProfile();
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        for(int i=0; i<n; i++) {
            HeroItemModel.SlotName enumVal = (HeroItemModel.SlotName)i;
            if(enumVal == HeroItemModel.SlotName.EMPTY)
                continue;

            HeroItem heroItem = heroEquipment.getItem(enumVal);
            if(HeroItemInventory.isEmptyItem(heroItem))
                continue;

            string heroItemUnitName = heroItem.heroItemModel.AffectUnit;
            // Items with no AffectUnit count only when allEnabled is true, while items naming
            // unitName always count. Take items tagged "", "X" and "Y" with unitName "X":
            // allEnabled true gives the first two, and false gives only "X". With unitName "" an
            // untagged item matches either way.
            if((allEnabled && heroItemUnitName.Equals(string.Empty)) || heroItemUnitName.Equals(unitName)) {
                CombatProfile cp = heroItem.unitProfile;
                // += adds into the fresh accumulator and leaves the item's unitProfile as it was.
                unitCombatProfile += cp;
            }
        }
        return unitCombatProfile;
    }

    public static CombatProfile getCombatProfileSum(HeroEquipment heroEquipment) {
        CombatProfile unitCombatProfile = new CombatProfile();
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        for(int i=0; i<n; i++) {
            HeroItemModel.SlotName enumVal = (HeroItemModel.SlotName)i;
            if(enumVal == HeroItemModel.SlotName.EMPTY)
                continue;

            HeroItem heroItem = heroEquipment.getItem(enumVal);
            if(HeroItemInventory.isEmptyItem(heroItem))
                continue;

            // Unlike the filtered overload, every non-empty item counts whatever its AffectUnit.
            CombatProfile cp = heroItem.unitProfile;
            unitCombatProfile += cp;
        }
        return unitCombatProfile;
    }

    public static HeroCombatProfile getHeroCombatProfileSum(HeroEquipment heroEquipment) {
        HeroCombatProfile heroCombatProfile = new HeroCombatProfile();
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        for(int i=0; i<n; i++) {
            HeroItemModel.SlotName enumVal = (HeroItemModel.SlotName)i;
            if(enumVal == HeroItemModel.SlotName.EMPTY)
                continue;

            HeroItem heroItem = heroEquipment.getItem(enumVal);
            if(HeroItemInventory.isEmptyItem(heroItem))
                continue;

            HeroCombatProfile cp = heroItem.heroProfile;
            heroCombatProfile += cp;
        }
        return heroCombatProfile;
    }

    public static float calculateAttackSpeedHeroCombatProfile(HeroCombatProfile heroCombatProfile, float defaultAttackSpeed) {
        // Dividing by 100f keeps the percentage fractional; integer division would turn any value
        // below 100 into 0. For example, a default of 1.5 with 20% gives 1.5 + 0.3 = 1.8, and a
        // negative percentage lowers the speed.
        return defaultAttackSpeed + defaultAttackSpeed*(heroCombatProfile.attackSpeedPercentage/100f);
    }

    public static int calculateCriticalHitProbHeroCombatProfile(HeroCombatProfile heroCombatProfile, int defaultCriticalHitProb) {
        // Adds percentage points directly, so a default of 10 and a profile value of 5 give 15.
        return defaultCriticalHitProb + heroCombatProfile.criticalHitProbPercent;
    }
}
