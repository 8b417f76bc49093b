/*
 * Singleton state that turns the unit's "selection" customization on when entered and off when
 * left. It casts the entity to Unit, so other entity types throw InvalidCastException.
 */
using UnityEngine;

public class UnitSelectedState : State
{
	private UnitSelectedState ()
	{
	}

	private static UnitSelectedState instance = new UnitSelectedState ();
	public static State Instance {
		get {
			return instance;
		}
	}

	public override void enter (BaseGameEntity entity)
	{
		Unit unit = (Unit)entity;
		unit.setCustomization("selection", true);
	}
	
	public override void execute (BaseGameEntity entity, float dt)
	{
	}
	
	public override void exit (BaseGameEntity entity)
	{
		Unit unit = (Unit)entity;
		unit.setCustomization("selection", false);
	}

	public override bool onMessage (BaseGameEntity agent, Telegram msg)
	{
		return false;
	}
}
