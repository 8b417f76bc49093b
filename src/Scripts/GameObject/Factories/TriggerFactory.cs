/*
 * Builds battle-map triggers. The constructor loads the Trigger prefab once. Each public
 * createGameTrigger call clones it under the container and attaches a LimitedLifeTimeTrigger,
 * initialised with the map, targeting and timing values. It then adds a tile region in the
 * requested shape. Both public overloads pass through the private overload, computing the
 * trigger's center cell from the entity footprint before they do.
 */
using UnityEngine;

/// <summary>
/// Instantiate Trigger Prefab and add the corresponding trigger component
/// </summary>
public class TriggerFactory
{
	private GameObject triggerRef;
	private BattleMap world;
	private Transform triggerContainer;

	public TriggerFactory(BattleMap world, Transform container){
		this.world = world;
		this.triggerContainer = container;

		// Loaded once here and reused as the template for every trigger this factory instantiates.
		triggerRef = Resources.Load<GameObject>("items/triggers/Trigger");
	}

	private GameTrigger createGameTrigger(AffectToTeam affectTeam, AffectToEntities affectEntities,
		bool shared, TID TID, int targetPerSec, float startDelay, float durationActive, Point centerCell){		
		LimitedLifeTimeTrigger gameTrigger = createObjectAndAddComponent<LimitedLifeTimeTrigger>("Trigger");
		gameTrigger.init(world, affectTeam, affectEntities, shared, TID, targetPerSec, 
			centerCell, startDelay, durationActive);
		return gameTrigger;
	}

	public GameTrigger createGameTrigger(GameTrigger.TriggerProfile triggeProf){		
		// The center cell is the lower-left cell plus half the footprint, using integer division.
		// A 3x3 entity at (10,10) centers at (11,11), and a 2x2 entity at (10,10) also gives
		// (11,11).
		GameTrigger gameTrigger = createGameTrigger(triggeProf.affectTeam, triggeProf.affectEntities,
			triggeProf.shared, triggeProf.TID, triggeProf.targetPerSec, triggeProf.startDelay,
			triggeProf.durationActive,
			triggeProf.entityLowerLeft 
			+ new Point(triggeProf.entityWidth / 2, triggeProf.entityHeight / 2));

		// Regions are added after init and use the footprint's lower-left cell, not the center. A
		// shape that matches no case leaves the trigger without a region.
		switch(triggeProf.shape){
		case GameTriggerRegion.Shape.Circular:
			gameTrigger.addCircularTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth,
				triggeProf.entityHeight, triggeProf.tileRange);
			break;
		case GameTriggerRegion.Shape.Cone:
			gameTrigger.addConeTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth,
				triggeProf.entityHeight, triggeProf.tileRange, triggeProf.dir, triggeProf.angleD);
			break;
		case GameTriggerRegion.Shape.Rect:
			gameTrigger.addRectTileRegion(triggeProf.entityLowerLeft, triggeProf.entityWidth,
				triggeProf.entityHeight, triggeProf.tileRange);
			break;
		}

		return gameTrigger;
	}
		
	public GameTrigger createGameTrigger(AffectToTeam affectTeam, AffectToEntities affectEntities,
		bool shared, TID TID, int targetPerSec, float startDelay, float durationActive, int tileRange,
		Point entityLowerLeft, int entityWidth = 1, int entityHeight = 1,
		GameTriggerRegion.Shape shape = GameTriggerRegion.Shape.Circular){		
		GameTrigger gameTrigger = createGameTrigger(affectTeam, affectEntities, shared, TID, targetPerSec,
				startDelay, durationActive,
				entityLowerLeft + new Point(entityWidth / 2,entityHeight / 2));

		// This overload handles only Circular and Rect. A cone needs the profile overload, which
		// also carries a direction and an angle.
		switch(shape){
		case GameTriggerRegion.Shape.Circular:
			gameTrigger.addCircularTileRegion(entityLowerLeft, entityWidth, entityHeight, tileRange);
			break;
		case GameTriggerRegion.Shape.Rect:
			gameTrigger.addRectTileRegion(entityLowerLeft, entityWidth, entityHeight, tileRange);
			break;
		}

		return gameTrigger;
	}
	
	/// <summary>
	/// Clones the prefab, renames the clone, adds a new T component and parents the clone under the
	/// trigger container, then returns the component.
	/// </summary>
	private T createObjectAndAddComponent<T>(string name) where T : MonoBehaviour{
		GameObject triggerStructure = MonoBehaviour.Instantiate(triggerRef);
		triggerStructure.name = name; 
		T addedComponent = triggerStructure.AddComponent<T>();
		triggerStructure.transform.SetParent(triggerContainer);
		return addedComponent;
	}
}
