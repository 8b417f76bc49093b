/*
 * On each trigger, copies the model's buff time and percentage modifiers into a RageProfile value
 * and dispatches it immediately to the triggered entity as a start-rage message.
 */
using UnityEngine;

// Generic Rage spell
public class RageSpell : Spell
{
	public RageSpell() : base()
	{
	}

	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
	{
		SpellModel spell = spellModel;
		// BuffTime is cast to float; the four percentage fields go in constructor order.
		RageProfile rage = new RageProfile((float)spell.BuffTime, spell.DamageIncPC, spell.DamageReducePC, spell.MovSpeedIncPC, spell.AttackSpeedIncPC);
		
		Singleton<MessageDispatcher>.Instance.DispatchMsg (0.0f, 0, mapGameEntity.getID(), MessageType.Msg_StartRage, rage);	
	}

	public struct RageProfile
	{
		public float time;

		public int damageDoneInc;
		public int damageRecivedReduced;
		
		public int speed;
		public int attackSpeed;
		
		public RageProfile(float time, int damageDoneInc, int damageRecivedRed, int speed, int attackSpeed)
		{
			this.time = time;
			this.damageDoneInc = damageDoneInc;
			damageRecivedReduced = damageRecivedRed;
			this.speed = speed;
			this.attackSpeed = attackSpeed;
		}
	}
}
