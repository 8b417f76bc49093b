/*
 * Keeps count of support units: those housed in the village's support-army buildings, plus the
 * support army travelling on this system's move. Sending, spawning, clearing and removing units
 * update both the unitsInVillage bookkeeping and the buildings themselves, then call
 * onSupportChange. That method raises OnUnitChange with the housing space in use and the total
 * capacity. instantiateUnit checks that the current scene allows spawning and picks a spawn point,
 * then tryToHouseUnitsAt fills the free space one unit at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SupportSys : UnitsSys
{
    public delegate void OnSupportChange(int current, int max);
    public event OnSupportChange OnUnitChange;
    public SupportSys() : base(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
    {
    }


    public MovableItem sendUnitsToAndRemoveThemFromSystem(string nodeDestinationID, UnitProfiles unitsToSend, UnitsSys fromSys)
    {
        // The units are passed as an explicit army with no village pool, and the move ends in
        // Destroy; they are removed from fromSys only if a move was created.
        MovableItem outItem = sendUnitsToDest(nodeDestinationID, null, unitsToSend, BigMapMoveInfo.Action.Destroy);
        if (outItem != null)
        {
            fromSys.removeAnyUnits(unitsToSend.clone());
        }
        // Listeners are told even when no move was created.
        onSupportChange();
        return outItem;
    }

    public override int getHousingSpaceAllUnits()
    {
        int amount = base.getHousingSpaceAllUnits();
        if (!isAtMyBase())
        {
            // Example: 20 space housed in the base plus a travelling support army of 8 gives 28.
            amount += moveInfo.supportArmy.getHousingSpace();
        }
        return amount;
    }

    public int getHousingSpaceBigMapUnits() {

        int amount = 0;
        // Counts only the part that is away from base, so this is 0 while the move is at base.
        if (!isAtMyBase())
        {
            amount += moveInfo.supportArmy.getHousingSpace();
        }
        return amount;
    }


    public int instantiateUnit(UnitProfiles uphOther, int nextToCaravanId = -1)
    {
		bool isInBigMapScene = Singleton<SceneManager>.Instance.isBigMapScene ();
		bool isInMainPlayerBattleMapSceneCached = Singleton<SceneManager>.Instance.isMainPlayerBattleMapSceneCached ();
		// Spawning goes ahead in the village, outside the big map, or when the main player's
		// battle map is cached; otherwise -3. Other results: -1 when there are no support
		// buildings, else tryToHouseUnitsAt's 0 or -2.
		if (!(Singleton<SceneManager>.Instance.isVillage () || !isInBigMapScene || isInMainPlayerBattleMapSceneCached)) {
			return -3;
		}
		IList<Building> hbs = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY);
        Point spawnPoint = new Point(-1, -1);
        bool thereAreHouses = hbs.Count > 0;
        if (!thereAreHouses)
        {
            return -1;
        }

        if (nextToCaravanId != -1)
        {
            Caravan cara = (Caravan)Singleton<EntityManager>.Instance.getEntityFromID(nextToCaravanId);
            Vector2 pos = cara.transform.getPosition();
            int carY = pos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE).y;
            // Units spawn in the last column of the battle grid, on the caravan's row; with
            // numCols 44 that is x = 43.
            int carX = Constants.BATTLE_MAP_GRID_SPACE.numCols - 1;
            spawnPoint.set(carX, carY);

        }
        else if (!(Singleton<SceneManager>.Instance.isLoadingScene() || (isInBigMapScene && isInMainPlayerBattleMapSceneCached)))
        {
            // Outside the caravan case, a spawn cell is used only when no scene is loading and the
            // big map is not open over a cached battle map; otherwise the point stays (-1,-1) and
            // units are created inside buildings.
            spawnPoint = EntityLocalArea.getOutsideCell();
        }
        int result = tryToHouseUnitsAt(uphOther, spawnPoint, hbs);
        onSupportChange();
        return result;
    }
    private int tryToHouseUnitsAt(UnitProfiles uphOther, Point spawnPoint, IList<Building> houseBuildings)
    {
        IList<UnitProfiles.UnitP> unitPs = uphOther.getUnitPrototypes();
        IList<HouseBuilding> houseBuildingsUsed = new List<HouseBuilding>(houseBuildings.Count);
        // Stays -2 unless at least one unit is housed, and then becomes 0.
        int housedAll = -2;
        bool hasSpawn = spawnPoint.x != -1 && spawnPoint.y != -1;


        // Free space starts at the total capacity of all support buildings, less what the attack
        // move's support army takes while that move is away. Example: 30 capacity and 3 units of
        // space 4 away leave 18.
        int housingSpaceLeft = HouseBuilding.getTotalHousingSpace(houseBuildings);
        AttackSys atkSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        if (!atkSys.isAtMyBase())
        {
            BigMapUnitMoveInfo bumi = atkSys.getMoveInfo();
            if (bumi.supportArmy != null)
            {
                IList<UnitProfiles.UnitP> parentUnitPs = bumi.supportArmy.getUnitPrototypes();
                int parentMaxIndex = parentUnitPs.Count;
                while (parentMaxIndex-- > 0)
                {
                    TID tid = parentUnitPs[parentMaxIndex].tid;
                    int level = parentUnitPs[parentMaxIndex].level;
                    int count = parentUnitPs[parentMaxIndex].count;
                    UnitModel um22 = BaseModel<UnitModel>.getByTID(tid, level);                    
                    int paspace = ((um22.HousingSpace) * count );
                    housingSpaceLeft -= paspace;
                }
            }
        }
        int maxIndex = unitPs.Count;
        // Profiles are walked from last to first; a unit too large for the space left ends only
        // its own profile's loop, and the next profile is tried.
        while (maxIndex-- > 0 && housingSpaceLeft > 0)
        {
            TID tid = unitPs[maxIndex].tid;
            int level = unitPs[maxIndex].level;
            int count = unitPs[maxIndex].count;
            
            UnitModel um = BaseModel<UnitModel>.getByTID(tid, level);
            while (count-- > 0 && housingSpaceLeft > 0)
            {
                if (um.HousingSpace > housingSpaceLeft)
                {
                    break;
                }
                housingSpaceLeft -= um.HousingSpace;
                // Space is taken before a building is found; if no building can take the unit,
                // this profile stops.
                HouseBuilding houseBuilding = HouseBuilding.getHouseBuilding(um.HousingSpace, houseBuildings);
                if (houseBuilding != null)
                {
                    if (hasSpawn)
                    {
                        houseBuilding.createUnitAt(AdminID.getNextValidID(), um, spawnPoint);
                    }
                    else
                    {
                        houseBuilding.createUnitIn(AdminID.getNextValidID(), um);
                    }
                    unitPs[maxIndex].count -= 1;
                    if (unitPs[maxIndex].count == 0)
                    {
                        // Going backwards keeps the lower indices valid after an emptied profile
                        // is removed.
                        uphOther.removeAt(maxIndex);
                    }
                    unitsInVillage.addUnits(tid, level);
                    if (!houseBuildingsUsed.Contains(houseBuilding))
                    {
                        houseBuildingsUsed.Add(houseBuilding);
                    }

                    // Any single housed unit makes the result 0, even if others did not fit.
                    housedAll = 0;

                }
                else
                {
                    break;
                }
            }
        }

        // Each building that received units is notified once, after all placement is done.
        for (int i = 0; i < houseBuildingsUsed.Count; i++)
        {
            houseBuildingsUsed[i].notifyUnitsHouseBuildingMoved();
        }
        onSupportChange();
        return housedAll;
    }

    public void instantiateUnitAt(UnitProfiles uphOther, Point spawnPoint, int houseBuildingId)
    {

        // The id must name a HouseBuilding entity; unlike tryToHouseUnitsAt, there is no capacity
        // check and uphOther is left unchanged.
        HouseBuilding houseBuilding = (HouseBuilding)Singleton<EntityManager>.Instance.getEntityFromID(houseBuildingId);

        IList<UnitProfiles.UnitP> unitPs = uphOther.getUnitPrototypes();
        bool hasSpawn = spawnPoint.x != -1 && spawnPoint.y != -1;
        int maxIndex = unitPs.Count;
        while (maxIndex-- > 0)
        {
            TID tid = unitPs[maxIndex].tid;
            int level = unitPs[maxIndex].level;
            int count = unitPs[maxIndex].count;
            int countTmp = count;
            UnitModel um = BaseModel<UnitModel>.getByTID(tid, level);
            while (countTmp-- > 0)
            {
                if (hasSpawn)
                {
                    houseBuilding.createUnitAt(AdminID.getNextValidID(), um, spawnPoint, count);
                }
                else
                {
                    houseBuilding.createUnitIn(AdminID.getNextValidID(), um, count);
                }
            }
            unitsInVillage.addUnits(tid, level, count);

        }
        onSupportChange();
    }

    override public void clearUnitsThatAreInVillage()
    {
        // Besides the base bookkeeping, every support building is emptied.
        base.clearUnitsThatAreInVillage();

        IList<Building> hbs = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY);
        for (int i = 0; i < hbs.Count; i++)
        {
            HouseBuilding hb = (HouseBuilding)hbs[i];
            hb.clear();
        }
        onSupportChange();
    }
    override public void removeAnyUnits(TID tid, int level, int removeCount)
    {
        // A zero or negative count is ignored, and listeners are not told.
        if (removeCount <= 0)
        {
            return;
        }

        base.removeAnyUnits(tid,level,removeCount);

        IList<Building> hbs = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY);
        // Buildings are drained in list order until the count is met. Example: to remove 3 when
        // building A holds 2 and B holds 5, take 2 from A and 1 from B.
        for (int i = 0; i < hbs.Count; i++)
        {
            while (removeCount > 0)
            {
                HouseBuilding hb = (HouseBuilding)hbs[i];
                if (hb.removeUnit(tid, level))
                {
                    removeCount--;
                }
                else
                {
                    break;
                }
            }
        }
        onSupportChange();
    }
    public void onSupportChange() {
        if (OnUnitChange != null) {
            
            // The values are worked out only when someone is subscribed, and current is read from
            // the main player's support system.
            int current = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
            int max = HouseBuilding.getTotalHousingSpace(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY));
            OnUnitChange(current, max); 
        }
    }
}
