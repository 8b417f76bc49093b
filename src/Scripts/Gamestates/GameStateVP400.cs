/*
 * Converts a player's saved game state, a SimpleJSON tree with short keys, into live game objects
 * and back. loadPlayerGameState is the entry point: it loads the "meta" node, then uses the
 * current scene to choose a path. The village scene runs the main-player loader, scout and attack
 * scenes run the enemy loader, and a replay runs the replay loader followed by the enemy loader.
 * Each loader builds the player's systems, fills them from sub-nodes, and registers the Player
 * with the DataPersistent singleton before it fills the BattleMap singleton with traps,
 * environment, buildings and defense units. getPlayerGameState does the reverse, reading the same
 * singletons into a node whose keys the loaders read back. Static helpers convert big-map nodes,
 * big-map moves and unit lists on their own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using ConnectionManager;
using GarnoVik.Replay;

/// <summary>
/// Holds the loaders and writers for this state layout. Its only instance state is the JSONManager
/// passed in, which receives start and finish notifications while environment, buildings, units and
/// replays load.
/// </summary>
public class GameStateVP400
{
    /// <summary>
    /// Receives progress callbacks: onEnvStartLoading/onEnvWereLoaded around environment entities,
    /// onBuildingsStartLoading/onBuildingsWereLoaded around buildings,
    /// onUnitsStartLoading/onUnitsWereLoaded around defense units, and onReplaysWereLoaded after
    /// replays.
    /// </summary>
    protected JSONManager jsonManager;
    public GameStateVP400(JSONManager jsonManager)
    {
        this.jsonManager = jsonManager;
    }
    #region LOAD STATES FUNCTIONS

    /// <summary>
    /// Rebuilds the daily quest history from keys "r" (quest list), "qi" (info byte), "c" (current
    /// progress value) and "ct" (next quest counter), then hands the history and progress value to
    /// questSys.init.
    /// </summary>
    protected void loadQuestSys(JSONNode node, DailyQuestSys questSys, int playerLvl)
    {
        JSONNode questsArr = node["r"];
        // The info value is read as an int and narrowed to a byte, so the saved number is expected
        // to fit that range.
        byte questInfo = (byte )node["qi"].AsInt;
        int curValue = node["c"].AsInt;
        int nextQuestCt = node["ct"].AsInt;


        // The history always holds exactly one quest slot.
        QuestModel[] quests = new QuestModel[1];
        // The model flagged IsDailyQuest is looked up once here and fills any slot that the JSON
        // list leaves empty.
        QuestModel fallbackToDailyQ = BaseModel<QuestModel>.findByProperty("IsDailyQuest", true);
        // getQuestStateNode writes "r" as an empty array, so a state saved by this class reaches
        // the padding loop below with a count of 0.
        if (questsArr != null)
        {
            for (int i = 0; i < questsArr.Count; i++)
            {
                TID t = (TID)questsArr[i]["t"].AsInt;
                int l = questsArr[i]["l"].AsInt;

                // Each listed quest is resolved from its TID and level in the model tables.
                quests[i] = BaseModel<QuestModel>.getByTID(t, l);
            }
            // Pads from the number of listed quests up to the single slot. With 0 entries slot 0
            // gets the fallback; with 1 entry this loop does not run.
            for (int i = questsArr.Count; i < 1; i++)
            {
                quests[i] = fallbackToDailyQ;
            }
        }
        else
        {
            // When there is no "r" node at all, the single slot gets the fallback quest.
            for (int i = 0; i < 1; i++)
            {
                quests[i] = fallbackToDailyQ;
            }
        }
        // The history carries the quests with the info byte and next-quest counter, and the
        // progress value "c" goes to init separately.
        QuestHistory qHist = new QuestHistory(quests, questInfo, nextQuestCt);
        questSys.init(qHist, curValue);
    }
    /// <summary>
    /// Rebuilds the per-area chapters. Each entry gives a chapter model ("t", "l"), a path of ints
    /// ("p"), an index ("d") and a progress value ("c"). getChapterPerAreaNode writes the same
    /// shape.
    /// </summary>
    protected void loadChapterPerArea(JSONArray areaQuests, ChapterPerArea chPerArea)
    {
       
        if (areaQuests != null)
        {
            for (int i = 0; i < areaQuests.Count; i++)
            {
                JSONNode chQ =  areaQuests[i];
                TID t = (TID)chQ["t"].AsInt;
                int l = chQ["l"].AsInt;

                //-> create path
                JSONArray jPath = chQ["p"].AsArray;
                // The list is sized up front from the JSON path length. getChapterPerAreaNode
                // writes path entries as strings, and AsInt reads them back as ints.
                IList<int> path = new List<int>(jPath.Count);
                for (int x = 0; x < jPath.Count; x++)
                    path.Add( jPath[x].AsInt);
                
                // On the save side "d" holds getIndxDoing(), which is -1 when the chapter has no
                // quest in progress; in that case "c" is written as 0.
                int area = chQ["d"].AsInt;
                int value = chQ["c"].AsInt;

                QuestChapterModel chModel = BaseModel<QuestChapterModel>.getByTID(t, l);
                Chapter ch = new Chapter(chModel, path, area, value);
                
                chPerArea.addChapter(ch);
                
            }
        }
        // Runs even when areaQuests is null, so the chapter container always re-evaluates its
        // state after a load.
        chPerArea.checkIfDoingChapterQuest();
    }
    /// <summary>
    /// Restores the item inventory. "k" is the index where locked slots start, and "i" lists the
    /// items. Each item is recreated through the BattleMap singleton with its saved id, TID and
    /// level. Items that are in use become active items; idle items go to the plain item list.
    /// </summary>
    protected void loadItemInventory(JSONNode invNode, ItemInventory itemInv)
    {
        itemInv.setIndexStartLocked(invNode["k"].AsInt);
        JSONArray itemsArray = invNode["i"].AsArray;
        for (int i = 0; i < itemsArray.Count; i++)
        {
            JSONClass item =  itemsArray[i].AsObject;

            int id = item["i"].AsInt;

            TID t = (TID)item["t"].AsInt;
            int lvl = item["l"].AsInt;
            double completeTimeSec = item["ct"].AsDouble;
            // A positive completion time or exactly -1 marks the item as in use. For example ct=0
            // gives an idle item, while ct=1500.5 or ct=-1 gives an item in use.
            bool isUsing = completeTimeSec > 0 || completeTimeSec == -1;
            Item auxItem = Singleton<BattleMap>.Instance.createItem(id, t, lvl);
            // Container items also restore the model they hold from the nested "c" node.
            // getItemInventoryNode always writes that node for such items.
            if (auxItem._model.ContainsItem)
            {
                JSONNode containsItemNode = item["c"];
                TID containsItemTID = (TID)containsItemNode["t"].AsInt;
                int containsItemLvl = containsItemNode["l"].AsInt;
                Debug.Log("containsItemTID "+containsItemTID);
                ItemModel containsItem = BaseModel<ItemModel>.getByTID(containsItemTID, containsItemLvl);
                auxItem.setContainsItemModel(containsItem);
            }

            // The in-use flag is set before the item is placed, in both branches.
            auxItem.setUsing(isUsing);
            if (isUsing)
            {
                // If the planner reports that the saved completion time has passed, an in-use item
                // is added to neither the active set nor the plain list, so it is not restored.
                if (!SingletonEntity<GlobalTimePlanner>.Instance.isComplete(completeTimeSec))
                {
                    // "ei" lists the ids of the entities the item affects. The behavior gets these
                    // ids together with the completion time to resume its timer.
                    JSONArray arr = item["ei"].AsArray;
                    IList<int> idsEnt = new List<int>(arr.Count);
                    for (int j = 0; j < arr.Count; j++)
                        idsEnt.Add( arr[j].AsInt);
                    auxItem.getBehavior().loadFromJson(idsEnt, completeTimeSec);
                    itemInv.addItemToActive(auxItem);
                }
            }
            else { 
                // Idle items go to the plain list. The flag passed is true.
                itemInv.addNewItemToList(auxItem, true);
            }
            // Every restored id is passed to AdminID.lastUsedID, the same call the loaders make
            // after drawing an id with getNextValidID.
            AdminID.lastUsedID(id);
        }
    }

    /// <summary>
    /// Equips spells from a flat array of TID ints, and the position in the array becomes the slot
    /// index. getSpellsEquipped drops TID_NONE entries, so [A, NONE, B] is saved as [A, B] and
    /// reloaded into slots 0 and 1.
    /// </summary>
    protected void loadSpellsEquipped(JSONNode spellEpNode, SpellEquipped spellEquipped)
    {
        JSONArray spells = spellEpNode.AsArray;
        for (int i = 0; i < spells.Count; i++)
            spellEquipped.equipSpell((TID)spells[i].AsInt, i, true);
    }
    /// <summary>
    /// Sets research levels from an array of {"t","l"} pairs, the same shape getReserachInfo
    /// writes.
    /// </summary>
    protected void loadResearchInfo(JSONNode node, ResearchInfo researchInfo)
    {
        JSONArray researchs = node.AsArray;
        for (int i = 0; i < researchs.Count; i++)
            researchInfo.setLevel((TID)researchs[i]["t"].AsInt, researchs[i]["l"].AsInt);
    }
    /// <summary>
    /// Rebuilds the captured-PVE list. Each entry becomes a new CaptureInfo with id "i" (kept as a
    /// string), level "l", map position "m".x/"m".y, type "t", capture time "cpt" and last process
    /// time "s".
    /// </summary>
    protected void loadCaptureManager(JSONNode node, CaptureManager captureMan)
    {
        JSONArray pves =node.AsArray;
        CaptureInfo info;
        for (int i = 0; i < pves.Count; i++)
        {
            // A fresh CaptureInfo is made for every entry, so the capture manager receives a
            // separate object each time.
            info = new CaptureInfo();
            info.PVEId = pves[i]["i"].Value;
            info.PVELvl = pves[i]["l"].AsInt;
            info.PVEPos = new Point( pves[i]["m"]["x"].AsInt, pves[i]["m"]["y"].AsInt);
            info.PVEType = (TID)pves[i]["t"].AsInt;
            info.timeCaptured = pves[i]["cpt"].AsDouble;
            info.lastProcessTime = pves[i]["s"].AsDouble;

            captureMan.addCaptureInfo( info);
        }
    }
    /// <summary>
    /// Wraps each replay node in a ReplayLog, where the ReplayLog constructor parses the node, and
    /// adds it to the replay system. After the loop, jsonManager is notified once, even when the
    /// array is empty.
    /// </summary>
    protected void loadReplays(JSONNode node, ReplaySys replaySys)
    {
        JSONArray replays = node.AsArray;
        for (int i = 0; i < replays.Count; i++)
        {
            JSONNode replayNode = replays[i];
            ReplayLog replay = new ReplayLog(replayNode);
            replaySys.addReplayLog(replay);
        }
        jsonManager.onReplaysWereLoaded();
    }
    /// <summary>
    /// Loads the battle map in a fixed order: traps, environment, buildings, then defense units.
    /// Defense units must come after buildings because loadDefenseUnits finds each DefenseArmy
    /// building by its id through EntityManager. gameState is null for the main player and the full
    /// state for an enemy; only loadBuildingsByType reads it.
    /// </summary>
    protected void loadBattleMap(JSONNode battleMap, JSONNode gameState)
    {
        JSONNode traps = battleMap["t"];
        loadTraps(traps);
        JSONNode envEntities = battleMap["e"];
        loadEnvEntities(envEntities);
        JSONNode buildings = battleMap["b"];
        loadBuildings(buildings, gameState);
        JSONNode defenseUnits = battleMap["du"];
        loadDefenseUnits(defenseUnits, Singleton<BattleMap>.Instance);
    }
    /// <summary>
    /// Places saved traps on the defender team of the BattleMap singleton and resumes any running
    /// upgrade.
    /// </summary>
    protected void loadTraps(JSONNode trapsNode)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        JSONArray traps = trapsNode.AsArray;
        for (int i = 0; i < traps.Count; i++)
        {
            JSONNode trap = traps[i];

            TID tid = (TID)trap["t"].AsInt;
            // int.Parse is used for "l", "i" and "tr", so a missing or non-numeric value throws
            // here and stops the whole load. Fields read with AsInt do not throw this way.
            int lvl = int.Parse(trap["l"]);
            Point pos = new Point((trap["x"].AsInt), (trap["y"].AsInt));
            int id = int.Parse(trap["i"]);
            // A "tr" value of 1 means the trap is triggered. getTrapsNode writes "1" when the trap
            // is not alive.
            bool isTriggered = int.Parse(trap["tr"]) == 1;
            double completeTime = trap["ct"].AsDouble;
            TrapModel model = BaseModel<TrapModel>.getByTID(tid, lvl);
            Trap trapAux = battleMap.addTrap(model, pos, battleMap.getDefenderTeam(), id, isTriggered);
            // Only a positive completion time resumes an upgrade; getTrapsNode writes 0 when the
            // trap is not upgrading.
            if (completeTime > 0)
            {
                trapAux.getController().continueToUpgrade(completeTime, false);
            }
            AdminID.lastUsedID(id);
        }
    }
    /// <summary>
    /// Loads environment entities at the bottom entity state, always with model level 1 because no
    /// level is saved. A positive "ct" resumes a removal in progress. After all entities are
    /// placed, water entities are processed as a group, and then jsonManager is told the
    /// environment has finished loading.
    /// </summary>
    protected void loadEnvEntities(JSONNode envNode)
    {
        jsonManager.onEnvStartLoading();
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        JSONArray entities = envNode.AsArray;
        for (int i = 0; i < entities.Count; i++)
        {
            // Each entity is loaded inside its own try block, so a malformed entry is logged and
            // skipped while the remaining entities still load.
            try
            {
                JSONNode entity = entities[i];

                TID t = (TID)entity["t"].AsInt;
                Point pos = new Point(entity["x"].AsInt, entity["y"].AsInt);
                int id = int.Parse(entity["i"]);
                double completeTime = entity["ct"].AsDouble;
                EnvironmentModel model = BaseModel<EnvironmentModel>.getByTID(t, 1);

                EnvironmentEntity entAux = battleMap.addEnvEntity( EntityProcessor.EntityState.Bottom, model, pos, id);
                if (completeTime > 0)
                    entAux.getController().continueToRemove(completeTime);

                AdminID.lastUsedID(id);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.ToString());
            }
        }

        // Runs after the whole loop, so water processing sees every placed entity.
        EntityProcessor.processEntities(TID.TID_ENV_WATER);

        jsonManager.onEnvWereLoaded();
    }
    /// <summary>
    /// Creates each saved building on the BattleMap singleton, resolves its timers and rewards, and
    /// then applies type-specific data. The calls happen between the start and finish notifications
    /// sent to jsonManager.
    /// </summary>
    protected void loadBuildings(JSONNode buildingsNode, JSONNode gameState)
    {
        jsonManager.onBuildingsStartLoading();
        TID b;
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Point pos;
        Building building = null;
        JSONArray buildings = buildingsNode.AsArray;
        for (int i = 0; i < buildings.Count; i++)
        {
            JSONNode build = buildings[i].AsObject;

            b = (TID)build["t"].AsInt;
            pos = new Point(build["x"].AsInt, build["y"].AsInt);
            int id = int.Parse(build["i"]);
            int lvl = build["l"].AsInt;
            bool upgraded = build["u"].AsInt == 1;
            double completeTimeSec = build["ct"].AsDouble;

            // A saved level of 0 means the building is still under construction; buildingData
            // writes 0 while isCreating() is true. It is created at level 1, and the flag tells
            // continueToUpgrade that this is a construction. For example, l=0 with ct=5000 gives
            // level 1 and continueToUpgrade(5000, true), while l=3 gives level 3 with false.
            bool startToConstruct = lvl == 0;
            lvl = lvl == 0 ? lvl + 1 : lvl;
            building = battleMap.createAndAddBuilding(b, lvl, pos, id);

            // "u"=1 marks an upgrade that is already finished. The model's ConstructionXP is added
            // to the main player's experience, an effect plays, and the timer branch is skipped.
            // buildingData always writes "u" as 0.
            if (upgraded)
            {
                int xp = building.buildingModel.ConstructionXP;
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(
                    EResource.EXPERIENCE, xp);
                Singleton<BattleMap>.Instance.addEffectAndPlay("Building Complete");
            }
            else if (completeTimeSec > 0)
            {
                building.getController().continueToUpgrade(completeTimeSec, startToConstruct);
            }
            // Runs for every building after the timer branch and before the type-specific data.
            building.getController().finishLoadFromServer();
            loadBuildingsByType(building, build, gameState);

            AdminID.lastUsedID(building.getID());
        }
        jsonManager.onBuildingsWereLoaded();
    }
    /// <summary>
    /// Applies data that depends on the building TID. Defense-army buildings get their unit model,
    /// support-army buildings get their units (both only in attack or replay scenes, using the full
    /// enemy gameState), and resource buildings get their stored amounts.
    /// </summary>
    protected void loadBuildingsByType(Building building, JSONNode node, JSONNode gameState)
    {
        switch (building.buildingModel.TID)
        {
            
            case TID.TID_BUILDING_DEFENSE_ARMY:
            case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                // gameState is only read inside this scene check; the main-player path passes null
                // and never reaches it.
                if (Singleton<SceneManager>.Instance.isAttackOrReplay())
                {
                    DefenseArmy del = (DefenseArmy)building;
                    JSONArray defendersArm = gameState["bm"]["du"].AsArray;
                    for (int i = 0; i < defendersArm.Count; i++) {
                        JSONNode defender = defendersArm[i];
                        int idDef = defender["i"].AsInt;
                        
                        // The defender entry is matched by building id, and the loop stops at the
                        // first match. The unit level comes from the research info of the battle
                        // map's player, not from the saved entry.
                        if (idDef == del.getID()){
                            TID tidDef = (TID)defender["t"].AsInt;
                            int lvlDef = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getReserachInfo().getLevel(tidDef);
                            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tidDef, lvlDef);
                            del.setUnitModel(unitModel);
                            break;
                        }
                    }
                }
                break;
            case TID.TID_BUILDING_SUPPORT_ARMY:
                if (Singleton<SceneManager>.Instance.isAttackOrReplay())
                {

                    // "su" holds support armies keyed by the id of the building that houses them.
                    // Entries for other buildings are skipped.
                    JSONArray supportArmies =  gameState["su"].AsArray;
                    SupportArmy sup = (SupportArmy)building;
                    for (int i = 0; i < supportArmies.Count; i++)
                    {
                        JSONNode supArm = supportArmies[i];
                        int idSupArmy = supArm["i"].AsInt;
                        if (idSupArmy != building.getID()) {
                            continue;
                        }
                        JSONNode supportUnits = supArm["u"].AsArray;
                        for (int x = 0; x < supportUnits.Count; x++){
                            JSONNode defender = supportUnits[x];
                            TID tid = (TID)defender["t"].AsInt;
                            int lvl = defender["l"].AsInt;
                            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, lvl);
                            // Every unit in the matching army is added with the level saved in the
                            // JSON, unlike defense units, which take their level from research.
                            sup.addUnitModel( unitModel);    
                        }
                    }
                }
                break;
            default:
                // Resource buildings that are collectors first take their stored amount from "v",
                // which buildingDataByType writes for the four collector TIDs. Both kinds then
                // call updateStorage(true).
                if (PathFinderExtensions.isAnyResource(building.buildingModel.TID))
                {
                    BuildingResource buildRes = (BuildingResource)building;
                   

                    if (buildRes.isBuildingCollector())
                    {
                        buildRes.setCurrentAmount( node["v"].AsInt);
                        buildRes.updateStorage(true);

                    }
                    else {
                        buildRes.updateStorage(true);
                    }
                }
                break;
        }

    }


    /// <summary>
    /// nodo tipo 
    /// {
    ///             "i": "<id>",
    ///             "t": "<tid>",
    ///             "ct": "<completeTime>"
    /// }
    /// </summary>
    /// <param name="caravansNode"></param>
    public static void loadCaravans(JSONNode caravansNode)
    {
        // Restores the main player's caravans. Caravans whose completion time has already passed
        // are skipped entirely, including their id. The TID chooses which addCaravan overload gets
        // the data.
        JSONArray caravans = caravansNode.AsArray;
        CaravanManager pm = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();

        for (int i = 0; i < caravans.Count; i++){

            JSONNode caravan = caravans[i];
            double completeTime = caravan["ct"].AsDouble;

            bool isComplete = SingletonEntity<GlobalTimePlanner>.Instance.isComplete(completeTime);
 
            if (!isComplete)
            {
                int id = caravan["i"].AsInt;
                TID ctid = (TID)caravan["t"].AsInt;
                switch (ctid)
                {
                    case TID.TID_RESOURCE_KART:
                        // Only positive amounts enter the dictionary, so a cart with g=500, f=0
                        // and ge=0 carries gold only.
                        Dictionary<EResource, int> resources = new Dictionary<EResource, int>();
                        int g = caravan["g"].AsInt;
                        int f = caravan["f"].AsInt;
                        int ge = caravan["ge"].AsInt;
                        if (g > 0)
                            resources.Add(EResource.GOLD, g);
                        if (f > 0)
                            resources.Add(EResource.FOOD, f);
                        if (ge > 0)
                            resources.Add(EResource.GEMS, ge);
                        CartModel modelResCart = null;
                        IList<CartModel> list = BaseModel<CartModel>.getAllLevelsByTID(ctid);
                        // Picks the cart level whose Contains flags match exactly which resources
                        // are positive, and the last match in the list wins. For g=500, f=0 and
                        // ge=0 it picks the level with ContainsGold=true, ContainsFood=false and
                        // ContainsGem=false. If no level matches, null is passed.
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (((g > 0) == list[j].ContainsGold) && ((f > 0) == list[j].ContainsFood) && ((ge > 0) == list[j].ContainsGem))
                                modelResCart = list[j];
                        }

                        pm.addCaravan(modelResCart, resources, id, completeTime);
                        break;
                    case TID.TID_SUPPORT_ARMY_KART:
                        // "pn" is the player name saved by getCaravansNode, and "u" is the unit
                        // list written by unitProfilesToJsonNode.
                        string supportArmyName = caravan["pn"].Value;
                      
                        JSONArray supportUnits = caravan["u"].AsArray;
                        UnitProfiles units = new UnitProfiles();
                        for (int x = 0; x < supportUnits.Count; x++)
                        {
                            JSONNode supportUnit = supportUnits[x];
                            units.addUnits(
                                (TID)supportUnit["t"].AsInt,
                                supportUnit["l"].AsInt,
                                supportUnit["c"].AsInt);
                        }
                        // Support karts always use cart model level 1.
                        pm.addCaravan(BaseModel<CartModel>.getByTID(ctid,1),id, units, completeTime, supportArmyName);
                        break;
                    case TID.TID_CHEST_UNITS_KART:
                    case TID.TID_CHEST_BUILDING_KART:
                        // "tt" is the treasure TID and "cl" its level, which getCaravansNode
                        // writes when the cart model has a LootItem.
                        pm.addCaravan(BaseModel<CartModel>.getByTID(ctid, 1), (TID)caravan["tt"].AsInt, caravan["cl"].AsInt, id, completeTime);
                        break;
                    default:
                        break;
                }
                // Reached for every unfinished caravan, including TIDs the switch does not handle.
                AdminID.lastUsedID(id);


            }
        }

    }

    #endregion

    #region COSTRUCT STATES JSON METHODS

    //{
    //    "t": "<tid>",
    //    "l": "<lvl>",
    //    "h": "1",
    //    "x": "<Point.x>",
    //    "y": "<Point.y>",
    //    "ct": "<completeTimeSec>" // si usa gems para saltar tiempo
    //    "s": "<serverTimeInMilisecondsAtSave>" //CLON DE LA HORA DEL SERVER 
    //},
    protected JSONNode buildingData(Building building)
    {
        // Builds the saved node for one building. The keys are "i" id, "t" TID, "h" fixed at "1",
        // "ct" completion time, "s" current planner seconds, "l" level, "x"/"y" cell and "u"=0,
        // followed by type-specific data. Most values are strings; "x", "y" and "u" are set
        // through AsInt.
        BuildingModel model = building.buildingModel;

        JSONNode node = JSONNode.Parse("{}").AsObject;
        node["i"] = building.getID().ToString();
        node["t"] = ((int)model.TID).ToString();
        node["h"] = 1.ToString();
        double completeTimeSec = 0;
        // The completion time is only taken while an upgrade runs; otherwise 0 is saved, which
        // loadBuildings treats as no running timer.
        if (building.getController().isUpgrading())
        {
            completeTimeSec = building.getController().getBarHelper().getCompletedTimeSec();
        }
        node["ct"] = completeTimeSec.ToString();
        node["s"] = SingletonEntity<GlobalTimePlanner>.Instance.nowSec().ToString();
        //para guardar en la db el lvl 0 pues es que el edific se esot construyendo        
        int lvl = model.Level;
        // A building that is still being created is saved at level 0, which is what tells
        // loadBuildings to restart it as a construction.
        if (building.getController().isCreating()){
            lvl = 0;
        }
        node["l"] = lvl.ToString();
        node["x"].AsInt = building.getCell().x;
        node["y"].AsInt = building.getCell().y;
        // Always 0 here, so the XP branch in loadBuildings only runs for states that have set "u"
        // to 1 elsewhere.
        node["u"].AsInt = 0;
        buildingDataByType(node, building);
        return node;
    }
    /// <summary>
    /// Writes the collector's current amount as "v" for the food collector, gold mine and their
    /// ancient variants only. Storages write nothing extra.
    /// </summary>
    protected void buildingDataByType(JSONNode buildingNode, Building building)
    {
        if ( building.buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR || building.buildingModel.TID == TID.TID_BUILDING_GOLD_MINE
            || building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR || building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_GOLD_MINE)
        {
            BuildingResource buildRes = (BuildingResource)building;
            buildingNode["v"].AsInt = buildRes.getCollector().getAmount();
        }
    }
    #endregion

    #region LOAD METHODS FACTORIES

    /// <summary>
    /// Restores the attack army. A first pass draws a fresh id for each entry and records it in a
    /// UnitInfoController; a second pass instantiates every recorded unit through the attack system
    /// with -1 as the last argument.
    /// </summary>
    protected void loadAttackUnits(JSONNode AUFANode, AttackSys attackSys)
    {
        UnitInfoController uInfos = new UnitInfoController();
        JSONArray units = AUFANode.AsArray;
        for (int i = 0; i < units.Count; i++)
        {
            JSONNode unit = units[i];
            // The id comes from getNextValidID and is then reported through lastUsedID.
            int id = AdminID.getNextValidID();
            // "t" goes through Enum.Parse on the string, which accepts either a TID name or a
            // numeric string such as the one getAttackUnitsData writes.
            TID tid = (TID)(int)System.Enum.Parse(typeof(TID), (string)unit["t"]);
            int level = unit["l"].AsInt;
            uInfos.addUnitInfo(id, tid, level);
            AdminID.lastUsedID(id);
        }
        int c = uInfos.getCount();
        for (int i = 0; i < c; i++)
        {
            attackSys.instantiateUnit(uInfos.unitInfos[i].ID, uInfos.unitInfos[i].unitTID, uInfos.unitInfos[i].level, -1);
        }
    }
    /// <summary>
    /// Instantiates each saved support army at (-1,-1) under its support id. An empty array returns
    /// at once. Each army's "u" entries add their "t"/"l"/"c" counts to a shared UnitProfiles.
    /// </summary>
    protected void loadSupportUnits(JSONNode supportUNode, SupportSys supportSys)
    {
        JSONArray supportArmiesArr = supportUNode.AsArray;
        int length = supportArmiesArr.Count;
        if (length == 0)
            return;
        UnitProfiles units = new UnitProfiles();

        for (int i = 0; i < length; i++)
        {
            JSONNode supportArmyNode = supportArmiesArr[i];
            int supportID = supportArmyNode["i"].AsInt;
            JSONNode unitArrayNode = supportArmyNode["u"].AsArray;
            for (int j = 0; j < unitArrayNode.Count; j++)
            {
                JSONNode unitNode = unitArrayNode[j];
                TID tid = (TID)unitNode["t"].AsInt;
                int level = unitNode["l"].AsInt;
                int count = unitNode["c"].AsInt;
                units.addUnits(tid, level, count);
            }

            supportSys.instantiateUnitAt(units,new Point(-1,-1), supportID);
            // The shared profile is cleared after each army. Without this, the second army would
            // also receive the first army's units.
            units.clear();
        }
    }

    /// <summary>
    /// Runs after attack and support units are loaded. Each system that reports it is not at the
    /// player's base triggers the matching identify call, and both calls are made on attackSys.
    /// </summary>
    private void identifyWhichUnitsAreSentToAttakOrSupport(SupportSys supportSys, AttackSys attackSys)
    {

        if (!attackSys.isAtMyBase())
        {
            attackSys.identifyWhichUnitsAreSentToAttack();
        }
        if (!supportSys.isAtMyBase())
        {
            attackSys.identifyWhichUnitsAreSentToSupport();
        }
    }


    /// <summary>
    /// Restores the research lab's running research. It acts only when the queue has exactly one
    /// entry and the map has exactly one research lab; otherwise nothing happens, for example when
    /// the lab has not been built yet.
    /// </summary>
    protected void loadResearchLabQueue(JSONNode researchLabQ, BattleMap battleMap)
    {
        JSONArray jsonArr = researchLabQ.AsArray;
        if (jsonArr.Count == 1)
        {//solo deberiamos tener un research lab
            IList<Building> rlabs = battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
            if (rlabs.Count == 1)
            {//si no se ha construido el Research Lab entonces no existira en el battleMap
                ResearchLab lab = (ResearchLab)rlabs[0];
                
                JSONNode researchLabNode = jsonArr[0];
                int id = researchLabNode["i"].AsInt;
                int lv = researchLabNode["l"].AsInt;
                TID tid = (TID)researchLabNode["t"].AsInt;
                double completeTime = researchLabNode["ct"].AsDouble;

                double researchComppleteTimeSec = 0;
                // The saved id must equal the lab's id; a mismatch throws a UnityException and
                // stops the load.
                if (id != lab.getID())
                { 
                    throw new UnityException("Research lab Ids are not equal");
                }
                // The TID decides whether the level refers to a unit model or a spell model.
                if (TIDExtensions.isUnitTid(tid))
                {
                    UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, lv);
                    lab.setUnitResearching( unitModel);
                    // Upgrade hours are turned into seconds, so UpgradeTimeH=2 gives 7200.
                    researchComppleteTimeSec = unitModel.UpgradeTimeH * 3600;
          
                }
                else
                {
                    SpellModel spellModel = BaseModel<SpellModel>.getByTID(tid, lv);
                    lab.setSpellResearching(spellModel);
                    researchComppleteTimeSec = spellModel.UpgradeTimeH * 3600;
                }

                // A timer is created only if none is registered yet under the lab's id. Its total
                // duration is the research time and it ends at the saved completion time "ct".
                if (SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(lab.getID()) == null)
                {
                    SingletonEntity<GlobalTimePlanner>.Instance.
                        createAndRegisterTimePlanner(lab.getID(), researchComppleteTimeSec, completeTime,
                        new ResearchLabTimeFinish(lab), 1f);
                }
                lab.setResearching(true);
            }
        }
    }
    /// <summary>
    /// Restores the production queues. "aq" holds one entry per building with its queue "q", and
    /// "rq" holds a single resource production. Each queued unit draws a fresh id and adds a
    /// production of count 1.
    /// </summary>
    protected void loadProductions(JSONNode prodNode, UnitProductionManager UPM)
    {
        JSONArray prodArray = prodNode["aq"].AsArray;
        JSONNode resProd = prodNode["rq"].AsObject;
        bool firstUnitProd = true;
        int idb = 0;

        for (int i = 0; i < prodArray.Count; i++)
        {
            JSONArray prod = prodArray[i]["q"].AsArray;
            idb = prodArray[i]["i"].AsInt;
            // The flag resets for each building, so the first unit of every queue receives that
            // queue's timing.
            firstUnitProd = true;

            for (int j = 0; j < prod.Count; j++)
            {
                JSONNode unit = prod[j];
                TID moduleTid = (TID)unit["t"].AsInt;
                int moduleLvl = unit["l"].AsInt;
                int id = AdminID.getNextValidID();
                AdminID.lastUsedID(id);
                if ( firstUnitProd)
                {
                    firstUnitProd = false;
                    // Only the first unit of a queue carries the saved remaining time "tl" and
                    // completion time "ct"; the later units pass -1 for both.
                    int remainingTimeSec = prodArray[i]["tl"].AsInt;
                    double completeTime = prodArray[i]["ct"].AsDouble;
                    UPM.addProduction( idb, 1, id, moduleTid, moduleLvl,
                        remainingTimeSec, completeTime, false);
                }
                else
                {
                    UPM.addProduction( idb, 1, id, moduleTid, moduleLvl,-1,-1, false);
                }
                
            }
        }
        // When no resource production was saved, getProductions writes an empty object here, so
        // "n" reads as 0 and the amount check below skips it.
        if (resProd != null)
        {
            idb = resProd["i"].AsInt;
            int remainingTimeSec = resProd["tl"].AsInt;
            double completeTime = resProd["ct"].AsDouble;
            int amount = resProd["n"].AsInt;
            // Resource productions are always mana made in the spell house, and only a positive
            // amount is added.
            if (amount > 0)//por si el server le manda un amount 0 aunque en la dlb no devia estar
                UPM.addResourceProduction(idb, 1, TID.TID_BUILDING_SPELL_HOUSE, TID.TID_MANA, amount, completeTime, remainingTimeSec);
        }
    }
    #endregion

    #region GET STATES FUNCTIONS

    /// <summary>
    /// Writes one node per defense-army building: "i" building id, "t" unit TID, "l" unit level
    /// (PVE defense armies only) and "is" the squad's unit ids as strings. loadDefenseUnits reads
    /// only "i" and "t".
    /// </summary>
    private JSONNode getDefenseUnits(BattleMap battleMap)
    {
        IList<Building> buildings = battleMap.getAllBuidings();
        JSONArray defenseUnitDTOs = new JSONArray();
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY ||
                buildings[i].buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
            {
                DefenseArmy defArmy = (DefenseArmy)buildings[i];
                JSONNode defUnitNode = JSONNode.Parse("{}").AsObject;
                JSONArray unitIDS = new JSONArray();
                defUnitNode["i"].AsInt = defArmy.getID();
                defUnitNode["t"].AsInt = (int)defArmy.getUnitModel().TID;

                if (defArmy.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
                {
                    // Only PVE armies store a level; loaders take the level for player armies from
                    // research info instead.
                    defUnitNode["l"].AsInt = defArmy.getUnitModel().Level;
                }

                IList<Unit> squad = defArmy.getSquad();
                for (int j = 0; j < squad.Count; j++)
                    unitIDS.Add( squad[j].getID().ToString());
                defUnitNode["is"] = unitIDS;
                defenseUnitDTOs.Add(defUnitNode);
            }
        }
        return defenseUnitDTOs;
    }
    /// <summary>
    /// Recreates the squads of defense-army buildings. Each entry finds its building by id, sets
    /// the unit model at the research level of the battle map's player, and creates units up to the
    /// maximum for that building level and unit.
    /// </summary>
    private void loadDefenseUnits(JSONNode defenseUnitsNode, BattleMap battleMap)
    {
        jsonManager.onUnitsStartLoading();
        JSONArray defenseUnitDTOs = defenseUnitsNode.AsArray;
        for (int i = 0; i < defenseUnitDTOs.Count; i++)
        {
            JSONNode  defenseUnit = defenseUnitDTOs[i];
            int id = defenseUnit["i"].AsInt;
            TID tid = (TID)defenseUnit["t"].AsInt;
            // The cast expects the entity with this id to be a DefenseArmy, which holds because
            // buildings load before defense units in loadBattleMap.
            DefenseArmy def = (DefenseArmy)Singleton<EntityManager>.Instance.getEntityFromID(id);
            int level = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getReserachInfo().getLevel(tid);
            UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
            def.setUnitModel(model);
            // The level table row is found by the building level written as text, so level 3 looks
            // up the row named "3". The maximum is then taken for the unit model's name.
            DefenseArmyLevelModel defArmyCal = BaseModel<DefenseArmyLevelModel>.FindByName(def.buildingModel.Level.ToString());
            int maxUnits = defArmyCal.getMaxUnits(model.Name);
            bool beingUpgrade = def.getController().isCreating() || def.getController().isUpgrading();
            // An id is drawn and reported for every slot, but units are only created when the
            // building is not being created or upgraded. With a maximum of 4 during an upgrade, 4
            // ids are used up and no units appear.
            for (int j = 0; j < maxUnits; j++)
            {

                int unitID = AdminID.getNextValidID();
                if (!beingUpgrade)
                    def.createUnit(unitID);
                AdminID.lastUsedID(unitID);
            }

        }
        jsonManager.onUnitsWereLoaded();
    }
    #endregion 
    #region MEGA LOADER AND BUILDERs 
    /// <summary>
    /// 
    /// </summary>
    /// <param name="metaGameState"></param>
    protected void loadMetaGameState(JSONNode metaGameState)
    {
        // Acts only in the village. It reseeds the deterministic random with 0, and when the scene
        // is not loading for the first time it restarts the global time planner from the saved
        // server time "s".
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            double serverTime = metaGameState["s"].AsDouble;
            Utils.initDeterministicRandom(0);
            if (!Singleton<SceneManager>.Instance.isLoadingForTheFirstTime())
                SingletonEntity<GlobalTimePlanner>.Instance.startWithServerTimeSec(serverTime);

        }
        
    }
    /// <summary>
    /// Builds the meta node: "vp" is a fixed version string, and "s" and "sd" are both "0".
    /// </summary>
    protected JSONNode getMetaGameState()
    {
        JSONNode node = JSONNode.Parse("{}").AsObject;
        node["vp"] = "4.00";
        node["s"] = 0.ToString();
        node["sd"] = 0.ToString();
        return node;
    }

    /// <summary>
    /// Loads the main player's full state. It creates every system the Player needs, fills info,
    /// resources, clan, captures, research, spells and replays, then registers the Player. After
    /// that it loads quests, chapters, the base, caravans, armies, inventory, productions and the
    /// research queue, and finally sets the resources that need storages. The Player must be
    /// registered before the base because building loading reads the main player and the battle
    /// map's player.
    /// </summary>
    protected void loadMainPlayerGameState(JSONNode gameState)
    {
        
        JSONNode playerInfo = gameState["pi"];
        // Most player fields are read as strings and later go through int.Parse, so a missing
        // numeric field throws.
        string gold = playerInfo["g"].Value;
        string food = playerInfo["f"].Value;
        string gems = playerInfo["ge"].Value;
        string supportsArmyId = playerInfo["s"].Value;
        string builders = playerInfo["b"].Value;
        string mana = playerInfo["ma"].Value;
        string xp = playerInfo["xp"].Value;
        string level = playerInfo["l"].Value;

        int honor = playerInfo["h"].AsInt;


        short honorChests = (short) playerInfo["hc"].AsInt;
        int levelAsInt = int.Parse(level);

        Player.PlayerInfo playerInfoObj = getPlayerInfo(gameState["pi"]);
        ResourceManager rm = new ResourceManager();
        rm.setCurrentValue( EResource.GEMS, int.Parse(gems));
        // Builders are set as both the maximum and the current value, so every builder starts
        // free.
        rm.setMaxValue( EResource.BUILDER, int.Parse(builders));
        rm.setCurrentValue( EResource.BUILDER, int.Parse(builders));
        // "xp" is treated as experience within the current level and turned into a running total.
        // For level 5 with xp=120 the total is getAcumXP(4) + 120.
        int xpAsInt = PowerLevelExperienceModel.getAcumXP(levelAsInt - 1) + int.Parse(xp);
        rm.setCurrentValue( EResource.EXPERIENCE, xpAsInt);
        SupportSys ss = new SupportSys();
        
        AttackSys attackSys = new AttackSys( ss);
        MoveBaseSys baseSys = new MoveBaseSys(gameState["mbcdct"].AsInt);
        
        ScoutSys scoutSys = new ScoutSys();
        ManaSys manaSys = new ManaSys();
        
        DailyQuestSys questSys = new DailyQuestSys();
        ChapterPerArea chPerArea = new ChapterPerArea();
        ReplaySys repSys = new ReplaySys();
        CaravanManager cm = new CaravanManager(6,3,5 , 2);
      
      
        // On a reload, the big-map move info of the player registered so far is carried into the
        // new systems before setPlayer replaces that player.
        if (!Singleton<SceneManager>.Instance.isLoadingForTheFirstTime())
        {
            //load bigMapInfo From MyPlayer
            BigMapUnitMoveInfo attackMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getMoveInfo();
            BigMapUnitMoveInfo scoutMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys().getMoveInfo();
            BigMapUnitMoveInfo supportMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getMoveInfo();
            BigMapUnitMoveInfo baseMoveInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getMoveInfo();
            attackSys.setBigMapMoveInfo(attackMoveInfo);
            scoutSys.setBigMapMoveInfo(scoutMoveInfo);
            ss.setBigMapMoveInfo(supportMoveInfo);
            baseSys.setBigMapMoveInfo(baseMoveInfo);
        }

        ItemInventory itemInv = new ItemInventory();
        SpellEquipped spellEquipped = new SpellEquipped();
        ResearchInfo researchInfo = new ResearchInfo();
        Honor honorObj = new Honor();
        honorObj.setHonor(honor, honorChests);
        ClanSys clanSys = new ClanSys(true);
        // When getGameStateClanInfo treats the clan node as null, the clan system receives a null
        // ClanInfo.
        loadClanInfo(gameState["clan"], clanSys);
        CaptureManager capMan = new CaptureManager();




        JSONNode pves = gameState["pves"];
        loadCaptureManager(pves, capMan);
        JSONNode research = gameState["ri"];
        loadResearchInfo(research, researchInfo);

        JSONNode spellEquip = gameState["se"];
        loadSpellsEquipped(spellEquip, spellEquipped);

        JSONNode replays = gameState["ry"];
        loadReplays(replays, repSys);

        Player player = new Player(true, playerInfoObj, attackSys, scoutSys, ss, baseSys, manaSys, questSys, chPerArea, itemInv, spellEquipped, researchInfo, rm, repSys, cm,capMan,honorObj, clanSys);
        // Registering here, before the map loads, is what lets getMainPlayer and
        // getPlayerOfTheBattleMap return this player during the steps below.
        Singleton<DataPersistent>.Instance.setPlayer(player, true);
        // In the initial tutorial state the load stops once the player is registered, so level,
        // XP, quests, the base, armies and gold/food/mana are not loaded.
        if (Singleton<GameInfo>.Instance.playingTutorial && Singleton<TutorialDirector>.Instance.getState() == STutorial_TYPE.INITIAL) {

            return;
        }
        player.getPlayerInfo().setPlayerLevel( int.Parse(level));
        player.getPlayerInfo().setPlayerXP(int.Parse(xp));
        JSONNode quests = gameState["qst"];
        // Quests load only when the node exists and its text is not empty.
        if (quests != null && !String.IsNullOrEmpty(quests.ToString()))
        {
            loadQuestSys(quests, questSys, levelAsInt);
        }
        JSONArray chCompleteInfo = gameState["aqst"].AsArray;
            loadChapterPerArea(chCompleteInfo, chPerArea);
       

        
        JSONNode battleMap = gameState["bm"];
        // Loads after the player is registered and before caravans, units and productions.
        loadMainPlayerBase(battleMap);
        JSONNode caravans = gameState["c"];
        loadCaravans(caravans);
        JSONNode attackUnits = gameState["au"];
        loadAttackUnits(attackUnits, attackSys);
        JSONNode supportUnits = gameState["su"];
        loadSupportUnits(supportUnits, ss);
        // Needs both attack and support units loaded first.
        identifyWhichUnitsAreSentToAttakOrSupport(ss, attackSys);
        JSONNode itemInventory = gameState["ii"];
        loadItemInventory(itemInventory, itemInv);


        JSONNode productions = gameState["pq"];
        loadProductions(productions, Singleton<UnitProductionManager>.Instance);

        JSONNode researchLabQ = gameState["rq"];
        // Runs after the base so the research lab building already exists on the map.
        loadResearchLabQueue(researchLabQ, Singleton<BattleMap>.Instance);
        // Gold, food and mana are set last, once the storages exist, and are then split across
        // them by distributeResourcesAmountStorages.
        rm.setCurrentValue(EResource.GOLD, int.Parse(gold));
        rm.setCurrentValue(EResource.FOOD, int.Parse(food));
        rm.setCurrentValue(EResource.MANA, int.Parse(mana));
        // Population is the housing space of all loaded attack units, not a saved value.
        rm.setCurrentValue(EResource.POBLATION, attackSys.getHousingSpaceAllUnits());
        rm.distributeResourcesAmountStorages(EResource.GOLD);
        rm.distributeResourcesAmountStorages(EResource.FOOD);
        rm.distributeResourcesAmountStorages(EResource.MANA);
    }

    /// <summary>
    /// Passes a null game state; loadBuildingsByType reads it only in attack or replay scenes, so
    /// the main player's base never uses it.
    /// </summary>
    protected void loadMainPlayerBase(JSONNode battleMapNode)
    {
        loadBattleMap(battleMapNode, null);
    }

    /// <summary>
    /// PlayerInfo builds itself from the "pi" node.
    /// </summary>
    private Player.PlayerInfo getPlayerInfo( JSONNode playerInfoNode)
    {
        return new Player.PlayerInfo(playerInfoNode);
    }
    /// <summary>
    /// Loads an enemy base for scouting, attacking or replaying. It keeps the original node for the
    /// replay log, then switches to the "dgs" sub-node when replaying. It builds a Player that has
    /// only info, research and clan, registers it as the non-main player, loads its battle map with
    /// the full state, and spreads its gold and food among its storages.
    /// </summary>
    protected void loadEnemyPlayerGameState(JSONNode gameState)
    {
       
        JSONNode nodeAux = gameState;
        if (Singleton<SceneManager>.Instance.isReplay())
        { //la replay escena guarda el gamestate en la propiedad dgs, para evitar este tipo de comparaciones hardcodeadas
          // por favor guardar SIEMPRE el gamestate en el mismo contenedor ($gs en jsonOBJmanager) para que no se guarde el gamestate previamete guardado en dgs
            gameState = gameState["dgs"];
        }

        Player.PlayerInfo playerInfoObj = getPlayerInfo(gameState["pi"]);
        ResearchInfo researchInfo = new ResearchInfo();
        JSONNode research = gameState["ri"];
        loadResearchInfo(research, researchInfo);
        ClanSys clanSys = new ClanSys(false);
        loadClanInfo(gameState["clan"], clanSys);
        

        // All the other systems are null for an enemy, so the enemy Player only offers info,
        // research and clan.
        Player enemyPlayer = new Player(false, playerInfoObj, null, null, null,null,null,null,null,null,null,researchInfo,null,null,null,null,null, clanSys);
        Singleton<DataPersistent>.Instance.setPlayer(enemyPlayer, false);

        JSONNode battleMap = gameState["bm"];
        // The full game state is passed so defense and support armies can read their "bm.du" and
        // "su" data.
        loadBattleMap(battleMap, gameState);
        JSONNode playerInfo = gameState["pi"];
        distributeAttackScoutCurResources(playerInfo);


        JSONNode supportUnitsNode = gameState["su"];
        // Support units are instantiated into a local SupportSys that is not attached to either
        // player.
        SupportSys ss = new SupportSys();
        loadSupportUnits(supportUnitsNode, ss);

        // Only a live attack records a replay. It turns on the main player's media recorder and
        // builds the log from nodeAux, which in an attack is the same node as gameState because
        // the "dgs" switch happens only in replays.
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setMediaRecorder(true);
            prepareReplayLog(nodeAux, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys());
        }
    }

    /// <summary>
    /// Wraps getGameStateClanInfo so both player loaders set clan info the same way.
    /// </summary>
    private void loadClanInfo(JSONNode node, ClanSys clanSys)
    {
        ClanInfo ci = getGameStateClanInfo( node);
            clanSys.setClanInfo(ci);
    }
    /// <summary>
    /// Turns a clan node into a ClanInfo with keys "cn" name, "ct" tag, "cbc", "cic", "cicc" icon
    /// values, "ch" honor and "ci" id. A null node gives null. getGameStateClanInfoNode writes the
    /// same keys, so the two round-trip.
    /// </summary>
    public static ClanInfo getGameStateClanInfo(JSONNode node)
    {
        ClanInfo ci = null;
        if (node != null)
        {
            ci = new ClanInfo();
            ci.name = node["cn"].Value;
            ci.tag = node["ct"].Value;
            ci.iconBannerColor = node["cbc"].AsInt;
            ci.iconSymbol = node["cic"].AsInt;
            ci.iconSymbolColor = node["cicc"].AsInt;
            ci.honor = node["ch"].AsInt;
            ci.id = node["ci"].Value;
        }
        return ci;
    }

    /// <summary>
    /// Builds the clan node with the keys getGameStateClanInfo reads. prepareReplayLog only calls
    /// it after hasClan() has returned true.
    /// </summary>
    private JSONNode getGameStateClanInfoNode(ClanSys clanSys)
    {
        JSONNode node = new JSONClass();
        ClanInfo ci = clanSys.getClanInfo();
        node["cn"] = ci.name;
        node["ct"] = ci.tag;
        node["cbc"] = ci.iconBannerColor.ToString();
        node["cic"] = ci.iconSymbol.ToString();
        node["cicc"] = ci.iconSymbolColor.ToString();
        node["ch"] = ci.honor.ToString();
        node["ci"] = ci.id;
        return node;
    }

    /// <summary>
    /// Builds the replay record for the attack that is starting and hands it to the media recorder.
    /// "i" is a fresh id, "ex" is the expiry in seconds, "ai" holds the attacker's info and clan,
    /// "dgs" holds the defender's state, and "bi" holds placeholder battle results.
    /// </summary>
    private void prepareReplayLog(JSONNode playerState, ReplaySys replaySys)
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        JSONNode node = JSONNode.Parse("{}").AsObject;
     
        node["i"] = AdminID.getNextValidID().ToString();
        // Expiry is the current planner seconds plus the REPLAY_EXPIRES_DAYS global times 86400;
        // with 7 days that is now + 604800.
        node["ex"] = ((int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec()
            + BaseModel<GlobalsModel>.FindByName("REPLAY_EXPIRES_DAYS").NumberValue * 24 * 60 * 60).ToString();
        node["ai"]["pi"] = player.getPlayerInfo().getData();//lo necesita el scene replay modificar
        // The attacker's saved info takes its resource figures from the live resource manager
        // rather than from PlayerInfo.
        node["ai"]["pi"]["ma"] = player.getResourceM().getCurrentValue( EResource.MANA).ToString();
        node["ai"]["pi"]["g"] = player.getResourceM().getCurrentValue( EResource.GOLD).ToString();
        node["ai"]["pi"]["f"] = player.getResourceM().getCurrentValue( EResource.FOOD).ToString();
        node["ai"]["pi"]["ge"] = player.getResourceM().getCurrentValue( EResource.GEMS).ToString();
        node["ai"]["pi"]["b"] = player.getResourceM().getMaxValue( EResource.BUILDER).ToString();
        node["ai"]["pi"]["ma"] = player.getResourceM().getCurrentValue( EResource.MANA).ToString();
        node["ai"]["pi"]["xp"] = player.getResourceM().getCurrentValue( EResource.EXPERIENCE).ToString();
        
        if ( player.getClanSys().hasClan())
        {
            node["ai"]["clan"] = getGameStateClanInfoNode(player.getClanSys());
        }

       
        // Round-tripping through text gives a separate copy, so the keys removed below are dropped
        // from the replay copy only and not from the loaded state.
        JSONNode xMainPlayerBase = JSONNode.Parse(playerState.ToString()).AsObject;
        // Queues, army, quests, spells, inventory, replays, captures and caravans are left out of
        // the defender copy stored in "dgs", which loadEnemyPlayerGameState later reads when
        // replaying.
        xMainPlayerBase.Remove("pq");
        xMainPlayerBase.Remove("rq");
        xMainPlayerBase.Remove("au");
        xMainPlayerBase.Remove("qst");
        xMainPlayerBase.Remove("se");
        xMainPlayerBase.Remove("ii");
        xMainPlayerBase.Remove("ry");
        xMainPlayerBase.Remove("pves");
        xMainPlayerBase.Remove("c");

        node["dgs"] = xMainPlayerBase;

        JSONNode battleInfo = JSONNode.Parse("{}").AsObject;
        // The battle-info object is attached before it is filled; later writes go to the same
        // object, so they appear under "bi".
        node["bi"] = battleInfo;
        battleInfo["ts"]["st"] = (-1).ToString();// tiempo de shield * el tiempo que se mostrara el shield * (-1) todava no esta expirado
        battleInfo["ts"]["ct"] = (-1).ToString();
        battleInfo["r"]["g"] = (0).ToString();
        battleInfo["r"]["f"] = (0).ToString();
        battleInfo["d"] = (0).ToString(); //diamonds que
        battleInfo["ai"] = new JSONArray();//achievements de la batall
        battleInfo["sq"] = new JSONArray();//en todos aparece como vacio ******
        replaySys.getMediaRecorder().createReplayLog(node);
    }
    /// <summary>
    /// Builds a ReplayLog from the whole replay node and tells the replay system it is about to
    /// play. loadPlayerGameState calls this before loading the defender from "dgs".
    /// </summary>
    private void loadReplayLog(JSONNode gameState, ReplaySys replaySys)
    {

        ReplayLog log = new ReplayLog(gameState);//loads info
        replaySys.aboutToPlayReplay(log);
    }
    /// <summary>
    /// Builds the saved state for a player. The keys are "meta", "pi" with live resources, "au"
    /// attack army, "qst" quests, "se" spells, "ii" inventory, "ri" research, "bm" battle map, "pq"
    /// productions, "rq" research queue and "c" caravans. The map, productions and research queue
    /// come from singletons, while attack units and caravans come from the main player in
    /// DataPersistent rather than from the argument.
    /// </summary>
    public JSONNode getPlayerGameState(Player player)
    {

        JSONNode metaNode = getMetaGameState();
        Player.PlayerInfo playerInfo = player.getPlayerInfo();
        ResourceManager rm = player.getResourceM();

        // The PlayerInfo data is written first, and its resource fields are then replaced with the
        // resource manager's current values; builders use the maximum.
        JSONNode playerInfoNode = playerInfo.getData();
        playerInfoNode["g"] = rm.getCurrentValue(EResource.GOLD).ToString();
        playerInfoNode["f"] = rm.getCurrentValue(EResource.FOOD).ToString();
        playerInfoNode["ge"] = rm.getCurrentValue(EResource.GEMS).ToString();
        playerInfoNode["b"] = rm.getMaxValue(EResource.BUILDER).ToString();
        playerInfoNode["ma"] = rm.getCurrentValue(EResource.MANA).ToString();
        playerInfoNode["xp"] = rm.getCurrentValue(EResource.EXPERIENCE).ToString();

        JSONNode attackUnitArr = new JSONArray(), qst = new JSONClass();
       
            attackUnitArr = getAttackUnitsData();
            qst = getQuestStateNode(player.getDailyQuestSys());
   
        JSONNode itemInventoryNode = getItemInventoryNode(player.getItemInventory());

        JSONNode spellsEquipped = getSpellsEquipped(player.getSpellEquipped());
        JSONNode researchNode = getReserachInfo(player.getReserachInfo());
        JSONNode battleMapNode = getBattleMapNode(Singleton<BattleMap>.Instance, true);
        JSONNode prodsNode = getProductions(Singleton<UnitProductionManager>.Instance);
        JSONNode researchLabQ = getResearchLabQueue(Singleton<BattleMap>.Instance);
        JSONNode gameState = JSONNode.Parse("{}").AsObject;
        gameState["meta"] = metaNode;
        gameState["pi"] = playerInfoNode;
        gameState["au"] = attackUnitArr;
        gameState["qst"] = qst;
        gameState["se"] = spellsEquipped;
        gameState["ii"] = itemInventoryNode;
        gameState["ri"] = researchNode;

        gameState["bm"] = battleMapNode;
        gameState["pq"] = prodsNode;
        gameState["rq"] = researchLabQ;
        gameState["c"] = getCaravansNode();

        return gameState;
    }

    /// <summary>
    /// Loads count big-map node entries from "n", starting at fromIndx, into a fixed-size buffer
    /// and passes the filled part to the map graph under this section's id. For fromIndx=10 and
    /// count=3 it reads n[10], n[11] and n[12]; the map graph then receives the buffer with a
    /// length of 3.
    /// </summary>
    public void loadBigMapNodesState(JSONNode cellIDState, int fromIndx, int count, BigMap bigMap)
    {
        // id de la seccion de nodos
        JSONArray arrNodeInfo = cellIDState["n"].AsArray;
        int secId = cellIDState["i"].AsInt;
        TID secTid = (TID)cellIDState["t"].AsInt;

        const int INFO_COUNT_PER_SECTION = 1369;//ventana del mapa
        BigMapNodeInfo[] infos = new BigMapNodeInfo[INFO_COUNT_PER_SECTION];
        int arrLen = infos.Length;
        // Maps a cell position to a buffer index, so an entry whose position is already mapped
        // updates that info instead of taking a new slot.
        IDictionary<Point, int> positionToIndInfos = new Dictionary<Point, int>();
        // infInd is the next free buffer slot and also the number of slots filled so far.
        int infInd = positionToIndInfos.Count;
        BigMapNodeInfo inf;
        Point cell = new Point();
        for (int i = 0; i < count; i++)
        {
            JSONClass nodeInfo = arrNodeInfo[i + fromIndx].AsObject;
            JSONClass jcellNode = nodeInfo["m"].AsObject;
            cell.set(int.Parse(jcellNode["x"]), int.Parse(jcellNode["y"]));

            // Each entry either reuses the info already stored for its position or puts a new info
            // in the next free slot.
            inf = null;
            int idInf = 0;
            bool exists = positionToIndInfos.TryGetValue(cell, out idInf);

            if (exists)
            {
                inf = infos[idInf];
            }
            else
            {
                infos[infInd] = new BigMapNodeInfo();
                inf = infos[infInd];
            }
            bool jsonToNodeInfo = setBigMapNodeInfoFromJSON(inf, nodeInfo);
            // If parsing reports failure, the slot is not counted and the next entry may overwrite
            // it. setBigMapNodeInfoFromJSON returns true on every path.
            if (!jsonToNodeInfo)
                continue;
            // Only new positions advance the fill count.
            if (!exists)
            {
                infInd++;
            }
        }


        // Only the first infInd entries are valid; the rest of the buffer stays null.
        arrLen = infInd;
        bigMap.getGraph().addNodeInfosBatch(infos, secId, arrLen);
    }

    /// <summary>
    /// Entry point for loading. It first tells DataPersistent whether the battle map belongs to the
    /// main player (true in the village), then loads meta, then dispatches by scene. Scenes other
    /// than village, scout, attack and replay only load meta.
    /// </summary>
    public void loadPlayerGameState(JSONNode gameState)
    {

        SceneManager sManager = Singleton<SceneManager>.Instance;
        bool isVillage = sManager.isVillage();
        bool isViewVillage = sManager.isAttack();
        bool isScout = sManager.isScout();
        bool mainPlayerDont = sManager.isReplay();
        Singleton<DataPersistent>.Instance.updatePlayerOfTheBattleMap(isVillage);
        JSONNode metaNode = gameState["meta"];
        loadMetaGameState(metaNode);

        if (isVillage)
        {
            
            loadMainPlayerGameState(gameState);
        }
        else if (isScout || isViewVillage)
        {
            loadEnemyPlayerGameState(gameState);
        }
        else if (mainPlayerDont)
        {
            // In a replay the log is prepared from the full node before the defender is loaded
            // from its "dgs" part.
            loadReplayLog(gameState, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys());
            loadEnemyPlayerGameState(gameState);
        }
    }

    /// <summary>
    /// Saves the big-map nodes of a cell, skipping move-base nodes and environment nodes. Each
    /// remaining node becomes one entry from getBigMapGNState.
    /// </summary>
    public JSONNode getBigMapNodesCellIDState(IList<BigMapNodeInfo> cellIdNodes)
    {
        JSONArray arr = new JSONArray();
        for (int i = 0; i < cellIdNodes.Count; i++)
        {
            if (cellIdNodes[i].model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE && !cellIdNodes[i].model.isEnv())
            {
                JSONNode node = getBigMapGNState(cellIdNodes[i]);
                arr.Add(node);
            }
        }
        return arr;
    }
    public JSONNode getBigMapCellIDState(int cellID)
    {
        return null;
    }
    /// <summary>
    /// Writes one big-map node. Times are cast to int, so a shield time of 1234.9 is written as
    /// "1234", and the online and under-attack doubles are written the same way.
    /// </summary>
    protected JSONNode getBigMapGNState(BigMapNodeInfo nodeInfo)
    {
        JSONClass node = new JSONClass();
        node["i"] = nodeInfo.ID.ToString();
        node["t"] = TIDExtensions.ToStringAsInt(nodeInfo.model.TID);
        node["m"]["x"] = nodeInfo.cell.x.ToString();
        node["m"]["y"] = nodeInfo.cell.y.ToString();
        node["n"] = nodeInfo.playerName;
        node["sct"] = ((int)nodeInfo.shieldCompleteTime).ToString();
        node["fct"] = ((int)nodeInfo.fireCompleteTime).ToString();
        node["dct"] = ((int)nodeInfo.deadCompleteTime).ToString();
        node["ai"] = nodeInfo.area;
        node["o"] = ((int)nodeInfo.online).ToString();
        node["ua"] = ((int)nodeInfo.underAttack).ToString();
        node["l"] = nodeInfo.model.Level.ToString();

        // Concatenating with "" turns a null captured id or name into an empty string.
        node["c"]["i"] = ("" + nodeInfo.capturedId);
        node["c"]["n"] = ("" + nodeInfo.capturedName);
        node["c"]["fct"] = nodeInfo.freeCt.ToString();
        return node;
    }
    /// <summary>
    /// Converts a big-map move to JSON text. All moves share id, type, name, player id, origin and
    /// destination ids and cells, and completion time. Army and support moves add "u" and "su" unit
    /// lists, resource moves add "r" rewards and a "ch" chest list, and scout and base moves add
    /// nothing.
    /// </summary>
    public static string getBigMapMoveInfoAsJSON(BigMapMoveInfo moveInfo)
    {
        JSONNode node = JSONNode.Parse("{}").AsObject;

        node["i"] = moveInfo.moveID.ToString();
        node["t"] = TIDExtensions.ToStringAsInt(moveInfo.moveTID);
        node["n"]=("" + moveInfo.name);
        node["pid"] = ("" + moveInfo.playerID);
        node["oid"] = moveInfo.nodeOriginID;
        node["did"] = moveInfo.nodeDestinationID;
        node["ox"]= moveInfo.origin.x.ToString();
        node["oy"] = moveInfo.origin.y.ToString();
        node["dx"] = moveInfo.dest.x.ToString();
        node["dy"] = moveInfo.dest.y.ToString();
        node["ct"] = moveInfo.completeTime.ToString();
        switch (moveInfo.moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                BigMapUnitMoveInfo attackMove = (BigMapUnitMoveInfo)moveInfo;
                // unitProfilesToJsonNode returns an empty array for a null profile, so a move with
                // no support army still gets "su".
                node["u"] = unitProfilesToJsonNode(attackMove.army);
                node["su"] = unitProfilesToJsonNode(attackMove.supportArmy);
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                //no data specific data for Scout and Base
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                BigMapResourceMoveInfo moveResource = (BigMapResourceMoveInfo)moveInfo;

                JSONNode resourceInfo = new JSONClass();
                resourceInfo["g"] = moveResource.goldReward.ToString();
                resourceInfo["f"] = moveResource.foodReward.ToString();
                resourceInfo["ge"] = moveResource.gemsReward.ToString();
                JSONArray chestsArr = new JSONArray();
                IList<ChestModel> chests = moveResource.chestsModels;
                // A null chest list is saved as an empty "ch" array, which
                // getBigMapMoveInfoFromJSON turns back into null.
                if (chests != null)
                {
                    for (int i = 0; i < chests.Count; i++)
                    {
                        JSONNode ch = JSONNode.Parse("{}").AsObject;

                        ch["t"] = TIDExtensions.ToStringAsInt(chests[i].TID);
                        ch["l"] = chests[i].Level.ToString();

                        chestsArr.Add(ch);
                    }
                }
                node["ch"] = chestsArr;
                node["r"] = resourceInfo;
                break;
        }
        return node.ToString();
    }

    /// <summary>
    /// Rebuilds a big-map move from its JSON through the move controller's factory, starting in the
    /// ReadyToSend action. Unit moves get their units and an arrival action; resource moves get
    /// rewards, the stolen amount and chests, and always use Destroy. Only the five TIDs in the
    /// switch produce a result.
    /// </summary>
    public static BigMapMoveInfo getBigMapMoveInfoFromJSON(JSONNode moveN, MoveController moveController)
    {
        int _id = moveN["i"].AsInt;
        TID t = (TID)moveN["t"].AsInt;
        string name = moveN["n"].Value;
        string player = moveN["pid"].Value;

        string originID = moveN["oid"].Value;
        string destID = moveN["did"].Value;
        Point originCell = new Point( moveN["ox"].AsInt, moveN["oy"].AsInt);
        Point dest = new Point( moveN["dx"].AsInt, moveN["dy"].AsInt);
        double completeT = moveN["ct"].AsDouble;
        BigMapMoveInfo result = null;
        switch (t)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                {
                    UnitProfiles unitProfiles = null;
                    UnitProfiles unitProfilesSupport = null;
                    // Army and support moves read their saved unit lists. A scout move always
                    // carries one scouter, and a base move always carries one donkey.
                    if (t == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY|| t == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
                    {
                        unitProfiles = jsonNodeToUnitProfiles(moveN["u"].AsArray);
                        unitProfilesSupport = jsonNodeToUnitProfiles(moveN["su"].AsArray);
                    }
                    else if (t == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT)
                    {
                        unitProfiles = new UnitProfiles();
                        unitProfiles.addUnits(TID.TID_SCOUTER, 1);
                    }
                    else if (t == TID.TID_BIG_MAP_MOVABLE_BASE)
                    {
                        unitProfiles = new UnitProfiles();

                        unitProfiles.addUnits(TID.TID_DONKEY, 1);
                    }
                    BigMapMoveInfo.Action action;
                    // The move is destroyed on arrival when it is heading to its own player's id,
                    // or when it is a base or support move; otherwise it waits and then returns.
                    // An attack from player "A" to node "B" waits and returns, while a move with
                    // "did"="A" is destroyed.
                    if (player == destID || t == TID.TID_BIG_MAP_MOVABLE_BASE || t == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
                    {
                        action = BigMapMoveInfo.Action.Destroy;
                    }
                    else
                    {
                        action = BigMapMoveInfo.Action.WaitThenReturn;
                    }
                    result = moveController.getBigMapMovesFactory().createBigMapUnitMoveInfo(_id, name, player, originID, destID, originCell, dest, BigMapMoveInfo.Action.ReadyToSend, action, completeT, unitProfiles, unitProfilesSupport, t, null);
                } break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                {
                    int goldReward = moveN["r"]["g"].AsInt;
                    int foodReward = moveN["r"]["f"].AsInt;
                    int gemsReward = moveN["r"]["ge"].AsInt;

                    int stolen = moveN["r"]["s"].AsInt;
                    JSONArray chestArr = moveN["ch"].AsArray;
                    IList<ChestModel> chestModel = null;
                    // An empty chest array leaves the chest list null rather than an empty list.
                    if (chestArr.Count > 0)
                    {
                        chestModel = new List<ChestModel>();
                        for (int i = 0; i < chestArr.Count; i++)
                        {
                            JSONNode chest = chestArr[i];
                            chestModel.Add(BaseModel<ChestModel>.getByTID(
                                (TID)chest["t"].AsInt, chest["l"].AsInt));
                        }
                    }
                    result = moveController.getBigMapMovesFactory().createBigMapResourceMoveInfo(_id, name, player, originID, destID, originCell, dest, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.Destroy, completeT, goldReward, foodReward, gemsReward, stolen, chestModel, null);

                } break;
        }
        // Every loaded move starts with an empty list of boost timestamps.
        result.boostsTimeStamps = new List<double>();
         
        return result;
    }

    /// <summary>
    /// Fills a big-map node info from JSON: model from TID and level, id from "_id", cell from "m"
    /// via int.Parse (which throws on a missing coordinate), and the player, timer, capture, star
    /// and clan fields. Every path returns true.
    /// </summary>
    public static bool setBigMapNodeInfoFromJSON(BigMapNodeInfo nodeInfo, JSONNode bigMapNode)
    {
        JSONClass cellNode = bigMapNode["m"].AsObject;
        Point cell = new Point( int.Parse(cellNode["x"]), int.Parse(cellNode["y"]));
        TID t = (TID)bigMapNode["t"].AsInt;
        int l = bigMapNode["l"].AsInt;
        nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(t, l);
        nodeInfo.ID = bigMapNode["_id"].Value;
        nodeInfo.cell = cell;
        nodeInfo.playerName = bigMapNode["n"].Value;
        nodeInfo.shieldCompleteTime = bigMapNode["sct"].AsInt;
        nodeInfo.fireCompleteTime = bigMapNode["fct"].AsInt;
        nodeInfo.deadCompleteTime = bigMapNode["dct"].AsInt;
        nodeInfo.crowns = bigMapNode["cr"].AsInt;
        nodeInfo.online = bigMapNode["o"].AsDouble;
        nodeInfo.underAttack = bigMapNode["ua"].AsDouble;
        nodeInfo.honorPoints = bigMapNode["h"].AsInt;
        nodeInfo.capturedId = "" + bigMapNode["c"]["i"].Value;
        nodeInfo.capturedName = "" +bigMapNode["c"]["n"].Value;
        nodeInfo.freeCt = bigMapNode["c"]["fct"].AsDouble;
        nodeInfo.stars = bigMapNode["s"].AsByte;
        JSONNode clanNode = bigMapNode["clan"];
        // Without a clan node the clan fields are set to empty strings and zeros, so an info being
        // reused does not keep values from an earlier clan.
        if( clanNode != null)
        {
            nodeInfo.clanId = clanNode["ci"].Value;
            nodeInfo.clanTag = clanNode["ct"].Value;
            nodeInfo.clanHonor = clanNode["ch"].AsInt;
            nodeInfo.clanBannerColor = clanNode["cbc"].AsByte;
            nodeInfo.clanIcon = clanNode["cic"].AsByte;
            nodeInfo.clanIconColor = clanNode["cicc"].AsByte;
        }
        else {
            nodeInfo.clanId = nodeInfo.clanTag = string.Empty;
            nodeInfo.clanHonor = nodeInfo.clanBannerColor = nodeInfo.clanIcon = nodeInfo.clanIconColor = 0;

        }
        return true;
    }
    /// <summary>
    /// Writes each unit profile as {"t","l","c"} strings. A null profile set gives an empty array.
    /// </summary>
    public static JSONArray unitProfilesToJsonNode( UnitProfiles uph)
    {
        JSONArray arr = new JSONArray();
        if (uph != null)
        {
            IIterator iter = uph.getIterator();
            while (iter.hasNext())
            {
                UnitProfiles.UnitP p = (UnitProfiles.UnitP)iter.next();
                JSONNode node = new JSONClass();
                node["t"] = p.tid.ToStringAsInt();
                node["l"] = p.level.ToString();
                node["c"] = p.count.ToString();
                arr.Add(node);
            }
        }
        return arr;
    }

    /// <summary>
    /// Reverses unitProfilesToJsonNode, adding each entry's count of units at its level.
    /// </summary>
    public static UnitProfiles jsonNodeToUnitProfiles( JSONArray unitsArr)
    {
        UnitProfiles uProfiles = new UnitProfiles();
        for (int i = 0; i < unitsArr.Count; i++)
        {
            JSONNode unitP = unitsArr[i].AsObject;
            TID unitTid = (TID)unitP["t"].AsInt;
            int level = unitP["l"].AsInt;
            int count = unitP["c"].AsInt;
            uProfiles.addUnits( unitTid, level, count);
        }
        return uProfiles;
    }

    /// <summary>
    /// Collapses a unit controller into one entry per TID. The level comes from the first unit in
    /// the group and the count is the group size, so three level-2 units of one TID become
    /// {"l":"2","c":"3"}.
    /// </summary>
    public static JSONArray unitControllerToJsonArr(UnitInfoController unitController)
    {
        IDictionary<TID, List<UnitInfoController.UnitInfo>> tidToUnitsArr = unitController.getUnitInfosByTID();

        JSONArray jsonArr = new JSONArray();
        foreach (TID tid in tidToUnitsArr.Keys)
        {
            IList<UnitInfoController.UnitInfo> uis = tidToUnitsArr[tid];
            int level = uis[0].level;
            int count = uis.Count;
            JSONNode jnode = new JSONClass();
            jnode["t"] = tid.ToStringAsInt();
            jnode["l"] = level.ToString();
            jnode["c"] = count.ToString();

            jsonArr.Add(jnode);
        }
        return jsonArr;
    }

    /// <summary>
    /// Expands each {"t","l","c"} entry into count separate unit infos, each with a fresh id from
    /// AdminID.
    /// </summary>
    public static UnitInfoController jsonNodeToUnitController(JSONArray unitsArr)
    {
        UnitInfoController uProfiles = new UnitInfoController();
        for (int i = 0; i < unitsArr.Count; i++)
        {
            JSONNode unitP =  unitsArr[i].AsObject;
            TID unitTid = (TID)unitP["t"].AsInt;
            int level = unitP["l"].AsInt;
            int count = unitP["c"].AsInt;

           // The post-decrement runs the body exactly count times: c=3 gives 3 units, and 0 or a
           // negative count gives none.
           while(count-- >0 )
            {
                int id = AdminID.getNextValidID();
                uProfiles.addUnitInfo( id, unitTid, level);
            }
        }
        return uProfiles;
    }
    #endregion
    #region GET METHODS FACTORIES

    /// <summary>
    /// Saves the main player's current attack units from the attack system's iterator as
    /// {"t","l","c"} strings, with the TID written as its number.
    /// </summary>
    protected JSONNode getAttackUnitsData()
    {
        JSONArray unitsArr = new JSONArray();
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        IIterator iter = attackSys.getCurUnitsIter();
        while (iter.hasNext())
        {
            JSONNode node = JSONNode.Parse("{}").AsObject;
            UnitProfiles.UnitP up = (UnitProfiles.UnitP)iter.next();
            TID tid = up.tid;
            int level = up.level;
            int count = up.count;
            node["t"] = ((int)tid).ToString();
            node["l"] = level.ToString();
            node["c"] = count.ToString();
            unitsArr.Add(node); ;
            
        }
        return unitsArr;
    }
    /// <para>
    /// result format
    /// {
    ///     "r":[]
    ///     "c": "100"
    /// }
    /// </para>
    public static JSONNode getQuestStateNode(DailyQuestSys questSys)
    {
        // Saves the quest history as "qi" info, "ct" next-quest counter, "c" the current quest's
        // value (or "0" when no quest is running) and "r" an empty array. Loading an empty "r"
        // puts the IsDailyQuest fallback model in the single slot.
        JSONNode result = new JSONClass();
        JSONNode jsonNodeArr = new JSONArray();
        QuestHistory qHist = questSys.getQuestGuyHistory();
        int i = 0;

        bool doingQuest = qHist.isDoingAQuest();

        result["qi"] = qHist.getQuestInfo().ToString();
        result["ct"] = qHist.getNextAvailableQuestCt().ToString();
        result["c"] = doingQuest ? questSys.getCurQuest().getValue().ToString() : "0";
        result["r"] = jsonNodeArr;
        return result;
    }

    /// <summary>
    /// Saves each area chapter with model "t"/"l", its path as strings, "d" the index in progress
    /// and "c" that quest's value. When "d" is -1 no quest is in progress and "c" is 0.
    /// </summary>
    public static JSONNode getChapterPerAreaNode(ChapterPerArea chPerArea)
    {
        JSONArray arrProcess = new JSONArray() ;
        IList<Chapter> chapters = chPerArea.getAreaChapters();
        for (int i = 0; i < chapters.Count; i++)
        {
            JSONNode ch = new JSONClass();
            Chapter chIn = chapters[i];
            var chM = chIn.getChModel();
            ch["t"] = chM.TID.ToStringAsInt();
            ch["l"] = chM.Level.ToString();
            JSONArray path = new JSONArray();
            IList<int> iPath = chIn.getPath();
            for (int x = 0; x < iPath.Count; x++)
                path.Add(iPath[x].ToString());
            ch["p"] = path;
            ch["d"] = chIn.getIndxDoing().ToString();
            int c = 0;
            if(chIn.getIndxDoing() != -1 )
            c = chIn.getQuestDoing().getValue();
            ch["c"] = c.ToString();
            arrProcess.Add(ch);
        }
        return arrProcess;
    }
    /// <summary>
    /// Builds the battle-map node with "e" environment, "t" traps, "b" buildings and "du" defense
    /// units, the same keys loadBattleMap reads.
    /// </summary>
    protected JSONNode getBattleMapNode(BattleMap battleMap, bool isVillage)
    {
        JSONNode bmNode = JSONNode.Parse("{}");
        bmNode["e"] = getEnvEntitiesNode(battleMap);
        bmNode["t"] = getTrapsNode(battleMap);
        bmNode["b"] = getBuildingsNode(battleMap);
        bmNode["du"] = getDefenseUnits(Singleton<BattleMap>.Instance);
        return bmNode;
    }
    /// <summary>
    /// Saves the research lab's current job when exactly one lab exists and it is researching or
    /// paused. Otherwise the array is empty, and loadResearchLabQueue then does nothing.
    /// </summary>
    protected JSONNode getResearchLabQueue( BattleMap battleMap)
    {
        JSONArray arr = new JSONArray();
        JSONNode rlab;
        IList<Building> rLabs =  battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
        if (rLabs.Count == 1)
        {//solo puede haber un research lab
            ResearchLab rLab = (ResearchLab)rLabs[0];
            if (rLab.isResearchingOn() || rLab.isResearchPaused())
            {
                rlab = JSONNode.Parse("{}").AsObject;
                rlab["i"] = (rLab.getID()).ToString();
                if (rLab.getUnitResearching() != null)
                {
                    UnitModel uModel = rLab.getUnitResearching();
                    // The saved level is the main player's current research level for that TID,
                    // which the loader uses to pick the model being researched.
                    rlab["l"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(uModel.TID);
                    rlab["t"] = ((int)uModel.TID).ToString();
                }
                else
                {
                    SpellModel spModel = rLab.getSpellResearching();
                    rlab["l"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spModel.TID);
                    rlab["t"] = ((int)spModel.TID).ToString();
                }

                TimePlanner timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(rLab.getID());

                // The completion time comes from the timer registered under the lab's id, the same
                // id loadResearchLabQueue uses to create it.
                rlab["ct"] = (timePlanner.completeTimeSec).ToString();
                arr.Add(rlab);
            }
        }
        return arr;
    }
    /// <summary>
    /// Saves productions as "aq", one {"i","q"} entry per unit production, and "rq", the first
    /// resource production with "n", "tl" and "ct". If there is no resource production, "rq" is an
    /// empty object.
    /// </summary>
    private JSONNode getProductions(UnitProductionManager UPM) {
        IList<Productions.Production> productions = UPM.getAllProductions();

        JSONNode node = JSONNode.Parse("{}").AsObject;
        JSONArray pls = new JSONArray();
        bool firstUnitProd = true;
        bool firstResourceProd  = true;
        JSONNode resourceProd = JSONNode.Parse("{}").AsObject;
        for ( int i = 0; i < productions.Count; i++){
            Productions.Production productionIn = productions[i];
            JSONNode production = JSONNode.Parse("{}").AsObject;
            production["i"] =  productionIn.buildingID.ToString();
            JSONArray unitsArr = new JSONArray();
            if ( productionIn.isUnitProdution()){
                Productions.UnitProduction production1 = (Productions.UnitProduction)productionIn;

                IIterator it = production1.getUnitProfiles().getIterator();

                // Only the first unit production in the whole list gets "tl" and "ct"; later
                // buildings' queues are saved without timing.
                if (firstUnitProd){
                    production["tl"].AsInt = (int)production1.getTimeProtoypeInProgress().remainingSecPerUnit;
                
                    // Both times are cast to int, dropping fractional seconds.
                    production["ct"].AsInt = (int)production1.getTimeProtoypeInProgress().completeTimeFirstUnit;
                    firstUnitProd = false;
                }
                while (it.hasNext())
                {
                    UnitProfiles.UnitP next = (UnitProfiles.UnitP)it.next();
                    int count = next.count;
                    TID moduleTid = next.tid;
                    int moduleLvl = next.level;
                    JSONClass unit = new JSONClass();
                    unit["t"].AsInt = (int)moduleTid;
                    unit["l"].AsInt = moduleLvl;
                    unit["c"].AsInt = count;
                    unitsArr.Add(unit);
                }
                production["q"] = unitsArr;
                pls.Add( production);
            }
            else
            {
                Productions.ResourceProduction r = (Productions.ResourceProduction)productionIn;
                // Resource productions after the first are skipped. The "i" set above stays on the
                // saved node.
                if (firstResourceProd)
                {
                    firstResourceProd = false;
                    production["n"].AsInt = r.nResourceUnits;
                    production["tl"].AsInt = (int)r.remainingSec;
                    production["ct"].AsInt = (int)r.completeTime;
                    resourceProd = production;
                }
            }
        }
        node["aq"] = pls;
        node["rq"] = resourceProd;
        return node;
    }

    /// <summary>
    /// Saves the inventory as "k", the index where locked slots start, plus "i", the items. Active
    /// items from every category are appended to the list from getAllItems, and only items that are
    /// neither locked nor empty are written.
    /// </summary>
    protected JSONNode getItemInventoryNode(ItemInventory itemInventory)
    {
        IList<Item> allItems = itemInventory.getAllItems();//if item is Empty we do not need to save that info




        IDictionary<EItemCategory, ItemCategory> torre = itemInventory.getAllActiveItems();
        foreach ( KeyValuePair<EItemCategory,ItemCategory> obj in torre)
        {
            for (int y = 0; y < obj.Value.getActiveItems().Count; y++) {
                
                Item negro = obj.Value.getActiveItems()[y];
                Debug.Log(negro.getTID() + " item is lock " + negro.isLock() + " item is Empty " +negro.isEmpty());
                allItems.Add(obj.Value.getActiveItems()[y]);
            }
        }
       
        JSONNode itemInv = JSONNode.Parse("{}");
        JSONArray itemArr = new JSONArray();
        itemInv["k"].AsInt = itemInventory.getIndexStartLocked();
        for (int i = 0; i < allItems.Count; i++)
        {
            Item item = allItems[i];
            // Locked and empty items are left out, so they do not come back on load.
            if (!item.isLock() && !item.isEmpty())
            {
                JSONClass jsonItem = new JSONClass();
                jsonItem["i"] = item.getID().ToString();
                jsonItem["t"] = ((int)item._model.TID).ToString();
                jsonItem["l"] = item._model.Level.ToString();
                if (item._model.ContainsItem)
                {

                    JSONClass jsonContains = new JSONClass();
                    ItemModel containsItemModel = item.getContainsItemModel();
                    // A container item with no chosen content gets one picked by ChestProb from
                    // its chest TID and level, and that pick is what gets saved.
                    if (containsItemModel == null)
                    {
                        ChestProb cp = new ChestProb();
                        TID chestTID = item.getChestTID();
                        int chestLvl = item.getlevel();
                        containsItemModel = cp.getBestItemModel(BaseModel<ChestModel>.getByTID(chestTID, chestLvl), ChestProb.ProbType.Choosen);
                    }
                    jsonContains["t"] = ((int)containsItemModel.TID).ToString();
                    jsonContains["l"] = containsItemModel.Level.ToString();
                    jsonItem["c"] = jsonContains;
                }
                // "0" marks an idle item. In-use items replace it with their timer's completion
                // time and add the affected entity ids as "ei".
                jsonItem["ct"] = "0";
                if (item.isInUse())
                {
                    IItemBehavior obj = item.getBehavior();
                    TimePlanner timePlanner = obj.getTimePlanner();

                    jsonItem["ct"] = timePlanner.completeTimeSec.ToString();
                    JSONArray entitiesIDS = new JSONArray();
                    IList<int> ids = obj.getAffectedEntitiesID();
                    for (int y = 0; y < ids.Count; y++)
                        entitiesIDS.Add(ids[y].ToString());
                    jsonItem["ei"] = entitiesIDS;


                }
                itemArr.Add(jsonItem);
            }
        }
        itemInv["i"] = itemArr;
        return itemInv;
    }

    /// <summary>
    /// Saves equipped spells as TID numbers, skipping TID_NONE slots, so the loader packs the
    /// remaining spells into consecutive slots.
    /// </summary>
    protected JSONNode getSpellsEquipped( SpellEquipped spellEquipped)
    {
        JSONArray spellArr = new JSONArray();
        IList<TID> spells = spellEquipped.getSpells();
        for (int i = 0; i < spells.Count; i++)
        {
            if (spells[i] != TID.TID_NONE)
                spellArr.Add(((int)spells[i]).ToString());
        }
        return spellArr;
    }

    /// <summary>
    /// Saves every research entry as a {"t","l"} pair.
    /// </summary>
    protected JSONNode getReserachInfo( ResearchInfo researchInfo)
    {
        JSONArray researchsArr = new JSONArray();
        IDictionary<TID, int> tidToInt = researchInfo.getAllResearch();
        foreach (KeyValuePair<TID, int> pair in tidToInt)
        {
            TID tid = pair.Key;
            int level = pair.Value;
            JSONNode research = JSONNode.Parse("{}");
            research["t"] = tid.ToStringAsInt();
            research["l"] = (level).ToString();
            researchsArr.Add(research);
        }
        return researchsArr;
    }


    /// <summary>
    /// Saves every building on the map through buildingData.
    /// </summary>
    protected JSONNode getBuildingsNode(BattleMap battleMap)
    {

        JSONArray buildings = new JSONArray();
        IList<Building> all = battleMap.getAllBuidings() ;
        for (int i = 0; i < all.Count; i++)
        {
            Building b = all[i];
            buildings.Add(buildingData(b));
        }
        return buildings;
    }

    /// <summary>
    /// Saves every environment entity of the BattleMap singleton through getJSONNodeOf.
    /// </summary>
    protected JSONNode getEnvEntitiesNode(BattleMap battleMap)
    {

        JSONArray envEntities = new JSONArray();
        IEnumerator<EnvironmentEntity> iter = Singleton<BattleMap>.Instance.getEnvEntities().GetEnumerator();
        while (iter.MoveNext())
        {
            EnvironmentEntity e = iter.Current;
            envEntities.Add(getJSONNodeOf(e));
        }
        return envEntities;
    }

    /// <summary>
    /// Saves one environment entity with id, TID, cell and "ct". No level is stored because
    /// loadEnvEntities always uses level 1.
    /// </summary>
    protected JSONNode getJSONNodeOf(EnvironmentEntity  envEntity)
    {
        JSONNode n = JSONNode.Parse("{}").AsObject;
        EnvironmentModel model = envEntity.envModel;
        
       
        BattleMapEntityController con = envEntity.getController();
        n["i"] = envEntity.getID().ToString();
        n["t"] = ((int)model.TID).ToString();
        n["x"] = envEntity.cell.x.ToString();
        n["y"] = envEntity.cell.y.ToString();
        double completeTimeSec = 0;
        // Only a removal in progress has a completion time; otherwise 0 is saved, which
        // loadEnvEntities treats as no running removal.
        if (con.isRemoving()) {
            completeTimeSec = con.getBarHelper().getCompletedTimeSec();
        }
        n["ct"] = completeTimeSec.ToString();
        return n ;
    }

    /// <summary>
    /// Saves every trap with id, TID, level and cell. "tr" is "1" when the trap is not alive, and
    /// "ct" holds the upgrade completion time, or 0 when no upgrade is running.
    /// </summary>
    protected JSONNode getTrapsNode(BattleMap battleMap)
    {
        JSONArray traps = new JSONArray();
        IEnumerator<Trap> iter = Singleton<BattleMap>.Instance.getAllTraps().GetEnumerator();
        while (iter.MoveNext())
        {
            JSONNode n = JSONNode.Parse("{}").AsObject;
            Trap t = iter.Current;
             TrapModel model = t.trapModel;
             BattleMapEntityController con = t.getController();
            n["i"] = t.getID().ToString();
            n["t"] = ((int)model.TID).ToString();
            n["l"] = model.Level.ToString();
            n["x"] = t.cell.x.ToString();
            n["y"] = t.cell.y.ToString();
            n["tr"] = t.isAlive() ? "0" : "1";
            double completeTimeSec = 0;
            if (con.isUpgrading())
            {
                completeTimeSec = con.getBarHelper().getCompletedTimeSec();
            }
            n["ct"] = completeTimeSec.ToString();
            traps.Add(n);
        }
        return traps;
    }
    /// <summary>
    /// Saves the main player's occupied caravan slots. A null caravan manager gives an empty array.
    /// Each caravan stores id, TID and completion time, plus resources, treasure or support army
    /// data depending on its type.
    /// </summary>
    protected JSONNode getCaravansNode()
    {
        IList<CaravanSlot> caravans = new List<CaravanSlot>();
        CaravanManager cm = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        if (cm != null){
            CaravanManager cm2 = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
            if (cm2 != null)
            { 
                caravans = cm2.getCaravanSlots();
            }
        }
        JSONArray caravansNode = JSONNode.Parse("[]").AsArray;
        for (int i = 0; i < caravans.Count; i++)
        {
            CaravanSlot slot = caravans[i];
            // Free slots are skipped.
            if (!slot.occupy)
                continue;

            Caravan c = slot.caravan;
            string id = c.getID().ToString();
            TimePlanner tP = c.getTimePlanner();
            CartModel cm2 = c._model;
            JSONNode n = JSONNode.Parse("{}");

            n["i"] = id;
            n["t"] = ((int)cm2.TID).ToString();
            n["ct"] = tP.completeTimeSec.ToString();
            switch (cm2.TID)
            {
                case TID.TID_RESOURCE_KART:
                case TID.TID_CHEST_UNITS_KART:
                case TID.TID_CHEST_BUILDING_KART:
                    // Resource amounts are saved only when the cart model carries resources, and
                    // the treasure TID and level only when it has a LootItem.
                    if (cm2.containsResource())
                    {
                        string gold = c.getResourceLoot(EResource.GOLD).ToString();
                        string food = c.getResourceLoot(EResource.FOOD).ToString();
                        string gems = c.getResourceLoot(EResource.GEMS).ToString();
                        n["g"] = gold;
                        n["f"] = food;
                        n["ge"] = gems;
                    }
                    if (!string.IsNullOrEmpty(cm2.LootItem))
                    {
                        TID tTreasureResource = c.getTreasure();
                        int lTreasureResource = c.getTreasureLevel();
                        n["tt"] =tTreasureResource.ToStringAsInt();
                        n["cl"] = lTreasureResource.ToString();

                    }
                    break;
                case TID.TID_SUPPORT_ARMY_KART:
                    n["pn"] = c.getPlayerName();
                   
                    // Saves the support army from the caravan's squad representation, in the unit
                    // format loadCaravans reads back.
                    n["u"] = unitProfilesToJsonNode(c.getSquadRepresentation().getSupportArmy());
                    break;
            }
            caravansNode.Add(n);
        }
        return caravansNode;
    }
    /// <summary>
    /// Spreads an enemy's gold and food from "pi" across its storages through BuildingManager.
    /// int.Parse throws if either value is missing.
    /// </summary>
    protected void distributeAttackScoutCurResources(JSONNode playerInfoNode)
    {
        string gold = playerInfoNode["g"].Value;
        string food =playerInfoNode["f"].Value;
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.GOLD,int.Parse(gold));
        Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages(EResource.FOOD,  int.Parse(food));
    }
    #endregion
}
