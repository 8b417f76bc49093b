/*
 * Transition that fires when the local save holds a non-empty EQUIP_SPELL_FIRST_TIME value, the
 * main player has spells equipped, and Requirements reports enough empty MANA for 1. Until that
 * value is seen, each check re-reads it and returns false, so even the check that first finds it
 * does not fire.
 */
using System.Collections.Generic;
using UnityEngine;

public class UHTSpellHouseSpellsEquipped : UserHelperTransition
{
    bool _alreadySetFirstTime;
    
    public List<TID> _spells;

    public UHTSpellHouseSpellsEquipped(UserHelperStateMachine stateMachine)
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
            return Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.MANA, 1);
        }
        else
        {
            return false;
        }
    }
}
