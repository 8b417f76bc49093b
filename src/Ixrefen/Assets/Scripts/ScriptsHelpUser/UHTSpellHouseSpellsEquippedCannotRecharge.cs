/*
 * Transition that fires when the local save holds a non-empty EQUIP_SPELL_FIRST_TIME value, the
 * main player has spells equipped, and the player's MANA is full. Until that value is seen, each
 * check re-reads it and returns false, so the check that first finds it does not fire either. The
 * spell house tutorial checks it ahead of UHTSpellHouseSpellsEquipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class UHTSpellHouseSpellsEquippedCannotRecharge : UserHelperTransition
{
    bool _alreadySetFirstTime;

    public List<TID> _spells;

    public UHTSpellHouseSpellsEquippedCannotRecharge(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
        _alreadySetFirstTime = !string.IsNullOrEmpty(SaveSys.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
    }

    public override bool checkChangeState()
    {
        if (!_alreadySetFirstTime)
        {
            _alreadySetFirstTime = !string.IsNullOrEmpty(SaveSys.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            return false;
        }

        bool haveSpells = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();


        if (haveSpells)
        {            
            return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA);
        }
        else
        {
            return false;
        }
    }
}
