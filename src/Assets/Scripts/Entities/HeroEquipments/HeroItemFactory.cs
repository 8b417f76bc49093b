/*
 * Creates HeroItems either from explicit stat values (looked up by model or by model name) or by
 * rolling random stats within a model's ranges. Every path builds a HeroCombatProfile for the hero
 * stats and a CombatProfile for the unit stats, wraps them with the model, and leaves seen at its
 * default of true.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class HeroItemFactory {
    public static HeroItem createHeroItem(int id, HeroItemModel heroItemModel,
        int hitpointsHP, int attackSpeedPercentHP, int damageHP, int criticalHitProbPercentHP, int abilityHP,
        int specialEffectLevelHP, int hitpointsUP, int attackSpeedPercentUP, int damageUP) {
        HeroCombatProfile heroProfile = new HeroCombatProfile(hitpointsHP, attackSpeedPercentHP, damageHP, criticalHitProbPercentHP, abilityHP, specialEffectLevelHP);
        CombatProfile unitProfile = new CombatProfile(hitpointsUP, attackSpeedPercentUP, damageUP);
        return new HeroItem(id, heroProfile, unitProfile, heroItemModel);
    }
    
    public static HeroItem createHeroItem(int id, string itemName,
        int hitpointsHP, int attackSpeedPercentHP, int damageHP, int criticalHitProbPercentHP, int abilityHP,
        int specialEffectLevelHP, int hitpointsUP, int attackSpeedPercentUP, int damageUP) {
        // The model is found by its Name property. The stats passed in are used as given and are
        // not checked against the model's ranges.
        HeroItemModel heroItemModel = BaseModel<HeroItemModel>.findByProperty("Name", itemName);
        return HeroItemFactory.createHeroItem(id, heroItemModel, hitpointsHP, attackSpeedPercentHP,
                                            damageHP, criticalHitProbPercentHP, abilityHP, specialEffectLevelHP,
                                            hitpointsUP, attackSpeedPercentUP, damageUP);
    }

    public static HeroItem generateHeroItemFromModel(HeroItemModel heroItemModel) {
        // Random.Range with int arguments includes the minimum and excludes the maximum, so Min 5
        // and Max 10 roll 5 to 9. When Min equals Max the result is Min.
        int heroHitpoints = UnityEngine.Random.Range(heroItemModel.MinHeroHitpoints, heroItemModel.MaxHeroHitpoints);
        int heroAttackSpeedPercent = UnityEngine.Random.Range(heroItemModel.MinHeroAttackSpeedPercent, heroItemModel.MaxHeroAttackSpeedPercent);
        int criticalHitProbPercent = UnityEngine.Random.Range(heroItemModel.MinCriticalHitProbPercent, heroItemModel.MaxCriticalHitProbPercent);
        int heroDamage = UnityEngine.Random.Range(heroItemModel.MinHeroDamage, heroItemModel.MaxHeroDamage);
        int ability = UnityEngine.Random.Range(heroItemModel.MinAbility, heroItemModel.MaxAbility);
        int specialEffectLevel = UnityEngine.Random.Range(heroItemModel.MinSpecialEffectLevel, heroItemModel.MaxSpecialEffectLevel);
        int hitpoints = UnityEngine.Random.Range(heroItemModel.MinHitpoints, heroItemModel.MaxHitpoints);
        int attackSpeedPercent = UnityEngine.Random.Range(heroItemModel.MinAttackSpeedPercent, heroItemModel.MaxAttackSpeedPercent);
        int damage = UnityEngine.Random.Range(heroItemModel.MinDamage, heroItemModel.MaxDamage);

        HeroCombatProfile heroProfile = new HeroCombatProfile(heroHitpoints, heroAttackSpeedPercent, heroDamage, criticalHitProbPercent, ability, specialEffectLevel);
        CombatProfile unitProfile = new CombatProfile(hitpoints, attackSpeedPercent, damage);

        // Randomly generated items get their id from AdminID.getNextValidID(), whereas
        // createHeroItem keeps the id it is given.
        return new HeroItem(AdminID.getNextValidID(), heroProfile, unitProfile, heroItemModel);
    }
}
