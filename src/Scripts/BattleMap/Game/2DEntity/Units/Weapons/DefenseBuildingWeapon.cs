/*
 * Building weapon that fires a projectile named after the building's projectile and level. Each
 * shot is subject to a ready check, a critical-hit roll that may raise damage, the building's
 * DamageRadius, a cooldown update and an attack effect.
 */
using UnityEngine;

public class DefenseBuildingWeapon : Weapon {
    
    private string projName;

    public DefenseBuildingWeapon(Building owner, int damage, float rateOfFire, bool showDamageFloatingNumberOnInpact)

        : base((int)TID.TID_WEAPON_SSHOOT, int.MaxValue, int.MaxValue, owner, damage, 0, 0, showDamageFloatingNumberOnInpact, rateOfFire)
    {
        // Built once at construction; projectile "Arrow" at level 3 gives "Arrow3".
        projName = owner.buildingModel.Projectile + "" + owner.buildingModel.Level;
    }

    public override void shootAt(Vector2 pos)
    {
        if (isReadyForNextShot())
        {
           
            base.shootAt(pos);

            int damage = this.damage;
            // tryCriticalHit can change damage through ref and reports whether the hit was
            // critical; the flag goes to the projectile.
            bool criticalHit = tryCriticalHit(ref damage);

            buildingOwner.battleMap.addProjectile(projName, buildingOwner, damage, buildingOwner.buildingModel.DamageRadius, pos, showDamageFloatingNumberOnInpact, criticalHit);
            // The cooldown restarts after the projectile is added, so the next isReadyForNextShot
            // call is gated from this shot.
            UpdateTimeWeaponIsNextAvailable();
            buildingOwner.battleMap.addEffectAndPlay(buildingOwner.buildingModel.AttackEffect);
        }
    }

    public override double getDesirability(double DistToTarget)
    {
        return 90;
    }

    protected override void initializeFuzzyModule()
    {
    }

    public override void render()
    {
        base.render();
    }
}
