/*
 * Area weapon whose every shot both damages and slows: both constructors forward all arguments to
 * AoEWeapon unchanged and plug in a new AoEDamageAndSlowShoot as the shot strategy.
 */
using UnityEngine;

public class AoDamageAndSlowWeapon : AoEWeapon
{
    /// <summary>
    /// Unit-owned form; AoEDamageAndSlowShoot throws NotImplementedException on its unit branch.
    /// </summary>
    public AoDamageAndSlowWeapon(Unit owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, 
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities)

        : base(owner, nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, new AoEDamageAndSlowShoot())
    {
    }

    /// <summary>
    /// Building-owned form; the slow's duration and speed changes come from the owner's building
    /// model Ice values at each shot.
    /// </summary>
    public AoDamageAndSlowWeapon(Building owner, int nShoots, int maxShoots, int damage, int attackRange, 
        int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact,
        float rateOfFire, GameTriggerRegion.Shape shape, float angleD, bool isStatic, 
        Point eLowerLeft, int eWidth, int eHeight, AffectToTeam affectToTeam, AffectToEntities affectToEntities)

        : base(owner, nShoots, maxShoots, damage, attackRange, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire, shape, angleD, isStatic, eLowerLeft, eWidth, eHeight, affectToTeam, affectToEntities, new AoEDamageAndSlowShoot())
    {
    }
}
