using UnityEngine;

/// <summary>
/// Melee weapon that fires only on a frame after shootNextFrame has raised canShoot. A strike
/// spends a shot, applies critical and preferred-target multipliers in that order, damages the
/// current target, and plays the owner's attack and hit effects. It always reports a desirability
/// of 90, whatever the distance.
/// </summary>
public class WeaponSword : Weapon {
	
	public WeaponSword (Unit owner, int nShoots, int maxShoots, int damage, int criticalHitProb, float criticalHitDamageMult, bool showDamageFloatingNumberOnInpact, float rateOfFire) : 
		base (6, nShoots, maxShoots, owner, damage, criticalHitProb, criticalHitDamageMult, showDamageFloatingNumberOnInpact, rateOfFire) {}
	public override void shootAt (Vector2 pos)
	{
        if (canShoot)
        {
            // Cleared before base.shootAt, which also clears it and restarts the cooldown, so each
            // raise of the flag allows one strike.
            canShoot = false;
            base.shootAt (pos);
            int damageDeliver =  damage;
            bool criticalHit = tryCriticalHit(ref damageDeliver);
            tryPreferedTarget(ref damageDeliver);
            BattleMapGameEntity target = unitOwner.getTargetSys().getTarget();
            if (target != null) {
                Singleton<MessageDispatcher>.Instance.DispatchMsg(0, unitOwner.getID(), target.getID(), MessageType.Msg_TakeHitPoints, damageDeliver);
            }
            sendDamageFloatingNumberMSG(criticalHit, damageDeliver);
            unitOwner.battleMap.addEffectAndPlay (unitOwner.unitModel.AttackEffect);
            unitOwner.battleMap.addEffectAndPlay (unitOwner.unitModel.HitEffect);
        }
	}
	public override double getDesirability (double DistToTarget)
	{
		return 90.0;
	}

	protected override void initializeFuzzyModule ()
	{

	}

    public override void render () {
		base.render();
	}

}
