/*
 * Keeps the main player's attacking army in step between unit counts and the battle map's attacker
 * team. Produced units arrive through the production manager's event, and instantiateUnit creates
 * each one, reserves housing space in an army camp and places it on the map. Removal methods first
 * lower counts through the base class, then delete matching units from the attacker team and hand
 * their housing space back. After every add or removal, updatePoblation writes the housing space
 * of these units plus the support system's into the player's POBLATION resource.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

public class AttackSys : UnitsSys
{
	private SupportSys supportSys = null;
	/// <summary>
	/// The constructor subscribes to scene loads only; the production event is hooked once the
	/// battle map scene has loaded.
	/// </summary>
	public AttackSys (SupportSys supportSys) : base (TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
	{
		SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		this.supportSys = supportSys;
	}

	public override int getHousingSpaceAllUnits()
	{
		int hc = base.getHousingSpaceAllUnits();
		if(!isAtMyBase()) {
			hc += moveInfo.army.getHousingSpace(); // when is in transit unitSys don't have units inside them self. I need to add the hc at this point
		}
		return hc;
	}

	// The UnitProductionManager raises this event, Units produced in the VillageScreen sends this event independently if they are inside or no battlemap, BattleMap takes care to instanciate the unit configurating it through the TID and level
	private void onBattleMapSceneWasLoaded ()
	{
		// Unsubscribing first keeps a single subscription however many times the scene loads, so a
		// produced unit is not instantiated twice.
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onUnitCreatedHandler;
	}

	// The Village might have no battlemap and but produce units, so the event. Battlemap only cares about instantiating the unit if they are expected, if the producion time of each training is over.
	private void onUnitCreatedHandler (int buildingID, TID tid, int level, int unitID)
	{
		// Mana results share the event but are skipped; every other TID is placed, passing the
		// producing building so the unit spawns beside it.
		if (tid != TID.TID_MANA) {
			instantiateUnit(unitID, tid, level, buildingID);
		}
	}

	/// <summary>
	/// Walks the profile's prototypes from last to first and removes, for each, its count of units
	/// with that TID and level.
	/// </summary>
	public void removeAnyUnits (UnitProfiles unitProfiles)
	{
		IList<UnitProfiles.UnitP> unitPrototypes = unitProfiles.getUnitPrototypes ();
		int i = unitPrototypes.Count;
		while (i-- > 0) {
			removeAnyUnits (unitPrototypes [i].tid, unitPrototypes [i].level, unitPrototypes [i].count);
		}
	}

	/// <summary>
	/// Zero or negative counts return at once. Otherwise the base class lowers the counts first,
	/// then the attacker team loses units of that TID and level until removeCount are gone; if
	/// fewer exist, all matching ones go.
	/// </summary>
	public override void removeAnyUnits (TID tid, int level, int removeCount)
	{
		if (removeCount <= 0) {
			return;
		}
		base.removeAnyUnits (tid, level, removeCount);
		IList<Unit> units = Singleton<BattleMap>.Instance.getAttackerTeam ().getUnits ();
		int i = units.Count;
		// delete in reverse order
		while (i-- > 0) {
			if (units [i].unitModel.TID == tid &&
              units [i].unitModel.Level == level) {
				// Only units tied to a BuildingResource give their housing space back to its
				// collector.
				BuildingResource bR = units [i].getBuildingAssociated() as BuildingResource;
				if (bR != null) {
					bR.getCollector().take(units [i].unitModel.HousingSpace);
				}

				Singleton<BattleMap>.Instance.getAttackerTeam ().removeUnitAtIndx (i);
				if (--removeCount == 0) {
					break;
				}
			}
		}
		updatePoblation ();
	}

	public void instantiateUnit (int unitID, TID TID, int level, int inBuildingID = -1)
	{
		// I think I have to address this issue somewhere else. UnitsSys is instantiated even if the scene is not loaded
		bool isTheBigmapSceneLoaded = Singleton<SceneManager>.Instance.isBigMapScene ();
		bool isMainPlayerBattleMapSceneCached = SceneManager.Instance.isMainPlayerBattleMapSceneCached ();
		bool isInVillage = Singleton<SceneManager> .Instance.isVillage();

		// Outside the village, with the big map showing and the main player's battle map not
		// cached, no unit is created.
		if (isInVillage == false && isTheBigmapSceneLoaded == true && isMainPlayerBattleMapSceneCached == false) {
			return;
		}

		BattleMap bm = Singleton<BattleMap>.Instance;
		Point pos =  new Point();
		Unit unit = bm.createAndAddUnitToTeam (BaseModel<UnitModel>.getByTID (TID, level), pos, bm.getAttackerTeam (), unitID);
		// Without an army camp that has room, the method returns before counting or placing the
		// unit.
		Building barracks = bm.getBuildingGroup (TID.TID_BUILDING_ARMY_CAMP).getBuildingCanHoldHS (unit.unitModel.HousingSpace);
		if (barracks == null) {
			BuildingGroup group = bm.getBuildingGroup (TID.TID_BUILDING_ARMY_CAMP);
			return;
		}
		(barracks as HousingSpaceHolder).addHousingSpace (unit.unitModel.HousingSpace);
		unit.setBuildingAssociated (barracks);
		// A unit from a production building appears one row below its blocking pivot cell, half
		// its width across, and still has to walk; e.g. pivot (10,4) with cellsCollW 3 gives
		// (11,3). While loading, or with the cached scene behind the big map, it lands on a random
		// empty cell of the camp's area as arrived. Otherwise it starts outside.
		if (inBuildingID != -1) {
			Building inBuildingUnitProds = Singleton<EntityManager>.Instance.getEntityFromID(inBuildingID) as Building;
			pos = inBuildingUnitProds.getBlockingPivotCell () + new Point (inBuildingUnitProds.cellsCollW / 2, -1);
			unit.setArrivedAtBuilding (false);
		} else if (Singleton<SceneManager> .Instance.isLoadingScene () == true || (isTheBigmapSceneLoaded && isMainPlayerBattleMapSceneCached)) {
			EntityLocalArea ea = EntityLocalArea.create (barracks);
			Point ll = ea.lowerLeft;
			Point tr = ea.topRight;
			pos = TileUtils.getRandEmptyCell (bm.map.navGrid, ll, tr);
			unit.setArrivedAtBuilding (true);
		} else {
			pos = EntityLocalArea.getOutsideCell ();
			unit.setArrivedAtBuilding (false);
		}

		unitsInVillage.addUnits (TID, level, 1);
		unit.setCell (pos);
		// The cell is set first so the world position is derived from it in battle map grid space.
		unit.updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);
		updatePoblation ();
	}

	public void updatePoblation ()
	{
		// Both systems share one population figure; e.g. 20 housing space here plus 5 from support
		// gives 25.
		int totalHousingSpaceUsed = getHousingSpaceAllUnits () + supportSys.getHousingSpaceBigMapUnits ();
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer ();
		player.getResourceM ().setCurrentValue(EResource.POBLATION, totalHousingSpaceUsed);
	}

	/// <summary>
	/// After the base clears the counts, every attacker unit tied to a BuildingResource is removed
	/// in reverse order with its housing space returned; units tied to other building types remain.
	/// </summary>
	public override void clearUnitsThatAreInVillage ()
	{
		base.clearUnitsThatAreInVillage();
		BattleMap battleMap = Singleton<BattleMap>.Instance;
		Team team = battleMap.getAttackerTeam();
		IList<Unit> units = team.getUnits();
		int i = units.Count;
		while (i-- > 0) {
			Unit unit = units[i];
			BuildingResource bR = unit.getBuildingAssociated() as BuildingResource;
			if (bR != null) {
				bR.getCollector().take(unit.unitModel.HousingSpace);
				team.removeUnitAtIndx(i);
			}
		}
		updatePoblation();
	} 

	public MovableItem sendUnitsTo (string nodeDestinationID)
	{
		// Both systems are emptied only when a moving item was created, so a refused send leaves
		// the units at home.
		MovableItem localItem = sendUnitsToDest (nodeDestinationID, unitsInVillage, supportSys.getUnitProfiles (), BigMapMoveInfo.Action.WaitThenReturn);
		if (localItem != null) {
			supportSys.clearUnitsThatAreInVillage ();
			clearUnitsThatAreInVillage ();
		}
		return localItem;
	}

	public void identifyWhichUnitsAreSentToSupport ()
	{
		UnitProfiles unitProfileSupport = supportSys.getMoveInfo ().supportArmy;
		IList<Building> allSupportBuildings = Singleton<BattleMap>.Instance.getAllBuidingsByType (TID.TID_BUILDING_SUPPORT_ARMY);

		// Matching totals clear every village unit first.
		if (unitsInVillage.getUnitCount () == unitProfileSupport.getUnitCount ()) {
			clearUnitsThatAreInVillage ();
		}

		IIterator iterator = unitsInVillage.getIterator ();
		while (iterator.hasNext ()) {
			UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iterator.next ();
			TID tid = unitP.tid;
			int level = unitP.level;
			int count = unitP.count;
			UnitProfiles.UnitP askedUnitP = unitProfileSupport.getUnitPrototype (tid);
			int intendedCount = askedUnitP != null ? askedUnitP.count : 0;
			// The expression reduces to intendedCount, so removeAnyUnits gets exactly the count
			// requested for that TID; a TID the profile lacks gives 0 and removes nothing. The
			// lookup is by TID only, so every level of a TID reads the same count.
			int removeCount = count - (count - intendedCount);
			removeAnyUnits (tid, level, removeCount);
		}
	}

	/// <summary>
	/// Trims for an attack: own units against moveInfo.army, then the support system's units
	/// against moveInfo.supportArmy; matching totals clear a whole side instead of iterating.
	/// </summary>
	public void identifyWhichUnitsAreSentToAttack ()
	{
		IIterator iterator = null;
		UnitProfiles unitProfileArmy = moveInfo.army;
		int tCInVillage = unitsInVillage.getUnitCount ();
		int tCA = unitProfileArmy.getUnitCount ();
		if (tCInVillage == tCA) {
			clearUnitsThatAreInVillage ();
		} else {
			iterator = unitsInVillage.getIterator ();
			while (iterator.hasNext ()) {
				UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iterator.next ();
				TID tid = unitP.tid;
				int level = unitP.level;
				int count = unitP.count;
				UnitProfiles.UnitP askedUnitP = unitProfileArmy.getUnitPrototype (tid);
				int intendedCount = 0;
				if (askedUnitP != null) {
					intendedCount = unitProfileArmy.getUnitPrototype (tid).count;
				}
				int removeCount = count - (count - intendedCount);
				removeAnyUnits (tid, level, removeCount);
			}
		}

		UnitProfiles unitProfileLolaSupport = moveInfo.supportArmy;
		if (unitProfileLolaSupport == null) { // It means, that the mainplayer has not sended any units, all the units will go to have duty
			return;
		}

		int tC = supportSys.getUnitProfiles ().getUnitCount ();
		int tCS = unitProfileLolaSupport.getUnitCount ();
		if (tC == tCS) {
			supportSys.clearUnitsThatAreInVillage ();
		} else {
			iterator = supportSys.getUnitProfiles ().getIterator ();
			while (iterator.hasNext ()) {
				UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iterator.next ();
				TID tid = unitP.tid;
				int level = unitP.level;
				int count = unitP.count;
				UnitProfiles.UnitP askedUnitP = unitProfileLolaSupport.getUnitPrototype (tid);
				int intendedCount = askedUnitP != null ? askedUnitP.count : 0;
				int removeCount = count - (count - intendedCount);
				supportSys.removeAnyUnits (tid, level, removeCount);
			}
		}
	}
	
	/// <summary>
	/// Drops the scene subscription made in the constructor and the production subscription added
	/// on scene load.
	/// </summary>
	public void dispose ()
	{
		SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;
	}


}
