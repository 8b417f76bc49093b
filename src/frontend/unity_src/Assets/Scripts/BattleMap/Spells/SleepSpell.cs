/*
 * Sends each triggered entity an immediate sleep message carrying the model's BuffTime.
 */
using UnityEngine;

// Generic Sleep spell
public class SleepSpell : Spell
{
	public SleepSpell() : base()
	{
	}
	
	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
	{
		Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, mapGameEntity.getID(), MessageType.Msg_Sleep, spellModel.BuffTime);
	}
}
