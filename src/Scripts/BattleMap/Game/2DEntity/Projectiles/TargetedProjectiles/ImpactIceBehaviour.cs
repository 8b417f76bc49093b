using UnityEngine;

//Behavior of standard damage plus an ice slow on a target
public class ImpactIceBehaviour : Projectile.IProjImpactBehaviour {
    #region IProjImpactBehaviour implementation

    /// <summary>
    /// Deals the normal damage first, then applies a slow using the same split between a single
    /// target and an AOE.
    /// </summary>
    public void impact(Projectile projectile)
    {
		ImpactDamageBehaviour impactDamage = new ImpactDamageBehaviour();
		impactDamage.impact(projectile);

        // The cast requires the shooter to be a Building; any other shooter throws
        // InvalidCastException.
        Building building = (Building)projectile.shooter;
        // The slow's time, speed and attack-speed values come from the shooting building's model;
        // the other two fields are zero.
        RageSpell.RageProfile rageProfile = new RageSpell.RageProfile(building.buildingModel.IceTime, 0, 0, building.buildingModel.IceSpeedInc, building.buildingModel.IceAttackSpeedInc);
		   
		if(projectile.damageRadius == 0){
		    //This projectile hit only one target
		    if(projectile.entityTarget != null)
		    Singleton<MessageDispatcher>.Instance.DispatchMsg(
		        0,
		        projectile.shooter.getID(),
		        projectile.entityTarget.getID(),
		        MessageType.Msg_StartRage,
		        rageProfile);
		}else{
		    //This projectile is at least, an AOE shoot
		    AOE.createProjectileAOE(projectile, MessageType.Msg_StartRage, rageProfile);
		}
    }

    #endregion
}
