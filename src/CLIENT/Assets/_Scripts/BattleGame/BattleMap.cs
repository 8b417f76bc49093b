/*
 * Runs the battle scene: it owns the attacker and defender teams, the projectiles, spells, traps,
 * environment entities and floating numbers, and the factories and pools that create and recycle
 * them. Awake builds the containers, factories, map, teams, spatial grid and path manager, then
 * leaves the component disabled until the battle-map scene-loaded event turns it on. onGameOpen
 * reads the scene mode and creates a BattleManager for attack, scout and replay. From then on each
 * Update records or plays back the replay, advances the attack logic, teams, path searches and
 * floating numbers. onGameClose clears all of this, and SaveState and AssertState write or check a
 * snapshot of units, defenses and projectiles in a fixed order.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarnoVik.MemStream;
using GarnoVik.Replay;
using PelriTor.Framework.Condition;

public class BattleMap : Singleton<BattleMap>, ITMemoryStream {

    /// <summary>
    /// In this class the constant only sets the starting capacity of the projectile and
    /// floating-number lists.
    /// </summary>
    const int fixedUpdatesPerSecond = 10;

    /// <summary>
    /// Map is created in Awake with a back-reference to this object, initialised in init, and
    /// receives every cell blocking and unblocking done here.
    /// </summary>
    public Map map;

    /// <summary>
    /// The two teams are set as each other's opponents in initTeams. Every building and defense
    /// query in this class reads only the defender team.
    /// </summary>
    Team attackerTeam;
    Team defenderTeam;
	/// <summary>
	/// Awake inserts only the army-camp key, and the lookups below use the dictionary indexer, so
	/// any other TID throws KeyNotFoundException.
	/// </summary>
	IDictionary<TID, BuildingGroup> buildingGroups;

	/// <summary>
	/// Dead projectiles are removed from this list in updateProjectiles and returned to the arrow
	/// projectile pool.
	/// </summary>
	IList<Projectile> projectiles;
    IList<Spell> spells;
    /// <summary>
    /// Holds every floating element, whether text, critical text or image. Each finished element
    /// goes back to the pool that matches its type.
    /// </summary>
    IList<FloatingElement> damageFloatNumbers;
    IList<EnvironmentEntity> environmentEntities;
    IList<Trap> traps;
    /// <summary>
    /// Holds clan flag objects created for squad items. onGameClose destroys them.
    /// </summary>
    IList<GameObject> others;

    public PathManager pathManager;
	/// <summary>
	/// Built in init and passed to PathManager. findUnitsAtPos uses it to look up the units that
	/// might collide at a world position.
	/// </summary>
	SpatialHashGrid spatialGrid;
    /// <summary>
    /// Created lazily by initTPS or getTPS. fillSquad uses the field directly in attack or replay
    /// mode, so it must already exist by then.
    /// </summary>
    GarnoVik.Ai.TPS.TacticalPositionSystem TPSystem;

	UnitFactory unitFactory;
	ProjectileFactory projectileFactory;
	BuildingFactory buildingFactory;
	ComplementFactory complementFactory;
	FloatingElementFactory floatingElementFactory;
    EnvironmentFactory envFactory;
    SpellFactory spellFactory;
    TrapFactory trapFactory;
    EffectManager effectManager;
    ItemFactory itemFactory;

    public BuildingClassesCounter buildingClassesCounter;
    SpawnProtectionArea spawnProtectionArea;

    /// <summary>
    /// In attack or replay mode, wallDestroyedSys is updated only on frames when this regulator
    /// reports ready.
    /// </summary>
    Regulator wallsDestroyedRegulator;
    WallDestroyedSystem wallDestroyedSys;

    /// <summary>
    /// Counts calls to tryToSpawnUnit, including calls that later fail, and is reset to zero in
    /// onGameClose. With the default cap of 99999, calls made while the counter is 0 to 99999 go
    /// through, which is 100000 calls, and the next call returns false.
    /// </summary>
    int unitsDebugCounter;

    public int totalSpawnUnitsDebug = 99999;
	
	BattleMapEditor battleMapEditor;
	/// <summary>
	/// Exists only between onGameOpen in attack, scout or replay mode and onGameClose, which sets
	/// it back to null. Update and the spawn methods dereference it without a check.
	/// </summary>
	BattleManager attackManager;

    BattleBatchUpdate battleBatchUpdate;

    BattleMapRefresh battleMapRefresh;

    /// <summary>
    /// Starts true, but init, which Awake calls, sets it to false. pause() does not touch this
    /// flag; it disables the component instead.
    /// </summary>
    [HideInInspector]
    public bool bPaused = true;
    public SpriteRenderer[] grids;

    /// <summary>
    /// Awake sets this to 0.1 seconds, one tenth of a second.
    /// </summary>
    float fixedDeltaTime;
    bool fixedTimeStep = true;

    /// <summary>
    /// Coroutine that waits s seconds and then runs the daily-quest debug action on the main
    /// player.
    /// </summary>
    IEnumerator aa(float s)
    {        
        yield return new WaitForSeconds(s);
        Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().doActionDebug();
    }

	/// <summary>
	/// Awake creates the map before init runs, because init calls map.init and then builds teams,
	/// grid and path manager that depend on it. The factories are built before init as well.
	/// </summary>
	void Awake () {
		// Keeps Update from running until onBattleMapSceneWasLoaded sets enabled back to true.
		this.enabled = false;
        InputOutputString.init();
		
		buildingGroups = new Dictionary<TID, BuildingGroup>(1);
		buildingGroups.Add (TID.TID_BUILDING_ARMY_CAMP, new BuildingGroup());

		projectiles = new List<Projectile>(fixedUpdatesPerSecond);
        spells = new List<Spell>(5);
        traps = new List<Trap>(5);
        others = new List<GameObject>();

        environmentEntities = new List<EnvironmentEntity>();
        damageFloatNumbers = new List<FloatingElement>(fixedUpdatesPerSecond);
		map = new Map(this);

        buildingClassesCounter = new BuildingClassesCounter();        

		initFactories();
        init();
        
        // If no object has this name, spawnProtectionArea stays null. Spawning, addEnvEntity,
        // recreateSpawnProtectionArea and onGameClose all use it without a null check, so the
        // scene must contain it.
        GameObject saPObj = GameObject.Find("SpawnProtectionArea");

        if (saPObj != null) {
            spawnProtectionArea = saPObj.GetComponent<SpawnProtectionArea>();
        }

        battleBatchUpdate = Singleton<BattleBatchUpdate>.Instance;

        registerEvents();

        fixedDeltaTime = 0.1f;

        battleMapRefresh = new BattleMapRefresh();
	}    
    /// <summary>
    /// GameObject.Find returns null when no object has that name, and GetComponent on it would then
    /// throw, so the client status object must be in the scene. clearEvents removes the same scene
    /// and JSON handlers.
    /// </summary>
    void registerEvents() {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
        Singleton<JSONManager>.Instance.OnMapWasLoaded += this.onJSONMapWasLoaded;
        Singleton<JSONManager>.Instance.OnUnitsWereLoaded += this.onUnitsWereLoaded;
        Singleton<JSONManager>.Instance.OnHeroEquipmentWereLoaded += this.onHeroEquipmentWereLoaded;        
        
        var client = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GarnoVik.Game.GameClientStatus>();
        client.OnGameClientIsAboutToDisconnect += onDisconnecting;
    }
    /// <summary>
    /// Ends a running attack or replay before the client disconnects, stops Update, and
    /// unsubscribes this handler so it runs once for each subscription.
    /// </summary>
    void onDisconnecting() {
        if (Singleton<SceneManager>.Instance.isAttackOrReplay()) {
            attackManager.getBattleController().endTheBattle();
        }
        this.enabled = false;
        var client = GameObject.Find("GarnoVikGameClientStatus").GetComponent<GarnoVik.Game.GameClientStatus>();
        client.OnGameClientIsAboutToDisconnect -= onDisconnecting;
    }
    /// <summary>
    /// Undoes registerEvents except for the disconnect handler, which onDisconnecting removes
    /// itself.
    /// </summary>
    void clearEvents() {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;        
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
        Singleton<JSONManager>.Instance.OnMapWasLoaded -= this.onJSONMapWasLoaded;
        Singleton<JSONManager>.Instance.OnUnitsWereLoaded -= this.onUnitsWereLoaded;
        Singleton<JSONManager>.Instance.OnHeroEquipmentWereLoaded -= this.onHeroEquipmentWereLoaded;
    }

    /// <summary>
    /// Unpauses, initialises the map and builds new teams. The spatial grid is created before
    /// PathManager because PathManager receives it. Each call replaces the grid, path manager, wall
    /// system and teams with new instances.
    /// </summary>
    public void init() {
        bPaused = false;
        map.init();    
        initTeams();

        spatialGrid = new SpatialHashGrid(44, 29.475f, 2.5f, new Vector2(0, 16.94f));
        pathManager = new PathManager(250, map, spatialGrid);

        wallsDestroyedRegulator = new Regulator(0, true);
        wallDestroyedSys = new WallDestroyedSystem(this);


        // The pool's parent comes from GameObject.Find, so a scene without a
        // "BuildingTargetCrossPool" object throws when .transform is read.
        PoolSystem.initPrefabPool("buildingTargetCrossPool",
                                  Resources.Load<GameObject>("items/buildings/BuildingTargetCross"),
                                  GameObject.Find("BuildingTargetCrossPool").transform,
                                  5,
                                  20);        
    }

    /// <summary>
    /// On later calls the existing instance is cleared instead of replaced, so code that holds the
    /// reference still sees the same object.
    /// </summary>
    public void initTPS() {
        if (TPSystem == null)
            TPSystem = new GarnoVik.Ai.TPS.TacticalPositionSystem(this);
        else
            TPSystem.clear();
    }

    #region events    
    void onJSONMapWasLoaded() {
    }
    void onMapSceneWasLoaded() {        
    }
    /// <summary>
    /// Turns on Update when the battle scene loads. The spawn protection grid is rebuilt only for
    /// attack, replay or scout. Scout mode also fires a battle-map condition trigger with the name
    /// of the last visited big-map node. Village mode starts unit production.
    /// </summary>
    void onBattleMapSceneWasLoaded() {
        this.enabled = true;

        if (Singleton<SceneManager>.Instance.isAttackOrReplay() ||
            Singleton<SceneManager>.Instance.isScout()) {
            recreateSpawnProtectionArea();
        }
        

        var sc = Singleton<SceneManager>.Instance;
        if (sc.isScout() ) {         
            BigMapNodeInfo info        = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
            BigMapNodeModel bigMapNode = info.model;                  
            Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(ConditionType.battleMap, bigMapNode.Name, -1, 1);
        }
        // The path manager switches into attack mode only for attack or replay.
        pathManager.setAttackOrReplayMode(Singleton<SceneManager>.Instance.isAttackOrReplay());

        if (Singleton<SceneManager>.Instance.isVillage()) {
            Singleton<UnitProductionManager>.Instance.startAllProductions();
        }

        // The sector rule comes from the map cell of the player whose battle map is shown, not
        // necessarily the main player. A null rule or a non-volcano rule gives the normal grid
        // sprites. grids needs at least two entries.
        var cell = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
        var rule = BigMapSectorRulesModel.getSectorRuleModel(cell);
        if (rule != null && rule.IsVolcano == true) {
            grids[0].sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("FullAtlas/battlemap_volcano_grid1");
            grids[1].sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("FullAtlas/battlemap_volcano_grid2");
        } else {
            grids[0].sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("FullAtlas/battlemap_normal_grid1");
            grids[1].sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("FullAtlas/battlemap_normal_grid2");
        }
        
    }
    void onUnitsWereLoaded() {
    }
    void onHeroEquipmentWereLoaded() {
    }
    #endregion

    #region InitFuctories

    /// <summary>
    /// complementFactory is created first because both the unit and building factories receive it.
    /// Each pool parent is looked up under this object's "SwapActive/Pools" child, and
    /// Transform.Find returns null for a path that does not exist.
    /// </summary>
    void initFactories() {
		Transform poolTransform = transform;
		complementFactory = new ComplementFactory();
		unitFactory = new UnitFactory(this, complementFactory, poolTransform.Find("SwapActive/Pools/UnitsPool"));		

		envFactory = new EnvironmentFactory(poolTransform.Find("SwapActive/Pools/EnvPool"));
        spellFactory = new SpellFactory(this, poolTransform.Find("SwapActive/Pools/SpellsPool"));
        trapFactory = new TrapFactory(this, poolTransform.Find("SwapActive/Pools/TrapsPool"));
        projectileFactory = new ProjectileFactory(this, poolTransform.Find("SwapActive/Pools/ProjectilesPool"));
        buildingFactory = new BuildingFactory(complementFactory, poolTransform.Find("SwapActive/Pools/BuildingsPool"));
        floatingElementFactory = new FloatingElementFactory(poolTransform.Find("SwapActive/Pools/FloatingElementPool"));
        effectManager = new EffectManager(this);
        itemFactory = new ItemFactory();
	}

	/// <summary>
	/// The attacker team is built with false and the defender team with true. Each is then linked
	/// to the other as its opponent.
	/// </summary>
	void initTeams () {
		attackerTeam = new Team(this, false);
		defenderTeam = new Team(this, true);
		attackerTeam.setOpponent(defenderTeam);
		defenderTeam.setOpponent(attackerTeam);
    }

    #endregion

    /// <summary>
    /// Both teams are told, so units on either side can drop references to the removed unit.
    /// </summary>
    public void notifyAllUnitsOfUnitRemoval(Unit unitRemoved) {        
        attackerTeam.notifyTeamOfUnitRemoval(unitRemoved);
        defenderTeam.notifyTeamOfUnitRemoval(unitRemoved);
    }

    #region Update
    float deltaTime;
	/// <summary>
	/// Per-frame order: replay record or playback, batch update, attack-only steps, team updates,
	/// path searches within a time budget, floating numbers. Nothing runs while bPaused is set.
	/// </summary>
	void Update () {
        if (bPaused) return;

        // Scout is not counted here, so a scout scene does not tick attackManager, projectiles,
        // triggers or walls in this method, even though onGameOpen creates a BattleManager for it.
        bool bIsAttackMode = sceneMode == EScene.Attack || sceneMode == EScene.Replay;

        // The frame step comes from GlobalTimePlanner's battleDt, and every subsystem below
        // receives it.
        float dt = SingletonEntity<GlobalTimePlanner>.Instance.battleDt;

        // Before the battle starts, nothing is recorded and playback does not advance.
        if (BattleController.BATTLE_STARTED) {
            if (sceneMode == EScene.Attack) {
                Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder().recordFrame(dt);
            }

            if (sceneMode == EScene.Replay) {
                // dt is passed by reference, so whatever value the replay leaves in it is the step
                // that every later call in this frame receives.
                Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().update(ref dt);
            }
        }
        
        // The batch update runs in every scene mode, before any attack logic.
        battleBatchUpdate.update(dt);

        if (bIsAttackMode) {
            attackManager.update(dt);
            updateProjectiles(dt);

            // The trigger system receives the defender units and buildings plus the attacker units
            // for this step.
            map.updateGameTriggerSystem(defenderTeam.getUnits(), defenderTeam.getBuildings(), attackerTeam.getUnits(), dt);
            
            if (wallsDestroyedRegulator.isReady()) {
                wallDestroyedSys.update();
            }
        }
        
		updateTeams (dt);
		// The path search budget scales with the step: a dt of 0.1 gives FloorToInt(1562.5) =
		// 1562, and a dt of 0.016 gives 250.
		int microsToUpdate = 15625;
		int maxMicrosThisFrame = Mathf.FloorToInt(microsToUpdate * dt);
		pathManager.updateSearches (maxMicrosThisFrame);
		updateDamageFloatingNumbers (dt);
    }

    /// <summary>
    /// Disabling the component stops Unity from calling Update. bPaused is left as it is.
    /// </summary>
    public void pause() {
        this.enabled = false;
    }
    
	void updateTeams(float dt){
		attackerTeam.update (dt);
		defenderTeam.update (dt);
	}
	/// <summary>
	/// The index advances only when the projectile at i is kept. After RemoveAt, the next
	/// projectile shifts into slot i and is checked on the next pass. A dead projectile is not
	/// updated and always goes to the arrow pool, whatever its model.
	/// </summary>
	void updateProjectiles (float dt) {
        for (int i = 0; i < projectiles.Count; ) {
			if (projectiles [i].isDead ()) {
				Projectile p = projectiles[i];				
                projectiles.RemoveAt(i);

				PoolSystem.arrowProjectile.free(p.gameObject);
			}else{
				projectiles [i].update (dt);
				++i;
			}
		}
	}
	/// <summary>
	/// Uses the same remove-or-advance loop as updateProjectiles. A finished element whose type
	/// matches none of the three cases leaves the list without being returned to any pool.
	/// </summary>
	void updateDamageFloatingNumbers(float dt)
	{
        for (int i = 0; i < damageFloatNumbers.Count; ) {
            if (damageFloatNumbers[i].done) {
                FloatingElement floatElement = damageFloatNumbers[i];
                damageFloatNumbers.RemoveAt(i);
                
                switch(floatElement.type) {
                    case FloatingElementType.TEXT:
                    PoolSystem.floatingElementPrefabPool.free(floatElement.gameObject);
                    break;
                    case FloatingElementType.CRITICAL_TEXT:
                    PoolSystem.criticalDamageFloatingNumberPrefabPool.free(floatElement.gameObject);
                    break;
                    case FloatingElementType.IMAGE:
                    PoolSystem.imageFloatingElementPrefabPool.free(floatElement.gameObject);
                    break;
                }
            } else {
                damageFloatNumbers[i].update(dt);
                i++;
            }
        }
	}
    #endregion

    /// <summary>
    /// Returns false when the debug cap is reached, when the selected item is neither a unit nor a
    /// squad, or when the spawn constraints fail. A cell that fails validSpawnCell ends the call
    /// with true and nothing spawned. A successful spawn also returns true and consumes the
    /// selected item.
    /// </summary>
    public bool tryToSpawnUnit(Point cell) {

        if (unitsDebugCounter > totalSpawnUnitsDebug) {
            return false;
        }

        // Incremented before the item checks, so rejected attempts also count toward the cap.
        unitsDebugCounter++;

        AttackItems attackItems = attackManager.getAttackItems();

        TID     tid        = attackItems.getItemSelected().getAttackItemTID();
        bool bItemIsUnit   = tid == TID.TID_ATTACK_ITEM_UNIT;
        bool bItemIsSquad  = tid == TID.TID_ATTACK_ITEM_SQUAD;

        if (bItemIsUnit != true && 
            bItemIsSquad != true) {
            return false;
        }

        bool bValidSpawnCell = GridExtensions.validSpawnCell(cell.x, cell.y,
                                                  Constants.BATTLE_MAP_GRID_SPACE.numCols,
                                                  Constants.BATTLE_MAP_GRID_SPACE.numRows);
        if (bValidSpawnCell == false) {
            return true;
        }

        AttackItem attackItem = attackItems.getItemSelected();
        bool canSpawn = ActionConstraints.checkCanSpawnUnitConstraints(this, spawnProtectionArea, attackItems, attackItem, cell.x, cell.y);
        if (canSpawn == false) {
            return false;
        }        

        // A unit item spawns its next ID through spawnUnitInBattle. A squad item creates a clan
        // flag object that is tracked in others so onGameClose can destroy it.
        if (bItemIsUnit) {	        
            UnitItem item = (UnitItem)attackItem;
            spawnUnitInBattle(item.getNextId(), cell);
        } else if (bItemIsSquad) {
            others.Add(ClanFlagSpawner.create(this, (SquadItem) attackItem, cell));            
        }

        attackManager.getAttackItems().spawnSelectedItem(cell);
		return true;
	}

    /// <summary>
    /// The first spawn starts the battle if it has not started. The unit spawns into the attacker
    /// team, its deploy effect plays (or is skipped when the name is empty), and the protection
    /// area turns transparent.
    /// </summary>
    public Unit spawnUnitInBattle(int ID, Point cell)
    {
        if (!BattleController.BATTLE_STARTED){
			attackManager.getBattleController().startTheBattle();
		}

        Unit u = attackerTeam.spawnUnitInBattle(ID, cell);
        addEffectAndPlay(u.unitModel.DeployEffect);
        spawnProtectionArea.paintTransparentAfterFirstSpawn();        
        return u;
    }

    /// <summary>
    /// Goes through fillSquad, so the unit joins the attacker team and is registered, but spawn is
    /// not called and the unit is not placed on a cell.
    /// </summary>
    public Unit preSpawnUnitForBattle(UnitModel unitModel, int unitID) {
        return fillSquad(unitID, unitModel, attackerTeam);
    }

    /// <summary>
    /// Returns false for a non-spell item, a cell outside the grid or failed constraints. When the
    /// item reports it cannot spawn, the call still returns true without creating a spell.
    /// Otherwise the first spell starts the battle, and the model is chosen by the item's TID and
    /// level.
    /// </summary>
    public bool tryToSpawnSpell(Point cell) {
        AttackItems attackItems = attackManager.getAttackItems();
        if (attackItems.getItemSelected().getAttackItemTID() != TID.TID_ATTACK_ITEM_SPELL) {
            return false;
        }

        if (GridExtensions.validCell(cell.x, cell.y,
                                     Constants.BATTLE_MAP_GRID_SPACE.numCols, 
                                     Constants.BATTLE_MAP_GRID_SPACE.numRows)== false) {
            return false;
        }

        AttackItem attackItem = attackItems.getItemSelected();
        bool canSpawn = ActionConstraints.checkCanSpawnSpellConstraints(this, attackItem, cell);
        if (canSpawn == false) {
            return false;
        }

        if (attackItem.canSpawn()) {            		
			if (!BattleController.BATTLE_STARTED){
				attackManager.getBattleController().startTheBattle();
			}
            SpellModel model = BaseModel<SpellModel>.getByTID(attackItem.getTID(), attackItem.getLevel());
			addSpell(model, cell);
			getAttackManager().getAttackItems().spawnSelectedItem(cell);
		}        
		return true;
	}

    /// <summary>
    /// A move-to-area or attack-building spell dropped on a building cell always becomes a level 1
    /// attack-building spell aimed at that building. For example, a level 3 move-to-area on a
    /// barracks cell turns into the level 1 attack-building model. Every other case uses the given
    /// model without a target.
    /// </summary>
    public void addSpell(SpellModel model, Point cell) {
        Spell spell = null;
        if (model.TID == TID.TID_SPELL_MOVE_TO_AREA || 
            model.TID == TID.TID_SPELL_ATTACK_BUILDING) {
            Building b = getBuildingAtCell(cell);
            if (b != null) {
                model = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_ATTACK_BUILDING, 1);
                spell = spellFactory.createSpell(model, cell, false, b);
            }else {
                spell = spellFactory.createSpell(model, cell, false);
            }
        }else {
            spell = spellFactory.createSpell(model, cell, false);
        }
        spells.Add(spell);
    }
    
    /// <summary>
    /// The trap is only created here. It is not added to traps, so clearTraps and removeEntity will
    /// not find it unless addTrap or addEntity adds it.
    /// </summary>
    public Trap createTrap(TrapModel model,  Point cell, Team team, int id, bool triggered = false) {
        Trap trap = trapFactory.createTrap(model, team, cell, id, triggered);
        return trap;
    }

    public Trap addTrap(TrapModel model,  Point cell, Team team, int id, bool triggered = false) {
        Trap trap = createTrap(model, cell, team, id, triggered);
        traps.Add(trap);
        return trap;
    }

    /// <summary>
    /// Adds up the ignored-building amount of every active undetectable-building spell. The cast
    /// assumes every spell with that TID is an UndetectectableBuildingSpell, and an
    /// InvalidCastException is thrown otherwise.
    /// </summary>
    public int getBuildingIgnoredAmount() {
        int count = 0;
        for (int i = 0; i < spells.Count; i++) {
            if (spells[i].spellModel.TID == TID.TID_SPELL_UNDETECTABLE_BUILDING) {
                UndetectectableBuildingSpell usb =  (UndetectectableBuildingSpell)spells[i];
                count += usb.getBuildingIgnoredAmount();
            }
        }
        return count;
    }
    public void makeAllBuildingsDetectable() {
         for (int i = 0; i < spells.Count; i++) {
            if (spells[i].spellModel.TID == TID.TID_SPELL_UNDETECTABLE_BUILDING) {
                UndetectectableBuildingSpell usb =  (UndetectectableBuildingSpell)spells[i];
                usb.enableInmediateAllBuildings();
            }
        }
    }

    /// <summary>
    /// Returns null without playing anything when the name is null or empty or when there is no
    /// effect manager. Duration, position, radius and angle all default to zero.
    /// </summary>
    public Effect addEffectAndPlay(string effectName, float duration = 0, float posX = 0, float posY = 0, float debugDamageRad = 0, float angle = 0) {
        if (String.IsNullOrEmpty(effectName)) return null;
        if (effectManager != null) {
            Effect effect = effectManager.addEffectAndPlay(effectName, duration, posX, posY, debugDamageRad, angle);
            return effect;
        }
        return null;
    }

    public EffectManager getEffectManager() {
        return effectManager;
    }

    public void processSpawnAbility(Point cell) {        
    }

    #region create unit

    /// <summary>
    /// The team parameter defaults to null, but team.addUnit is called on it, so callers must pass
    /// a team. The unit is registered with EntityManager before it joins the team. In attack or
    /// replay mode TPSystem must already exist.
    /// </summary>
    public Unit fillSquad(int unitID, UnitModel unitModel, Team team = null) {
		Unit squadUnit = unitFactory.createUnit(unitModel, team, unitID);		
        Singleton<EntityManager>.Instance.registerEntity(squadUnit);
		team.addUnit(squadUnit);
        if (Singleton<SceneManager>.Instance.isAttackOrReplay())
            TPSystem.generateUnitPointStates(squadUnit);

        return squadUnit;
    }

    /// <summary>
    /// Unlike fillSquad, this also calls spawn so the unit appears at the given cell.
    /// </summary>
    public Unit createAndAddUnitToTeam(UnitModel unitModel, Point cell, Team team, int ID) {
        var squadUnit = fillSquad(ID, unitModel, team);
        squadUnit.spawn(cell);
        return squadUnit;
    }

    #endregion

    #region create building
    /// <summary>
    /// Always creates the building for the defender team, then addEntity blocks its cells and
    /// registers it.
    /// </summary>
    public Building createAndAddBuilding(TID typeBuildingToAdd, int level, Point gridPosition, int id)
    {
        Building b = createBuilding(typeBuildingToAdd, level, gridPosition, defenderTeam, id);
        addEntity(b);
        return b;
    }

    public Building createBuilding(TID TID, int lvl, Point cell, Team team, int id) {
        BuildingModel model = BaseModel<BuildingModel>.getByTID(TID, lvl);
        var b = buildingFactory.createBuilding(this, model, team, cell, lvl, id);      
        return b;
    }
    #endregion

    #region add entities

    /// <summary>
    /// Blocks the entity's cells, then adds buildings to the defender team and traps to the traps
    /// list. An ID of -1 is replaced with the next AdminID before the check below, so such an
    /// entity is registered under its new ID. An entity with ID -2 is never registered.
    /// </summary>
    public void addEntity(BattleMapGameEntity entity) {        
        map.blockFromCenter(entity, true);

        if (PathFinderExtensions.isAnyBuilding(entity.getCommonModel().getTID())) {               
            defenderTeam.addBuilding((Building)entity);

        } else if (PathFinderExtensions.isAnyTrap(entity.getCommonModel().getTID())) {
            traps.Add((Trap)entity);
        }

        if (entity.getID() == -1) { // without ID
            entity.setID(AdminID.getNextValidID());
        }        
        
        if (entity.getID() != -2 && entity.getID() != -1) {
            Singleton<EntityManager>.Instance.registerEntity(entity);
        }       
    }
    #endregion

    #region removing 
    /// <summary>
    /// Frees the entity's cells and lets the class counter remove its TID.
    /// </summary>
    public void unblockAndDecrementCount(BattleMapGameEntity entity) {
        map.unblockFromCenter(entity, true);
        buildingClassesCounter.checkAndRemove(entity.getCommonModel().getTID());
    }

    /// <summary>
    /// Buildings leave the defender team, traps and environment entities are destroyed and removed
    /// from EntityManager. Cells are unblocked only when that removal reports success. A TID
    /// matching none of the three kinds keeps bResult true, so its cells are still unblocked.
    /// Environment entities are unblocked once in removeEnvEntityAndDestroy and again from the
    /// center.
    /// </summary>
    public void removeEntity(BattleMapGameEntity entity) {
        bool bResult = true;
        if (PathFinderExtensions.isAnyBuilding(entity.getCommonModel().getTID())) {      
            bResult = defenderTeam.removeBuilding((Building)entity, true);
        }

        else if (PathFinderExtensions.isAnyTrap(entity.getCommonModel().getTID())) {            
            bResult = tryToDeleteTrap(entity as Trap);
            Singleton<EntityManager>.Instance.removeEntity(entity);
        }
        else if (PathFinderExtensions.isAnyEnvironment(entity.getCommonModel().getTID())) {
            bResult = removeEnvEntityAndDestroy((EnvironmentEntity)entity);
            Singleton<EntityManager>.Instance.removeEntity(entity);
        }

        if (bResult) {
            unblockAndDecrementCount(entity);
        }
    }
    #endregion

    /// <summary>
    /// When no model matches the name, the lookup is retried with the last character dropped, so
    /// "abc1" is retried as "abc". An empty name that misses the first lookup makes Remove throw.
    /// If both lookups fail, the factory receives a null model.
    /// </summary>
    public void addProjectile(string projectileName, BattleMapGameEntity shooter, int damage, int damageRadius, Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit) {
        ProjectileModel pm = BaseModel<ProjectileModel>.findByProperty("Name", projectileName, 1);
        if (pm == null) {
            pm = BaseModel<ProjectileModel>.findByProperty("Name", projectileName.Remove(projectileName.Length - 1), 1);
        }
        Projectile p       = projectileFactory.createProjectile(pm, 
                                                                shooter, damage, 
                                                                damageRadius, 
                                                                target,
                                                                showDamageFloatingNumberOnInpact,
                                                                criticalHit);        
        projectiles.Add (p);
    }
    public void addFloatingElement(FloatingElementInfo DFNI) {
        FloatingElement dfn = floatingElementFactory.createDamFloatNumber(DFNI);
        damageFloatNumbers.Add(dfn);
    }    
    /// <summary>
    /// The item gets caravan ID 0 and is not added to any inventory; the next two methods add
    /// theirs to the main player's inventory.
    /// </summary>
    public Item createItem(int id, TID tid, int level = 1) {
        return itemFactory.createNewItem(id, 0, tid, level); 
    }
    public Item createItemAndAddInventory(int id, int fromCaravanID, TID tid, int level = 1, bool makeSort = true) {
        var item = itemFactory.createNewItem(id, fromCaravanID, tid, level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().addNewItemToList(item, makeSort);
        return item;
    }
    public Item createItemAtPosition(int id, int pos, TID tid, int level = 1, bool makeSort = true) {
        var item = itemFactory.createNewItem(id, 0, tid, level);
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().setItemAtPos(pos, item);
        return item;
    }

    /// <summary>
    /// Converts the cell and each environment entity into the hierarchy grid and turns sizes into
    /// extents of size/4 - 1. A collision width of 8 gives 1, and 2 gives -1, which is raised to 0.
    /// Entity extents are not raised, so a model width of 2 stays at -1. Returns at the first
    /// overlap.
    /// </summary>
    public bool isEnvEntityAtCell(Point cell, int collW, int collH) { // Only multiples of 4
        Point relativeGridPosition = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        int targetWidth  = Mathf.Max(0, (collW / 4) - 1);
        int targetHeight = Mathf.Max(0, (collH / 4) - 1);

        for (int i = 0; i < environmentEntities.Count; i++) {
            Point gridPosition = GridExtensions.gridSpaceToGridSpace(environmentEntities[i].cell, Constants.BATTLE_MAP_GRID_SPACE ,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            int width  = (environmentEntities[i].envModel.Width / 4) - 1;
            int height = (environmentEntities[i].envModel.Height / 4) - 1;
            
            if (TileUtils.cellGroupInCellGroupEqual(relativeGridPosition.x, relativeGridPosition.y, targetWidth, targetHeight,
                                                    gridPosition.x, gridPosition.y, width, height)) {
                return true;
            }
        }
        return false;
    }

    public bool isBuildingAtCell(Point cell) {        
        return getBuildingAtCell(cell) != null;
    }

    /// <summary>
    /// Checks defender buildings in list order and returns the first whose footprint, passed as
    /// Width-1 by Height-1 from its cell, contains the cell. tryToDeleteBuilding passes the full
    /// Width and Height instead.
    /// </summary>
    public Building getBuildingAtCell(Point cell) {
        IList<Building> buildings = defenderTeam.getBuildings();
        if (buildings == null) return null;
        for (int i = 0; i < buildings.Count; i++) {
            if (TileUtils.cellInCellGroupEqual(cell.x, cell.y, 
                                               buildings[i].cell.x, buildings[i].cell.y, 
                                               buildings[i].buildingModel.Width - 1, 
                                               buildings[i].buildingModel.Height - 1)) {                
                return buildings[i];
            }
        }
        return null;               
    }

    /// <summary>
    /// Both the queried area and each building are passed as extents one less than their sizes, and
    /// the method returns true at the first overlap.
    /// </summary>
    public bool isBuildingAtCells(Point cell, int width, int height) {        
        IList<Building> buildings = defenderTeam.getBuildings();
        if (buildings == null) return false;

        for (int i = 0; i < buildings.Count; i++) {
            if (TileUtils.cellGroupInCellGroupEqual(cell.x, cell.y, width - 1, height - 1,
                                               buildings[i].cell.x, buildings[i].cell.y,
                                               buildings[i].buildingModel.Width - 1,
                                               buildings[i].buildingModel.Height - 1)) {
                return true;
            }
        }
        return false;
    }

    public int calculateLevelXP() {
        IList<Building> buildings = defenderTeam.getBuildings();
        int xp = 0;
        if (buildings != null) {
            for (int i = 0; i < buildings.Count; i++) {
            }
        }
        IList<Unit> units = defenderTeam.getUnits();
        if (units != null) {
            for (int i = 0; i < units.Count; i++) {
            }
        }
        return xp;
    }

    public bool isUnitAtPos(Vector2 worldPos) {
        return getUnitAtPos(worldPos) != null;
    }
    /// <summary>
    /// Only defender units are tested. A unit counts when the squared distance is below radius
    /// squared plus 0.1, so a radius of 1 accepts distances up to about 1.049. The first match in
    /// list order is returned.
    /// </summary>
    public Unit getUnitAtPos(Vector2 worldPos) {
        IList<Unit> units = defenderTeam.getUnits();
        if (units == null) return null;

        for (int i = 0; i < units.Count; i++) {
            if (Vector2Utils.distanceSq(units[i].getCenter(), worldPos) < units[i].getBoundingRadius() * units[i].getBoundingRadius() + 0.1f) {
                return units[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Needs an exact cell match with a defender unit; size and radius are not considered.
    /// </summary>
    public bool isUnitAtCell(Point cell) {
        IList<Unit> units = defenderTeam.getUnits();
        if (units == null) return false;
        for (int i = 0; i < units.Count; i++) {
            if (units[i].cell == cell) {
                return true;
            }
        }
        return false;
    }       

    /// <summary>
    /// An extra-protection spawn area is converted to the hierarchy grid, added as permanent
    /// protection to both the protection area and the map, and its GameObject is hidden. Impassable
    /// entities without dynamic blocking are blocked once here. Dynamic-blocking entities are
    /// blocked when their state changes. All of them are added to the list.
    /// </summary>
    public EnvironmentEntity addEnvEntity(EntityProcessor.EntityState entityState, EnvironmentModel envModel, Point cell, int intID) {
        var tid = envModel.TID;
        var envEntity = envFactory.createEnvEntity(envModel, cell, this, intID, entityState);
        if (tid == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA) {            
            Point pos = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            spawnProtectionArea.addPermanentProtection(pos);
            map.addExtraProtectionSpawnArea(pos);
            envEntity.gameObject.SetActive(false);
        } else if (!envModel.Passable && !envModel.DynamicBlocking) {            
            map.blockFromCenter(envEntity, false);
        } 
        environmentEntities.Add(envEntity);
        return envEntity;
    }

    /// <summary>
    /// Dynamic-blocking entities have their blocked cells rebuilt for the new state.
    /// </summary>
    public void changeEntityState(EntityProcessor.EntityState newState, EnvironmentEntity envEntity) {
        envFactory.changeEntityState(envEntity, newState);

        if (envEntity.envModel.DynamicBlocking) {
            blockForestEnvEntity(envEntity);            
        }
    }

    /// <summary>
    /// The footprint is first written with TID_NONE and then with the entity's own TID before any
    /// sub-area is marked TID_BLOCKED. Each call therefore rebuilds the footprint from the same
    /// start rather than adding to what the previous state left.
    /// </summary>
    public void blockForestEnvEntity(EnvironmentEntity envEntity) {        
        Point p = new Point();
        Point p2 = new Point();

        int size = 4;

        map.blockOrUnblockEnvEntity(envEntity.cell, envEntity.cellsCollW, envEntity.cellsCollH, 
                                    TID.TID_NONE, TID.TID_NONE, true);

        map.blockOrUnblockEnvEntity(envEntity.cell, envEntity.cellsCollW, envEntity.cellsCollH,
                                    envEntity.envModel.TID, envEntity.envModel.TID, false);

        // Casts 0 to 3 to EnvEntityArea. For each area the entity says needs blocking,
        // getBlockArea fills p with a corner and p2 with a width in x and a height in y.
        for (int i = 0; i < size; i++) {

            var area = (EnvironmentEntity.EnvEntityArea) i; 
            bool bNeedToRelease = envEntity.needToBlockArea(area);            
            if (bNeedToRelease) {
                envEntity.getBlockArea(area, ref p, ref p2);
                map.blockOrUnblockEnvEntity(p, p2.x, p2.y, envEntity.envModel.TID, TID.TID_BLOCKED, true);
            }            
        } 
    }

    /// <summary>
    /// Removes the first defender building whose footprint, passed with full Width and Height,
    /// contains the cell. It first unblocks the cells and clears a DefenseArmy's contents, then
    /// removes the building from the team and returns true.
    /// </summary>
    public bool tryToDeleteBuilding(Point cell) { // mouse buttonRight
        IList<Building> buildings = defenderTeam.getBuildings();
        if (buildings == null) return false;
        for (int i = 0; i < buildings.Count; i++) {

            GridExtensions.gridSpaceToGridSpace(
                                                buildings[i].cell, 
                                                Constants.BATTLE_MAP_GRID_SPACE, 
                                                Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            if (TileUtils.cellInCellGroupEqual(cell.x, cell.y,
                                               buildings[i].cell.x, buildings[i].cell.y,
                                               buildings[i].buildingModel.Width,
                                               buildings[i].buildingModel.Height)) {

                map.unblockFromCenter(buildings[i], true);

                if (buildings[i] is DefenseArmy){
                    DefenseArmy da = (DefenseArmy)buildings[i];
                    da.clear();
                }

                defenderTeam.removeBuilding(buildings[i]);                
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Walks defender units from the end and removes the first one within 3 cells on both axes, a 7
    /// by 7 box, that belongs to a DefenseArmy. For example, a unit at (12,8) matches a click at
    /// (10,10). units is used without a null check here.
    /// </summary>
    public bool tryToDeleteUnit(Point cell) { // mouse buttonRight
        IList<Unit> units = defenderTeam.getUnits();

        int size = units.Count;
        while (size-- > 0) {
            Point p = units[size].cell - cell;
            if (Mathf.Abs(p.x) <= 3 && Mathf.Abs(p.y) <= 3) {
                Unit unit     = units[size];
                var building = unit.getBuildingAssociated();
                var defArmy  = building as DefenseArmy;
                if (defArmy != null) {
                    defArmy.removeUnit(unit);
                    defenderTeam.removeUnitAtIndx(size);
                    return true;
                }                
            }
        }

        return false;
    }
    /// <summary>
    /// The cells are cleared and the GameObject destroyed before the list removal, so this happens
    /// even for an entity that is not in the list. The return value only says whether it was
    /// listed.
    /// </summary>
    public bool tryToDeleteEnvEntity(EnvironmentEntity entity) {
        map.blockOrUnblockEnvEntity(entity.cell, entity.cellsCollW, entity.cellsCollH, TID.TID_NONE, TID.TID_NONE, true);        
        GameObject.Destroy(entity.gameObject);
        return environmentEntities.Remove(entity);
    }
    /// <summary>
    /// Calls the trap's own destroy before destroying its GameObject. The result says whether it
    /// was in the traps list.
    /// </summary>
    public bool tryToDeleteTrap(Trap entity) {
        entity.destroy();
        GameObject.Destroy(entity.gameObject);
        return traps.Remove(entity);
    }

    /// <summary>
    /// Unlike tryToDeleteEnvEntity, cells are cleared and the GameObject destroyed only when the
    /// entity was in the list.
    /// </summary>
    bool removeEnvEntityAndDestroy(EnvironmentEntity entity) {
        bool bResult = false;
        bResult = getEnvEntities().Remove(entity);
        if (bResult) {
            map.blockOrUnblockEnvEntity(entity.cell, entity.cellsCollW, entity.cellsCollH, 
                                        TID.TID_NONE, TID.TID_NONE, true);
            GameObject.Destroy(entity.gameObject);
        }
        return bResult;
    }

    #region create
    /// <summary>
    /// Creates the unit and places it from the cell, but does not add it to a team or register it.
    /// </summary>
    public Unit createUnit(UnitModel unitModel, Team team, Point cell, int ID) {
        Unit unit = unitFactory.createUnit(unitModel, team, ID);
        unit.cell = cell;
        unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        return unit;
    }
    /// <summary>
    /// Creates the entity in the Middle state without listing it or blocking any cells.
    /// </summary>
    public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Point cell, int ID) {
        return envFactory.createEnvEntity(envModel, cell, this, ID, EntityProcessor.EntityState.Middle);
    }
    #endregion

    /// <summary>
    /// The nav grid takes rows before columns, so the target's y is passed before its x, and the
    /// avoided TID is passed as an int.
    /// </summary>
    public bool canMoveToCell(Point targetCell, int cy, int cx, int height, int width, TID tidImAvoiding) {
        return map.navGrid.canMoveToTargetCell(cy, cx, targetCell.y, targetCell.x, height, width, (int) tidImAvoiding);
    }

    public PathManager getPathManager() {
        return pathManager;
    }

    /// <summary>
    /// A single candidate is returned without checking its cells. With more candidates, the first
    /// whose collision box contains the target cell wins, and each one is logged. With no
    /// candidates the result is null.
    /// </summary>
    public Unit findUnitsAtPos(Point targetCell, Unit owner) {
        Vector2 targetPos = GridExtensions.gridSpaceToWorldSpace(targetCell, 
                                                                Constants.BATTLE_MAP_GRID_SPACE);

        IList<Unit> units = getUnitPotentialColliders(targetPos, owner);
        int size = units.Count;
        if (size == 1){
            return units[0];
        }

        for (int i = 0; i < size; i++) {
            int width  = units[i].cellsCollW;
            int height = units[i].cellsCollH;

            Debug.Log("cx " + units[i].cell.x + "  cy " + units[i].cell.y + " widh " + width + "  height " + height);
            if (TileUtils.cellInCellGroupEqual(targetCell.x, 
                                               targetCell.y, 
                                               units[i].cell.x, 
                                               units[i].cell.y,
                                               width, 
                                               height)) {
                return units[i];
            }
        }
        return null;
    }

    public IList<Unit> getUnitPotentialColliders(Vector2 worldPos, Unit owner) {
        return spatialGrid.getUnitColliders(worldPos, owner);
    }
	
    public Building getBuidingByID(int id) {
        IList<Building> buildings = defenderTeam.getBuildings();
        for (int i = 0; i < buildings.Count; i++) {
            if (buildings[i].getID() == id) {
                return buildings[i];
            }
        }
        return null;
    }

	public IList<Building> getAllBuidings()
	{
        return defenderTeam.getBuildings();
	}

	/// <summary>
	/// Builds a new list on each call, sized for half the buildings, with those whose model TID
	/// equals tid.
	/// </summary>
	public IList<Building>  getAllBuidingsByType(TID tid)
	{        
        IList<Building> buildings = defenderTeam.getBuildings();
        IList<Building> buildingsReturned = new List<Building>(buildings.Count / 2);
        for (int i = 0; i < buildings.Count; i++) {
            if (buildings[i].buildingModel.TID == tid) {
                    buildingsReturned.Add(buildings[i]);
            }
        }
        return buildingsReturned;
	}

    /// <summary>
    /// equal true keeps buildings of that TID, and false keeps every other building.
    /// </summary>
    public IList<Building> getAllBuidingsByType(TID tid, bool equal) {
        
        IList<Building> ibuildings = new List<Building>();
        IList<Building> buildings = defenderTeam.getBuildings();
        for (int i = 0; i < buildings.Count; i++) {
            if ((equal && buildings[i].buildingModel.TID == tid) ||
                (!equal && buildings[i].buildingModel.TID != tid)) {
                ibuildings.Add(buildings[i]);
            }
        }
        return ibuildings;
    }

    public UnitFactory getUnitFactory() {
        return unitFactory;
    }

	public ComplementFactory getComplementFactory() {
		return complementFactory;
	}
	
	public SpatialHashGrid getSpatialHashGrid() {
		return spatialGrid;
	}
    
	public int getNumBuildingsDefenders(){
		return defenderTeam.getNumBuildings ();
    }

    /// <summary>
    /// True only when the defender team has exactly one building left.
    /// </summary>
    public bool isOnlyOneBuildingRemaining() {        
        return (defenderTeam.getNumBuildings()) == 1;
    }

    /// <summary>
    /// Throws KeyNotFoundException for any TID other than the army camp, the only key Awake
    /// inserts.
    /// </summary>
    public BuildingGroup getBuildingGroup(TID TID) {
        return buildingGroups[TID];
    }

    public Building getBuildingCanHoldUnit(TID buildingGroupTID, int hs) {
        return buildingGroups[buildingGroupTID].getBuildingCanHoldHS(hs);
    }

    public Team getDefenderTeam() {
        return defenderTeam;
    }
    public Team getAttackerTeam() {
        return attackerTeam;
    }

    /// <summary>
    /// Lazy accessor: the first call creates the system through initTPS.
    /// </summary>
    public GarnoVik.Ai.TPS.TacticalPositionSystem getTPS() {
        if (TPSystem == null)
            initTPS();
        return TPSystem;
    }
    #region start-end manager

    /// <summary>
    /// Set in onGameOpen and read by Update to choose the attack and replay steps.
    /// </summary>
    EScene sceneMode;
    /// <summary>
    /// Path limits are on only for attack or replay. A BattleManager is created for attack, scout
    /// or replay and left null otherwise. Both teams are opened before BuildingManager is
    /// initialised with the village flag.
    /// </summary>
    public void onGameOpen() {       
        sceneMode = Singleton<SceneManager>.Instance.getCurScene().getOpenMode();

        pathManager.setUseBattleMapLimits(Singleton<SceneManager>.Instance.isAttackOrReplay());
        
        if (Singleton<SceneManager>.Instance.isAttack() || 
            Singleton<SceneManager>.Instance.isScout() || 
            Singleton<SceneManager>.Instance.isReplay()) {
            attackManager = new BattleManager(this);
		}

        defenderTeam.onGameOpen();
        attackerTeam.onGameOpen();
        Singleton<BuildingManager>.Instance.init(Singleton<SceneManager>.Instance.isVillage());
    }

	/// <summary>
	/// Disables Update and resets the spawn cap, then clears teams, walls, projectiles, flags,
	/// environment entities, spells, effects and traps, followed by the counters, protection area
	/// and factories. The attack manager is closed and set to null, and the map and building groups
	/// are cleared before path searches, the grid, EntityManager, unit factory, editor, AdminID and
	/// batch update. Team objects are kept and reused.
	/// </summary>
	public void onGameClose()
	{
        this.enabled = false;
        unitsDebugCounter = 0;
		defenderTeam.onGameClose ();
		attackerTeam.onGameClose ();

        wallDestroyedSys.clear();

        clearProjectiles();
        clearOtherGameObjects();
        clearEnvEntities();
        clearSpells();
        effectManager.clearEffects();
        clearTraps();

        buildingClassesCounter.clear();
        spawnProtectionArea.clear();
        buildingFactory.clear();

        if (attackManager != null) {
            attackManager.onGameClose();
            attackManager = null;
        }

        map.onGameClose();

        foreach (var buildingGroup in buildingGroups.Values) {
            buildingGroup.clear();
        }
		
		pathManager.clear ();
		spatialGrid.clear ();
		Singleton<EntityManager>.Instance.clear ();
		unitFactory.clear ();

		if (battleMapEditor != null) {
			battleMapEditor.clear ();
		}
        AdminID.clear();
        battleBatchUpdate.clear();        
    }

    /// <summary>
    /// Null slots are skipped. The shared spell state is cleared only after every spell has been
    /// cleared and the list emptied.
    /// </summary>
    public void clearSpells() {
        for (int i = 0; i < spells.Count; i++) {
            if (spells[i] != null) {
                spells[i].clear();
            }
        }
        spells.Clear();
        Spell.clearShared();
    }

    public void clearTraps() {
        for (int i = 0; i < traps.Count; i++) {
            if (traps[i] != null) {
                traps[i].destroy();
                GameObject.Destroy(traps[i].gameObject);
            }
        }
        traps.Clear();
    }

    /// <summary>
    /// On close, projectile GameObjects are destroyed rather than returned to the arrow pool as
    /// updateProjectiles does.
    /// </summary>
    void clearProjectiles() {        
        for (int i = 0; i < projectiles.Count; i++) {
            GameObject.Destroy(projectiles[i].gameObject);
        }
        projectiles.Clear();
    }
    /// <summary>
    /// Walks backward destroying each flag, then empties the list.
    /// </summary>
    void clearOtherGameObjects() {
        int size = others.Count;
        while (size-->0) {
            GameObject.Destroy(others[size]);
        }
        others.Clear();
    }
    /// <summary>
    /// Environment objects go back to the pool keyed by their model name instead of being
    /// destroyed.
    /// </summary>
    void clearEnvEntities() {
        for (int i = 0; i < environmentEntities.Count; i++) {            
            PoolSystem.free(environmentEntities[i].envModel.Name, environmentEntities[i].gameObject);
        }
        environmentEntities.Clear();
    }
	#endregion	

	public ProjectileFactory getProjectileFactory ()
	{
		return projectileFactory;
	}

    public WallDestroyedSystem getWallDestroyedSys() {
        return wallDestroyedSys;
    }

    /// <summary>
    /// The grid is rebuilt before the sprite renderers.
    /// </summary>
    public void recreateSpawnProtectionArea() {
        spawnProtectionArea.recreateGrid(this);
        spawnProtectionArea.recreateSpriteRenderers();
    }

    public IList<EnvironmentEntity> getEnvEntities() {
        return environmentEntities;
    }

    public IList<Trap> getAllTraps() {
        return traps;
    }

    public BattleManager getAttackManager() {
        return attackManager;
    }

    /// <summary>
    /// The spawner is constructed with this map and the count, and this class does not keep it.
    /// </summary>
    public void generateEnvEntities(int num) {
        new EnvironmentSpawner(this, num);
    }

    public SpawnProtectionArea getSpawnProcArea() {
        return spawnProtectionArea;
    }

    public IList<Projectile> getProjectiles() {
        return projectiles;
    }
    
    #region replay

    /// <summary>
    /// Write order: the count of attacker units that are not spawning and their states, the same
    /// for defenders, each defense building's state with no count in front, then the total
    /// projectile count and the states of projectiles that have not impacted. With 3 projectiles of
    /// which 1 has impacted, 3 is written followed by 2 states. AssertState must follow this exact
    /// order.
    /// </summary>
    public void SaveState(TMemoryStream memStream) {

        // Cuantos?
        int count = 0;
        IList<Unit> attackerUnits = BattleMap.Instance.getAttackerTeam().getUnits();
        for (int i = 0; i < attackerUnits.Count; i++) {
            if (attackerUnits[i].isSpawning() == false) {
                count++;
            }
        }
        memStream.WriteInt(count);

        // Soldados
        for (int i = 0; i < attackerUnits.Count; i++) {
            if (attackerUnits[i].isSpawning() == false) {
                attackerUnits[i].SaveState(memStream);
            }
        }
        attackerUnits = null;

        IList<Unit> defenderUnits = BattleMap.Instance.getDefenderTeam().getUnits();
        count = 0;
        for (int i = 0; i < defenderUnits.Count; i++) {
            if (defenderUnits[i].isSpawning() == false) {
                count++;
            }
        }
        memStream.WriteInt(count);
        for (int i = 0; i < defenderUnits.Count; i++) {
            if (defenderUnits[i].isSpawning() == false) {
                defenderUnits[i].SaveState(memStream);
                count++;
            }
        }
        defenderUnits = null;

        // Defensas
        IList<DefenseBuilding> defenses = BattleMap.Instance.getDefenderTeam().getDefBuildings();
        if(defenses != null) {
            for (int i = 0; i < defenses.Count; i++) {
                defenses[i].SaveState(memStream);
            }
        }
        // Proyectiles
        IList<Projectile> projectiles = BattleMap.Instance.getProjectiles();
        memStream.WriteInt(projectiles.Count);
        for (int i = 0; i < projectiles.Count; i++) {
            if (projectiles[i].bImpacted == false) {
                projectiles[i].SaveState(memStream);
            }
        }
        projectiles = null;
    }
    public void RestoreState(TMemoryStream memStream) {
    }

    /// <summary>
    /// Checks the stream against the live state in the same order SaveState writes it, logging each
    /// mismatch into MediaReplay.sb.
    /// </summary>
    public void AssertState(TMemoryStream memStream) {

        // Cuantos?
        IList<Unit> attackerUnits = BattleMap.Instance.getAttackerTeam().getUnits();
        int count = 0;
        for (int i = 0; i < attackerUnits.Count; i++) {
            if (attackerUnits[i].isSpawning() == false) {
                count++;
            }
        }
        memStream.LogAssertValue(count, "MediaReplay::AttackUnits.Count", MediaReplay.sb);

        

        // Soldados
        for (int i = 0; i < attackerUnits.Count; i++) {
            if (attackerUnits[i].isSpawning() == false) {
                attackerUnits[i].AssertState(memStream);
                count++;
            }
        }
        attackerUnits = null;

        IList<Unit> defenderUnits = BattleMap.Instance.getDefenderTeam().getUnits();
        count = 0;
        for (int i = 0; i < defenderUnits.Count; i++) {
            if (defenderUnits[i].isSpawning() == false) {
                count++;
            }
        }
        memStream.LogAssertValue(count, "MediaReplay::DefUnits.Count", MediaReplay.sb);

        for (int i = 0; i < defenderUnits.Count; i++) {
            if (defenderUnits[i].isSpawning() == false) {
                defenderUnits[i].AssertState(memStream);
                count++;
            }
        }
        defenderUnits = null;

        // Defensas
        IList<DefenseBuilding> defenses = BattleMap.Instance.getDefenderTeam().getDefBuildings();
        if (defenses != null) {
            for (int i = 0; i < defenses.Count; i++) {
                defenses[i].AssertState(memStream);
            }
        }
        // Proyectiles
        IList<Projectile> projectiles = BattleMap.Instance.getProjectiles();
        memStream.LogAssertValue(projectiles.Count, "MediaReplay::projectiles.Count", MediaReplay.sb);
        for (int i = 0; i < projectiles.Count; i++) {
            if (projectiles[i].bImpacted == false) {
                projectiles[i].AssertState(memStream);
            }
        }
        projectiles = null;
    }

    #endregion

    /// <summary>
    /// Returns the instance created in Awake.
    /// </summary>
    public BattleMapRefresh getBattleMapRefresh()
    {
        return this.battleMapRefresh;
    }

}
