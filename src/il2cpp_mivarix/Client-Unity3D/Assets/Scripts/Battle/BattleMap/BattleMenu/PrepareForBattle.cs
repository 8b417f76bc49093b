/*
 * Builds the attacker's side of a battle before it starts. The constructor runs a fixed sequence:
 * it gathers unit, building and spell models from the attacking army, support army, traps,
 * defender buildings and spells and gives them to TPS to generate tactical points; it pre-spawns
 * every army unit off screen and wraps the units and spells into AttackItems; on replays it copies
 * spawn flags from the replay log; then it fills attack range data, paints the spawn area and sets
 * mana. The army comes from big-map move info in an attack, or is rebuilt from the replay log in a
 * replay. Later steps read lists filled by earlier ones, so the order matters.
 */
using System.Collections.Generic;
using System.Linq;
using Productions;
using GarnoVik.Ai.TPS;
using UnityEngine;
using GarnoVik.Replay;

public class PrepareForBattle
{
    /// <summary>
    /// Both are set by initAtkUnitsController; supportArmy stays null when neither source supplies
    /// one.
    /// </summary>
    private UnitProfiles army;
    private UnitProfiles supportArmy;
    /// <summary>
    /// Model lists passed to TPS point generation; army and spell units are added without a
    /// duplicate check, while trap, building and defender units are skipped when already present.
    /// </summary>
    private IList<UnitModel> unitModels = new List<UnitModel>();
    private IList<BuildingModel> buildingModels = new List<BuildingModel>();
    private IList<SpellModel> spellModels = new List<SpellModel>();

    /// <summary>
    /// Gets one entry per unit a spell can summon, filled in fillUnitModelsFromSpells.
    /// </summary>
    private UnitInfoController atkUnitsControllerFromSpell;

    /// <summary>
    /// The product of the whole preparation, read later through getAttackItems.
    /// </summary>
    private AttackItems attackItems;

    public PrepareForBattle(BattleMap battleMap)
    {
        unitModels = new List<UnitModel>();
        buildingModels = new List<BuildingModel>();
        atkUnitsControllerFromSpell = new UnitInfoController();
        attackItems = new AttackItems();

        // The query library is set up before generateTPSPoints asks TPS to build points.
        battleMap.getTPS().initQueryLibrary();
        generateTPSPoints(battleMap);
        // Needs army and supportArmy from generateTPSPoints; spell items are appended after this,
        // so unit items come first in AttackItems.
        preInstantiateUnitsOutSide(battleMap);
        loadAttackItemsFromSpellModels();
        // Runs only after all items exist, since it matches replay entries against them.
        checkSpawnItemsOnReplay();

        initHrchAttackRangePoints(battleMap);

        paintSpProcAreaRed(battleMap);
        prepareMana();
    }

    private void generateTPSPoints(BattleMap battleMap)
    {
        // The army must be known before its models are read, and every list must be full before
        // generateTacPoints is called.
        initAtkUnitsController(battleMap);
        fillUnitModelsFromAtkUnitsAndTraps(battleMap);
        fillBothModelsFromBuildings(battleMap);
        fillUnitModelsFromSpells(battleMap);

        battleMap.getTPS().generateTacPoints(unitModels, buildingModels);
    }

