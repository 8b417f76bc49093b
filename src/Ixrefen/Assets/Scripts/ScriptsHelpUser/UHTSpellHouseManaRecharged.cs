/*
 * Transition that fires once unit production is on for the first spell house on the map; that
 * building is fetched on the first check and cached, so at least one must exist.
 */
using UnityEngine;

public class UHTSpellHouseManaRecharged : UserHelperTransition
{
    private Building _spellHouse;

    public UHTSpellHouseManaRecharged(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_spellHouse == null)
        {
            _spellHouse = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        return Singleton<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID());
      
    }
}
