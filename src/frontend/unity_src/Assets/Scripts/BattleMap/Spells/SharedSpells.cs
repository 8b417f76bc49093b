/*
 * Maps each entity ID to the list of spells affecting it, where two spells count as the same
 * effect when their models share a TID. Lookup, removal and replacement scan the list from the end
 * and act on the first match, so with duplicate TIDs the most recently added spell is hit.
 * Removing the last spell of an entity leaves its empty list in place; clear drops every entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Keeps track of the spells affecting each entity.
// WARNING! This class must be cleared in order to avoid memory leaks
public class SharedSpells
{
	private IDictionary<int, List<Spell>> affectingSellsOnEntity; // entityID => Spells

	public SharedSpells()
	{
		affectingSellsOnEntity = new Dictionary<int, List<Spell>>();
	}

	public Spell findSpellEqualAffectOnEntity(Spell spell, int entityID)
	{
		List<Spell> list;
		bool present = affectingSellsOnEntity.TryGetValue(entityID, out list);

		if(present)
		{
			int i = list.Count;
			while(i-- > 0)
			{
				if(list[i].spellModel.TID == spell.spellModel.TID)
				{
					return list[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// With skipSearch false, returns false and adds nothing when a matching TID is listed;
	/// otherwise appends, creating the list on the entity's first spell.
	/// </summary>
	private bool tryToApplyEffectOnEntity(Spell spell, int entityID, bool skipSearch = false)
	{
		List<Spell> list;
		bool present = affectingSellsOnEntity.TryGetValue(entityID, out list);

		if(present)
		{
			if(!skipSearch)
			{
				int i = list.Count;
				while(i-- > 0)
				{
					if(list[i].spellModel.TID == spell.spellModel.TID)
					{
						return false; // already present
					}
				}
			}

			list.Add(spell);
		}
		else
		{
			list = new List<Spell>(1)
			{
				spell
			};

			affectingSellsOnEntity.Add(entityID, list);
		}
			
		return true;
	}

	public void applyEffectOnEntity(Spell spell, int entityID)
	{
		// Skips the duplicate check, so a spell whose TID is already listed is appended again
		// rather than rejected.
		tryToApplyEffectOnEntity(spell, entityID, true);
	}

	public bool removeEffectFromEntity(Spell spell, int entityID)
	{
		List<Spell> list;
		bool present = affectingSellsOnEntity.TryGetValue(entityID, out list);
		
		if(present)
		{
			int i = list.Count;
			while(i-- > 0)
			{
				if(list[i].spellModel.TID == spell.spellModel.TID)
				{
					list.RemoveAt(i);

					return true;
				}
			}
		}

		return false;
	}

	public bool overrideEffectFromEntity(Spell newSpell, int entityID)
	{
		List<Spell> list;
		bool present = affectingSellsOnEntity.TryGetValue(entityID, out list);
		
		if(present)
		{
			int i = list.Count;
			while(i-- > 0)
			{
				if(list[i].spellModel.TID == newSpell.spellModel.TID)
				{
					list[i] = newSpell;

					return true;
				}
			}
		}
		
		return false;
	}

	public void clear()
	{
		affectingSellsOnEntity.Clear();
	}
}
