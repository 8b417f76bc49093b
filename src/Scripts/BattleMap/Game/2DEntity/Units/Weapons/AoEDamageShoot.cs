/*
 * Creates one AOE that sends the weapon's damage over its trigger profile, using whichever owner
 * the weapon has, unit or building.
 */
using UnityEngine;

public class AoEDamageShoot : AoEWeapon.IAoEOnShoot{
	#region IAoEOnShoot implementation

	public void onShoot (AoEWeapon aoeWeapon)
	{
        if (aoeWeapon.isUnit)
        {
            new AOE(aoeWeapon.unitOwner, aoeWeapon.profile, MessageType.Msg_TakeHitPoints, aoeWeapon.damage);
        }
        else
        {
            new AOE(aoeWeapon.buildingOwner, aoeWeapon.profile, MessageType.Msg_TakeHitPoints, aoeWeapon.damage);
        }
	}
	#endregion
	}
