/*
 * Tracks each entity that the spell's trigger reports in a map from entity ID to a small state
 * value. On the first report for an entity, the spell dispatches an affected message and marks the
 * entity triggered. On later reports, it checks whether the entity touches a circle of radius
 * MinRadius around the center cell; if so, it dispatches a completion message and marks the entity
 * completed. isValidSpellForEntity and triggerAgain read the same map, so init must run before any
 * trigger fires.
 */
using System.Collections.Generic;
using UnityEngine;
using static Utils;

// Moves all units who cross the region of influence to the next position of the squad if
// this position is inside the radius of influence
public class MoveToAreaSpell : Spell
{
	const byte STATE_UNIT_NOT_TRIGGERED = 0;
	const byte STATE_UNIT_TRIGGERED = 1;
	const byte STATE_UNIT_COMPLETED = 2;

	/// <summary>
	/// Entity ID to a STATE_UNIT_* value; an entity with no key has not been reported yet.
	/// </summary>
	private Dictionary<int, byte> targeted;

	private GameTriggerRegionTileCircle smallRegionOfInfluence;
	
	public MoveToAreaSpell() : base()
	{
	}
	
	public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		base.init(world, spellModel, centerCell, null);

		// Completion circle; getRadius reports the same MinRadius.
		smallRegionOfInfluence = new GameTriggerRegionTileCircle(centerCell, 1, 1, spellModel.MinRadius);
		targeted = new Dictionary<int, byte>();
		return true;
	}
	
	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
	{
		int id = mapGameEntity.getID();
		byte state;
		bool present = targeted.TryGetValue(id, out state);
		
		if(!present)
		{
			setAffectedByMoveToAreaTrigger(id);
			
			targeted[id] = STATE_UNIT_TRIGGERED;	
		}
		else if(present && state == STATE_UNIT_TRIGGERED)
		{
			bool inside = smallRegionOfInfluence.isTouching(mapGameEntity.cell, mapGameEntity.cellsCollW, mapGameEntity.cellsCollH);

			if(inside)
			{
				setCompletedMoveToAreaTrigger(id);
				
				targeted[id] = STATE_UNIT_COMPLETED;	
			}
		}
	}

	private void setAffectedByMoveToAreaTrigger(int entityID)
	{
		Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, entityID, MessageType.Msg_AffectedByMoveToAreaTrigger, this);
	}

	private void setCompletedMoveToAreaTrigger(int entityID)
	{
		Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, entityID, MessageType.Msg_TriggerEffectCompleted, this);
	}

	public int getRadius()
	{
		return spellModel.MinRadius;
	}

	public override bool isValidSpellForEntity(BattleMapGameEntity entity)
	{
		if(base.isValidSpellForEntity(entity))
		{
			byte state;
			bool cond = targeted.TryGetValue(entity.getID(), out state);

			// Entities with no entry return false, as do completed ones; only recorded, not yet
			// completed entities pass.
			return cond && state != STATE_UNIT_COMPLETED;
		}

		return false;
	}

	public override void triggerAgain(int entityID)
	{
		byte state;
		bool cond = targeted.TryGetValue(entityID, out state);
		
		// Dropping the entry restarts the cycle, so the next report dispatches the affected
		// message again; completed entities keep their entry and stay completed.
		if(cond && state != STATE_UNIT_COMPLETED)
		{
			targeted.Remove(entityID);
		}
	}
}
