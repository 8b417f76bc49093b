/*
 * Ice-style area shot for building owners: it creates two AOE instances over the same trigger
 * profile, one sending the weapon's damage and one sending a rage profile built from the building
 * model's ice time and speed/attack-speed changes.
 */
using UnityEngine;

public class AoEDamageAndSlowShoot : AoEWeapon.IAoEOnShoot{
	#region IAoEOnShoot implementation

	public void onShoot (AoEWeapon aoeWeapon)
	{
        if (aoeWeapon.isUnit)
        {
            throw new System.NotImplementedException("AoDamageAndSlowEffect Not implemented for units");
        }
        else
        {
            // The two zeros sit between IceTime and the speed values; the damage AOE is created
            // first, then the slow AOE.
            RageSpell.RageProfile rageProfile = new RageSpell.RageProfile(aoeWeapon.buildingOwner.buildingModel.IceTime, 0, 0, aoeWeapon.buildingOwner.buildingModel.IceSpeedInc, aoeWeapon.buildingOwner.buildingModel.IceAttackSpeedInc);

            new AOE(aoeWeapon.buildingOwner, aoeWeapon.profile, MessageType.Msg_TakeHitPoints, aoeWeapon.damage);
            new AOE(aoeWeapon.buildingOwner, aoeWeapon.profile, MessageType.Msg_StartRage, rageProfile);
        }
	}

	#endregion

}