    /// <summary>
    /// Any scene that is neither an attack nor a replay throws a UnityException.
    /// </summary>
    private void initAtkUnitsController(BattleMap battleMap)
    {
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            string opponentPlayerID = Singleton<SceneManager>.Instance.getCurScenePlayerID();
            string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            BigMapUnitMoveInfo moveInfo = (BigMapUnitMoveInfo) Singleton<BigMap>.Instance.getMoveController().getMoveInfo(mainPlayerID, opponentPlayerID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);
            army = moveInfo.army;
            supportArmy = moveInfo.supportArmy;
        }
        else if (Singleton<SceneManager>.Instance.isReplay())
        {
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            army = new UnitProfiles();

            // Unit items add to army, and squad items add their units to supportArmy, which is
            // created at the first squad; other item kinds are ignored here.
            IList<AttackItem> attackItems = replaySys.getMediaReplay().getReplayLog().getAttackItems();
            for (int i = 0; i<attackItems.Count; i++)
            {
                AttackItem attackItem = attackItems[i];
                switch (attackItem.getAttackItemTID())
                {
                    case TID.TID_ATTACK_ITEM_UNIT:
                        army.addUnits(attackItem.getTID(), attackItem.getLevel(), attackItem.getSpawnCount());
                        break;

                    case TID.TID_ATTACK_ITEM_SQUAD:
                        SquadItem squadItem = (SquadItem) attackItem;
                        IList<UnitItem> squadUnits = squadItem.getUnitItems();
                        if (supportArmy == null)
                        {
                            supportArmy = new UnitProfiles();
                        }

                        for (int j = 0; j < squadUnits.Count; j++)
                        {
                            supportArmy.addUnits(squadUnits[j].getTID(), squadUnits[j].getLevel(), squadUnits[j].getSpawnCount());
                        }
                        break;
                }

            }
        }
        else
        {
            throw new UnityException("atkUnitsController should be null. Set the reference before calling this method");
        }
    }

    private void fillUnitModelsFromAtkUnitsAndTraps(BattleMap battleMap)
    {
        // Each army prototype adds its model, even when an equal model is already listed.
        IIterator i = army.getIterator();
        while (i.hasNext())
        {
            UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)i.next();
            TID tid = unitP.tid;
            int level = unitP.level;
            UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
            unitModels.Add(model);
        }

        if (supportArmy != null)
        {
            i = supportArmy.getIterator();
            while (i.hasNext())
            {
                UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)i.next();
                TID tid = unitP.tid;
                int level = unitP.level;
                UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
                unitModels.Add(model);
            }
        }

        IList<Trap> allTraps = battleMap.getAllTraps();
        for (int j = 0; j < allTraps.Count; j++)
        {
            // Trap units are looked up by the unit name on the trap model; a null result or an
            // already listed model is skipped.
            UnitModel umodel = BaseModel<UnitModel>.FindByName(allTraps[j].trapModel.Unit);
            if (umodel != null && !unitModels.Contains(umodel))
            {
                unitModels.Add(umodel);
            }
        }
    }

    private void fillBothModelsFromBuildings(BattleMap battleMap)
    {
        // The map's building-class counter is cleared and rebuilt from the defender buildings on
        // every run.
        BuildingClassesCounter buildingClassesCounter = battleMap.buildingClassesCounter;
        buildingClassesCounter.clear();

        IList<Building> defBuildings = battleMap.getDefenderTeam().getBuildings();
        for (int i = 0; i< defBuildings.Count; i++)
        {
            BuildingModel model = defBuildings[i].buildingModel;
            TID tid = model.TID;

            battleMap.buildingClassesCounter.checkAndAdd(tid);

            if (!buildingModels.Contains(model))
            {
                buildingModels.Add(defBuildings[i].buildingModel);
            }

            // Defense army buildings add their single unit model and support army buildings their
            // whole list, both without duplicates, so defending units are part of point
            // generation.
            switch (tid)
            {
                case TID.TID_BUILDING_DEFENSE_ARMY:
                case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                    DefenseArmy defenseArmy = (DefenseArmy)defBuildings[i];
                    UnitModel unitModel = defenseArmy.getUnitModel();
                    if (!unitModels.Contains(unitModel))
                    {
                        unitModels.Add(unitModel);
                    }
                    break;

                case TID.TID_BUILDING_SUPPORT_ARMY:
                    SupportArmy supportArmy = (SupportArmy)defBuildings[i];
                    IList<UnitModel> unitModelArray = supportArmy.getUnitModels();
                    for (int k = 0; k < unitModelArray.Count; k++)
                    {
                        if (!unitModels.Contains(unitModelArray[k]))
                        {
                            unitModels.Add(unitModelArray[k]);
                        }
                    }
                    break;
            }
        }
    }

    private void fillUnitModelsFromSpells(BattleMap battleMap)
    {
        // In an attack, equipped spells count only when the mana system has a spell house; NONE
        // slots are skipped and each level comes from the player's research info.
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
            if (manaSys.hasSpellHouse())
            {
                List<TID> spells = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpells();
                for (int i = 0; i < spells.Count; i++)
                {
                    TID tid = spells[i];
                    if (tid == TID.NONE)
                    {
                        continue;
                    }
                    int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
                    spellModels.Add(BaseModel<SpellModel>.getByTID(tid, level));
                }
            }
        }
        else if (Singleton<SceneManager>.Instance.isReplay())
        {
            // In a replay, spells come from the replay log at their recorded level.
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            IList<AttackItem> attackItems = replaySys.getMediaReplay().getReplayLog().getAttackItems();
            for (int i = 0; i < attackItems.Count; i++)
            {
                if (attackItems[i].getAttackItemTID() == TID.TID_ATTACK_ITEM_SPELL)
                {
                    spellModels.Add(BaseModel<SpellModel>.getByTID(attackItems[i].getTID(), attackItems[i].getLevel()));
                }
            }
        }

        // A spell that names a unit adds that unit model and registers MaxUnits entries of count 1
        // with fresh IDs; e.g. MaxUnits 3 gives three entries.
        for (int i = 0; i < spellModels.Count; i++)
        {
            SpellModel model = spellModels[i];
            if (!string.IsNullOrEmpty(model.Unit))
            {
                UnitModel u = BaseModel<UnitModel>.FindByName(model.Unit, model.Level);
                unitModels.Add(u);
                for (int j = 0; j < model.MaxUnits; j++)
                {
                    atkUnitsControllerFromSpell.addUnitInfo(AdminID.getNextValidID(), u.TID, 1);
                }
            }
        }

    }

    private void preInstantiateUnitsOutSide(BattleMap battleMap)
    {
        // The unit battle ID counter is reset before any unit is pre-spawned.
        AdminID.resetNextUnitValidID();

        if (army != null)
        {
            // Each army prototype becomes its own UnitItem.
            IList<UnitItem> armyUnitItems = preSpawnArmy(battleMap, army);
            for (int i = 0; i < armyUnitItems.Count; i++) {
                attackItems.addItem(armyUnitItems[i]);
            }
        }

        // The whole support army goes into one SquadItem, and only when it holds units.
        if (supportArmy != null && supportArmy.getUnitCount()>0)
        {
            IList<UnitItem> supportArmyUnitItems = preSpawnArmy(battleMap, supportArmy);
            attackItems.addItem(new SquadItem(supportArmyUnitItems));
        }
    }

    private void loadAttackItemsFromSpellModels()
    {
        for (int i = 0; i < spellModels.Count; i++) {
            SpellModel spellModel = this.spellModels[i];
            attackItems.addItem(new SpellItem(spellModels[i]));
        }
    }

    private void checkSpawnItemsOnReplay()
    {
        if (Singleton<SceneManager>.Instance.isReplay())
        {
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            IList<AttackItem> replayAttackItems = replaySys.getMediaReplay().getReplayLog().getAttackItems();
            IList<AttackItem> currentAttackItems = attackItems.getItems();
            // For each replay item, every current item with the same item kind and TID takes its
            // spawn flag, so when several replay entries match, the last one wins.
            for (int i = 0; i < replayAttackItems.Count; i++)
            {
                AttackItem replayAttackItem = replayAttackItems[i];
                for (int j = 0; j < currentAttackItems.Count; j++)
                {
                    if (currentAttackItems[j].getAttackItemTID() == replayAttackItem.getAttackItemTID() && currentAttackItems[j].getTID() == replayAttackItem.getTID())
                    {
                        currentAttackItems[j].setSpawn(replayAttackItem.getHasSpawn());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates count units per prototype, each with the next battle ID, parked at cell (-10000,
    /// -10000) with animation frozen. IDs fill the array from the last index down: count 3 writes
    /// indices 2, 1, 0.
    /// </summary>
    private IList<UnitItem> preSpawnArmy(BattleMap battleMap, UnitProfiles unitProfiles)
    {
        IIterator iterator = unitProfiles.getIterator();
        IList<UnitItem> unitItems = new List<UnitItem>(unitProfiles.getUnitPrototypesCount());
        while (iterator.hasNext())
        {

            UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iterator.next();
            TID tid = unitP.tid;
            int level = unitP.level;
            int count = unitP.count;

            UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
            int[] unitIDs = new int[count];

            while (count-->0)
            {
                unitIDs[count] = AdminID.getNextValidUnitBattleID();
                Unit unit = battleMap.preSpawnUnitForBattle(model, unitIDs[count]);
                //OutScreen position.
                unit.setCell(new Point(-10000, -10000));
                //Gonna spawn out of the screen so no need to update animSys
                unit.getAnimSys().setStateTime(0);
                unit.getAnimSys().setAllowUpdate(false);
                // Recomputes the world position from the parked cell so the unit sits off screen.
                unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
            }

            unitItems.Add(new UnitItem(unitIDs, model));
        }

        return unitItems;
    }

    /// <summary>
    /// Pre-spawns like preSpawnArmy, but resets the ID counter itself and adds each UnitItem
    /// straight to attackItems; a null profile only logs and returns.
    /// </summary>
    private void unitProfilesToUnitItem(BattleMap battleMap, UnitProfiles unitProfiles)
    {
        if (unitProfiles == null)
        {
            Debug.Log("!!!!!!!!!TEST UNIT PROFILES == null");
            return; 
        }

        IIterator iterator = unitProfiles.getIterator();

        AdminID.resetNextUnitValidID();
        while (iterator.hasNext())
        {

            UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iterator.next();
            TID tid = unitP.tid;
            int level = unitP.level;
            int count = unitP.count;

            UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
            int[] unitIDs = new int[count];

            while (count-- > 0)
            {
                unitIDs[count] = AdminID.getNextValidUnitBattleID();
                Unit unit = battleMap.preSpawnUnitForBattle(model, unitIDs[count]);
                //OutScreen position.
                unit.setCell(new Point(-10000, -10000));
                //Gonna spawn out of the screen so no need to update animSys
                unit.getAnimSys().setStateTime(0);
                unit.getAnimSys().setAllowUpdate(false);
                unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
            }

            attackItems.addItem(new UnitItem(unitIDs, model));
        }
    }

    private void paintSpProcAreaRed(BattleMap battleMap) {
        battleMap.getSpawnProcArea().paintRed(false);
    }
	
	/// <summary>
	/// Fills the TPS hierarchy attack range helper from every defender building; the constructor
	/// calls it after tactical points exist.
	/// </summary>
	private void initHrchAttackRangePoints(BattleMap battleMap) {
        IList<Building> defBuildings = battleMap.getDefenderTeam().getBuildings();
        HrchyAttackRangeHelper hrchAttackRangeHelper = battleMap.getTPS().getHrchAttackRangeHelper();
        hrchAttackRangeHelper.fillRange(defBuildings, battleMap.getTPS());
    }

    /// <summary>
    /// Without a spell house, mana is left untouched. In a replay, current and total mana both take
    /// the logged attacker mana; otherwise they come from the player's MANA resource, and a spell
    /// house with production on has its queued resource units stored on the mana system.
    /// </summary>
    private void prepareMana()
    {
        ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
        bool hasSpellHouse = manaSys.hasSpellHouse();

        if (hasSpellHouse)
        {
            int mana = 0;
            int totalMana = 0;

            if (Singleton<SceneManager>.Instance.isReplay())
            {
                ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();

                int replayMana = replaySys.getMediaReplay().getReplayLog().getAttackerMana();
                mana = replayMana;
                totalMana = replayMana;
            }
            else
            {
                mana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
                totalMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);

                int spellHouseId = hasSpellHouse ? manaSys.getSpellHouseID() : 99999;
                bool isProductionOn = Singleton<UnitProductionManager>.Instance.isProductionOn(spellHouseId);
                if (isProductionOn)
                {
                    ResourceProduction spellHouse = (ResourceProduction) Singleton<UnitProductionManager>.Instance.getProduction(spellHouseId);
                    manaSys.setManaUnitsInQueueBeforeBattle(spellHouse.nResourceUnits);
                }

            }

            // The pre-battle mana is recorded on the mana system and copied into attackItems along
            // with the total.
            manaSys.setManaBeforeBattle(mana);

            attackItems.setCurrentMana(mana);
            attackItems.setTotalMana(totalMana);

        }
    }

    public AttackItems getAttackItems() {
        return attackItems;
    }
}
