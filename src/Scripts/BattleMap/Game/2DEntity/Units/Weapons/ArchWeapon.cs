/*
 * Single-shot weapon that fires a projectile only while canShoot is set and clears it on firing.
 * Rate of fire 0 is passed to the base.
 */
using UnityEngine;

public class ArchWeapon : Weapon
{	 
    public ArchWeapon(Unit owner, int damage, int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact)

        : base((int)TID.TID_WEAPON_SSHOOT, int.MaxValue, int.MaxValue, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, 0)
     {
     }

	public override void shootAt(Vector2 pos){
		if (canShoot) {
			// Cleared before firing, so another shot waits until canShoot is set to true again.
			canShoot = false;
			
			base.shootAt (pos);

			int damage = this.damage;
			bool criticalHit = false;

            // tryPreferedTarget can change damage through ref before it is passed to the
            // projectile.
            bool canTargetPrefered = tryPreferedTarget(ref damage); 

			if (isUnit) {
				// Radius 0 makes the projectile single-target, and criticalHit stays false. Only
				// unit owners also play an attack effect.
				unitOwner.battleMap.addProjectile (unitOwner.unitModel.Projectile, unitOwner, damage, 0, pos, showDamageFloatingNumberOnInpact, criticalHit);
                unitOwner.battleMap.addEffectAndPlay(unitOwner.unitModel.AttackEffect);
			} else {
				buildingOwner.battleMap.addProjectile (buildingOwner.buildingModel.Projectile, buildingOwner, damage, 0, pos, showDamageFloatingNumberOnInpact, criticalHit);
			}
		 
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
