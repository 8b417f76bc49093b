/*
 * Holds one SpellInfo per spell TID for a player; levels start at 0 unless one is given. Spells
 * are unlocked by scanning every SpellModel row and adding those whose SpellHouseLevel is at most
 * the town level. The scan runs on demand through checkNewSpells, and also whenever the building
 * manager raises a town level change. Adding ignores TIDs already present, and leveling ignores
 * TIDs not present.
 */
using System.Collections.Generic;
using UnityEngine;

// This class holds all spells for a player.
// Every player has one instance of SpellSys
public class SpellSys
{
	private Dictionary<TID,SpellInfo> _spells;
	
	public SpellSys()
	{
		_spells = new Dictionary<TID, SpellInfo>();

        // Update spells when building level up
		if (Singleton<BuildingManager>.Instance != null)
		{
			// Subscribes only if the building manager exists when this object is built.
			Singleton<BuildingManager>.Instance.OnTownLevelChange += checkNewSpellsWithLevel;
		}

		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleFinishLoadScene;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleFinishLoadScene;
	}

	private void handleFinishLoadScene()
	{
	}
	
	public void checkNewSpells()
	{
		int level = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		
		checkNewSpellsWithLevel(level);
	}
	
	private void checkNewSpellsWithLevel(int townHallLevel)
	{
		var spellRows = BaseModel<SpellModel>.getAllExcelRows();
		
		foreach(SpellModel spellModel in spellRows)
        {
            if(!_spells.ContainsKey(spellModel.TID))
            {
				if(spellModel.SpellHouseLevel <= townHallLevel)
				{
					addSpell(spellModel.TID);
				}
            }
		}
	}
	
	public void addSpell(TID newSpell, int level = 0)
	{
		if(!_spells.ContainsKey(newSpell))
		{
			_spells.Add(newSpell, new SpellInfo(newSpell, level));
		}
	}
	
	public void spellLevelUp(TID tid)
	{
		SpellInfo sInfo;
		var success = _spells.TryGetValue(tid, out sInfo);
		if (success)
			sInfo.levelUp();
	}
	
	public void setSpellLevel(TID tid, int level)
	{
		SpellInfo sInfo;
		var success = _spells.TryGetValue(tid, out sInfo);
		if (success)
			sInfo.setLevel(level);
	}
	
	public void setSpells(Dictionary<TID,SpellInfo> spells)
	{
		// Stores the caller's dictionary itself rather than a copy, so later changes through
		// either reference affect both.
		_spells = spells;
	}
	
	public List<SpellInfo> getAllSpellsInfo()
	{
        List<SpellInfo> spllInfo = new List<SpellInfo>();

        foreach(SpellInfo sp in _spells.Values)
        {
            spllInfo.Add(sp);
        }

        return spllInfo;
	}
}
