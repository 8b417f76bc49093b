/*
 * Ignores the weapon's profile and damage: each shot adds the level-1 unit-transform spell to the
 * owner's map, at the unit's cell or at the building's centre cell.
 */
using UnityEngine;

public class AoEUnitTransformShoot : AoEWeapon.IAoEOnShoot{
	#region IAoEOnShoot implementation
	public void onShoot (AoEWeapon aoeWeapon)
	{
        if (aoeWeapon.isUnit)
        {
            aoeWeapon.unitOwner.battleMap.addSpell(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNIT_TRANSFORM, 1), aoeWeapon.unitOwner.cell);
        }
        else
        {
            aoeWeapon.buildingOwner.battleMap.addSpell(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNIT_TRANSFORM, 1), aoeWeapon.buildingOwner.centerCell);
        }
	}
	#endregion

}
