/*
 * Area weapon that only deals damage: both constructors forward every argument to AoEWeapon
 * unchanged and attach a new AoEDamageShoot, which applies the weapon's damage over its trigger
 * profile region on each shot.
 */
using UnityEngine;

public class AoDamageWeapon : AoEWeapon {

    /// <summary>
    /// Unit-owned form; non-static unit weapons have their region re-anchored to the unit's cell on
    /// every shot.
    /// </summary>
    public AoDamageWeapon(Unit owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, 
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities)
    
        : base(owner, nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, new AoEDamageShoot())
	{
	}

    /// <summary>
    /// Building-owned form; each shot creates one AOE from the building owner with the shared
    /// profile.
    /// </summary>
    public AoDamageWeapon(Building owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities)
    
        : base(owner, nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, new AoEDamageShoot())
    {
    }
}
