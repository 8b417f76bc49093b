/*
 * Keeps four equip slots of spell TIDs, each starting as TID_NONE. Equipping, swapping and
 * unequipping update the list and send the server all four slots as integer strings in slot order.
 * equipSpell can skip that send, and it also skips it while a scene is loading. A saved flag
 * records whether a real spell has ever been equipped; it is read once at construction.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik.Game;

public class SpellEquipped 
{
    public const int MAX_SPELLS_EQUIPPED = 4;

    private List<TID> _spells;
    private bool _firstEquipDone;


    public SpellEquipped()
    {
        _spells = new List<TID>();
        for (int i = 0; i < MAX_SPELLS_EQUIPPED; ++i)
        {
            _spells.Add(TID.TID_NONE);
        }

        // Any non-empty stored value counts as done.
        _firstEquipDone = !string.IsNullOrEmpty(SaveSys.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
    }

    public void equipSpell(TID tid, int pos, bool notifyServer = true)
    {
        // pos must be 0 to 3; other values throw from the list indexer.
        _spells[pos] = tid;

        if(notifyServer && Singleton<SceneManager>.Instance.isLoadingScene() == false)
        {
            string[] data = new string[MAX_SPELLS_EQUIPPED];

            for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
            {
                data[i] = _spells[i].ToStringAsInt();
            }
            Client.sendCmd(CMD.SetSpell, this, data);
        }

        if(!_firstEquipDone && tid != TID.TID_NONE)
        {
            _firstEquipDone = true;

            // Written with a different save mode than the local one read in the constructor.
            SaveSys.setString("EQUIP_SPELL_FIRST_TIME", "1", SaveSys.Mode.LocalGoogleCloud);
        }
    }

    public void swapSpellPos(int pos1, int pos2)
    {
        TID swap = _spells[pos1];
        _spells[pos1] = _spells[pos2];
        _spells[pos2] = swap;

        string[] data = new string[MAX_SPELLS_EQUIPPED];

        for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
        {
            data[i] = _spells[i].ToStringAsInt();
        }

        Client.sendCmd(CMD.SetSpell, this, data);
    }

    public void unEquipSpell(int pos)
    {
        _spells[pos] = TID.TID_NONE;

        string[] data = new string[MAX_SPELLS_EQUIPPED];

        for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
        {
            data[i] = _spells[i].ToStringAsInt();
        }

        Client.sendCmd(CMD.SetSpell, this, data);
    }

    public TID getSpellByPos(int pos)
    {
        return _spells[pos];
    }

    public List<TID> getSpells()
    {
        // Returns the live list, so edits by callers change the slots without any server update.
        return _spells;
    }

    public bool haveSpellsEquipped()
    {
        for (int i = 0; i < _spells.Count; ++i)
        {
            if (_spells[i] != TID.TID_NONE)
                return true;
        }

        return false;
    }

    public bool isEquipped(TID tid)
    {
        for (int i = 0; i < _spells.Count; ++i)
        {
            if (_spells[i] == tid)
                return true;
        }

        return false;
    }
}
