/*
 * Builds an AOEMaxCount trigger centered on the spell's cell with the transform-to message type
 * and MaxUnits as its count. Team, entity filter, sharing, TID, rate, timing and radius all come
 * from the spell model. init skips setTrigger and subscribes only to the inner trigger's removal
 * event, so that removal still tears this spell down.
 */
using UnityEngine;

// This class represents a spell that transforms a predefined max number of units in
// range into a unit defined by the spell.
public class UnitTransformSpell : Spell
{
	public UnitTransformSpell() : base()
	{
	}
	
	//-----------------------------------------------------------------------------------
	//  init InitSpell Spell
	//-----------------------------------------------------------------------------------
	public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		// No target is passed, so nothing is recorded in the shared spell registry.
		base.init(world, spellModel, centerCell, null);
                                // Max count trigger
        AOEMaxCount gameTrigger = new AOEMaxCount(this, new GameTrigger.TriggerProfile(spellModel.AffectTeam, 
		                                                                               spellModel.AffectEntities,
                                                                                       spellModel.Shared, 
		                                                                               spellModel.TID, 
		                                                                               spellModel.TriggerTargetPerSec, 
                                                                                       spellModel.StartDelay, spellModel.DurationActive, 
                                                                                       spellModel.Radius, 
                                                                                       centerCell, 
                                                                                       0, 
                                                                                       0, 
		                                                                               new Vector2(), 
                                                                                       0, 
		                                                                               GameTriggerRegion.Shape.Circular), 
                                                  MessageType.Msg_TransformTo, 
                                                  spellModel,
		                                          centerCell,
		                                          spellModel.MaxUnits);
		// The base gameTrigger field stays null here, so the removal handler skips unsubscribing
		// and, by default, destroys this GameObject.
		gameTrigger.gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;
		
		return true;
	}
}
