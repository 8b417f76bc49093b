/*
 * Transition that fires while the first spell house on the map is not selected; the building is
 * fetched on the first check and cached.
 */
using UnityEngine;

public class UHTSpellHouseUnSelected : UserHelperTransition
{
    private Building _building;

    public UHTSpellHouseUnSelected(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        return !_building.getController().isSelected();
    }
}
