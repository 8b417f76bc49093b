using UnityEngine;

// This class represents a spell that spawns units at a point, until the max units
// are spawned. They all will disappear after the unit duration of the spell.
public class UnitSpawnerSpell : Spell
{
	public UnitSpawnerSpell() : base()
	{
	}
	
	public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{	
		base.init(world, spellModel, centerCell, null);
		
		UnitModel um = BaseModel<UnitModel>.FindByName(spellModel.Unit, spellModel.UnitLevel);
		
		for(int n = 0; n < spellModel.MaxUnits; ++n)
		{
			// Each spawned unit gets its own ID and appears at the center cell.
			int id = AdminID.getNextValidID();

			Unit unit = world.preSpawnUnitForBattle(um, id);
			
			unit.spawn(centerCell);

			// After UnitDuration, a 99999-point hit is sent to each unit.
			Singleton<MessageDispatcher>.Instance.DispatchMsg (spellModel.UnitDuration, 0, id, MessageType.Msg_TakeHitPoints, 99999); 
		}
		
		return true;
	}
}
