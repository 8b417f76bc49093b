/*
 * Produces HeroEquipment empty, from a JSON string, or by adding items one at a time, and
 * serializes equipment back to JSON. Each slot is stored as an array of eleven values: id, model
 * name, six hero-profile stats, then three unit-profile stats. heroEqToJsonStr writes them in this
 * order and the string constructor reads them in the same order. addHeroItem returns the builder,
 * so calls can be chained before getHeroEquipment.
 */
using System;
using UnityEngine;
using C5;
using SimpleJSON;

public class HeroEquipmentBuilder {
    private HeroEquipment heroEquipment;

    public HeroEquipmentBuilder() {
        this.heroEquipment = new HeroEquipment();
    }

    public HeroEquipmentBuilder(string heroEqData) {
        this.heroEquipment = new HeroEquipment();

        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        JSONClass heroEqJson = JSON.Parse(heroEqData).AsObject;
        // Slot i reads JSON entry i - 1, while heroEqToJsonStr writes WAR_AXE as the first entry,
        // so the two line up only while WAR_AXE has the value 1.
        for(int i = (int)HeroItemModel.SlotName.WAR_AXE; i < n; i++) {
            JSONArray hItemJson = heroEqJson[i - 1].AsArray;

            int indx = 0;
            // The id goes through Int32.Parse, which throws on a malformed value; the stat fields
            // use SimpleJSON's AsInt instead.
            int id = Int32.Parse(hItemJson[indx++].Value);
            string itemName = hItemJson[indx++].Value;
            int hitpointsHP = hItemJson[indx++].AsInt;
            int attackSpeedPercentHP = hItemJson[indx++].AsInt;
            int damageHP = hItemJson[indx++].AsInt;
            int criticalHitProbPercentHP = hItemJson[indx++].AsInt;
            int abilityHP = hItemJson[indx++].AsInt;
            int specialEffectLevelHP = hItemJson[indx++].AsInt;
            int hitpointsUP = hItemJson[indx++].AsInt;
            int attackSpeedPercentUP = hItemJson[indx++].AsInt;
            int damageUP = hItemJson[indx++].AsInt;

            HeroItem heroItem = HeroItemFactory.createHeroItem(
                                    id, itemName,
                                    hitpointsHP, attackSpeedPercentHP, damageHP, criticalHitProbPercentHP, abilityHP,
                                    specialEffectLevelHP, hitpointsUP, attackSpeedPercentUP, damageUP);

            this.heroEquipment.setItem((HeroItemModel.SlotName)i, heroItem);
        }
    }

    public static string heroEqToJsonStr(HeroEquipment heroEq) {
        int n = (int)HeroItemModel.SlotName.NUM_SLOT_NAMES;
        JSONClass heroEqJson = new JSONClass();
        // Every value is written as a string, numbers included, and the reader converts them back
        // with Int32.Parse and AsInt.
        for(int i=(int)HeroItemModel.SlotName.WAR_AXE; i<n; i++) {
            HeroItem heroItem = heroEq.getItem((HeroItemModel.SlotName)i);
            JSONArray hItemJson = new JSONArray();
            hItemJson.Add(heroItem.id.ToString());
            hItemJson.Add(heroItem.heroItemModel.Name);
            hItemJson.Add(heroItem.heroProfile.hitpoints.ToString());
            hItemJson.Add(heroItem.heroProfile.attackSpeedPercentage.ToString());
            hItemJson.Add(heroItem.heroProfile.damage.ToString());
            hItemJson.Add(heroItem.heroProfile.criticalHitProbPercent.ToString());
            hItemJson.Add(heroItem.heroProfile.ability.ToString());
            hItemJson.Add(heroItem.heroProfile.specialEffectLevel.ToString());
            hItemJson.Add(heroItem.unitProfile.hitpoints.ToString());
            hItemJson.Add(heroItem.unitProfile.attackSpeedPercentage.ToString());
            hItemJson.Add(heroItem.unitProfile.damage.ToString());
            heroEqJson.Add(hItemJson);
        }

        return heroEqJson.ToString();
    }

    public HeroEquipmentBuilder addHeroItem(HeroItem heroItem) {
        // The slot comes from the item's own model, and the new item replaces whatever that slot
        // held.
        this.heroEquipment.setItem(heroItem.heroItemModel.Slot, heroItem);
        return this;
    }

    public HeroEquipment getHeroEquipment() {
        return this.heroEquipment;
    }
}
