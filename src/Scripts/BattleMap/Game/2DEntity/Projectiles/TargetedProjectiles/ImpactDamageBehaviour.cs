using UnityEngine;

//Behavior of standard dot damage to a target
public class ImpactDamageBehaviour : Projectile.IProjImpactBehaviour {
    #region IProjImpactBehaviour implementation

    /// <summary>
    /// A zero damage radius hits only the entity target, and a null target takes nothing. Any other
    /// radius spreads the same damage through an AOE.
    /// </summary>
    public void impact(Projectile projectile)
    {
        int damage = projectile.damageInflicted;
        
        if(projectile.damageRadius == 0){
            //This projectile hit only one target
            if(projectile.entityTarget != null){
               
                Singleton<MessageDispatcher>.Instance.DispatchMsg(
                    0,
                    projectile.shooter.getID(),
                    projectile.entityTarget.getID(),
                    MessageType.Msg_TakeHitPoints,
                    damage);
                
                // A floating number is sent only for a critical hit, through the shooter's current
                // weapon.
                if(projectile.criticalHit){
					projectile.shooter.getWeaponSys().getCurrentWeapon().sendDamageFloatingNumberMSG(projectile.criticalHit, damage);
                }
            }
        }else{
            //This projectile is at least, an AOE shoot
			AOE.createProjectileAOE(projectile, MessageType.Msg_TakeHitPoints, damage);
        }
    }

    #endregion
}
