/*
 * Builds one building GameObject from a BuildingModel and places it on the battle map.
 * createBuilding instantiates a prefab chosen by scene mode and adds a Building-derived behaviour
 * picked by TID. It then initialises that behaviour and attaches mode-dependent extras such as
 * attack ranges, GUI signals, storage images and the construction post. After that it positions
 * the sprite and HP bar, creates ground and cells, adds the graphic component and sets sorting
 * order. The prefab references are loaded lazily and kept on the instance across calls. The
 * constructor fills the building pools before any building is made.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


public class BuildingFactory
{
    /// <summary>
    /// Village building prefab, loaded on the first village-mode createBuilding call and reused
    /// after that; clear() sets it back to null so the next call reloads it.
    /// </summary>
    private GameObject _buildingRef;
    /// <summary>
    /// Prefab used in every non-village mode (scout, attack, replay), loaded on first use and then
    /// reused.
    /// </summary>
    private GameObject _buildingAttackRef;
    /// <summary>
    /// Parent transform that receives every structure created by createBuilding.
    /// </summary>
    private Transform _buildingContainer;
    private ComplementFactory complementFactory;

    /// <summary>
    /// Pools are set up here, so a scene object named "BuildingPoolUtils" must already exist;
    /// GameObject.Find returns null otherwise and reading .transform throws.
    /// </summary>
    public BuildingFactory(ComplementFactory complementFactory, Transform transform)
    {
        this.complementFactory = complementFactory;
        _buildingContainer = transform;
        initCellPrefab();
    }

    /// <summary>
    /// Loads the cell and right-post prefabs from Resources and hands them to PoolSystem, with
    /// "BuildingPoolUtils" as the parent of the pooled objects.
    /// </summary>
    public void initCellPrefab()
    {
        GameObject prefabCell = Resources.Load<GameObject>("items/buildings/BuildingCell");
        GameObject prefabConstructionPole = Resources.Load<GameObject>("items/buildings/BuildingRightPost");

        Transform buildingPoolUtils = GameObject.Find("BuildingPoolUtils").transform;
        PoolSystem.initBuildingCellPrefabPool(prefabCell, buildingPoolUtils);
        PoolSystem.initBuildingConstructionPolesPrefabPool(prefabConstructionPole, buildingPoolUtils);

    }


    /// <summary>
    /// Builds, initialises and registers one building; id defaults to 0. The order of steps
    /// matters: the behaviour component must exist before GetComponent&lt;Building&gt;, and init
    /// must run before anything that reads the model, map or cells.
    /// </summary>
    public Building createBuilding(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id = 0)
    {
       
        GameObject buildingStructure = null;
        // Village mode uses the "Building" prefab; every other mode falls through to the
        // "BuildingAttack" prefab.
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            if (_buildingRef == null)
            {
                _buildingRef = Resources.Load<GameObject>("items/buildings/Building");
            }

            buildingStructure = GameObject.Instantiate(_buildingRef);
        }
        else
        {
            if (_buildingAttackRef == null)
            {
               
                _buildingAttackRef = Resources.Load<GameObject>("items/buildings/BuildingAttack");
            }
            buildingStructure = GameObject.Instantiate(_buildingAttackRef) as GameObject;
        }

        // Parents the structure before any child is positioned, so later world positions are set
        // inside the building container.
        buildingStructure.transform.parent = _buildingContainer;
       

        // The HP bar is created here but positioned only after init, because setHPBarPosition
        // needs the initialised building.
        GameObject hpBar = complementFactory.createHPBar();

        CSTransform.setScale(hpBar.transform, 1f, 4.5f);
        // Adds the Building subclass chosen from the TID; without this GetComponent<Building>
        // below returns null.
        createBuildingClass(buildingStructure, buildingModel);
        Building buildingEntity = buildingStructure.GetComponent<Building>();
        // Gives the entity its map, model, team, pivot cell, level and id; the helpers after this
        // read buildingModel and battleMap from the entity.
        buildingEntity.init(world, buildingModel, team, cell, level, id);
        addComponentsDependingOnSceneMode(buildingStructure, buildingEntity,buildingModel);
        // Needs a child named "Sprite" on the prefab; the graphic components are later added to
        // that same object.
        SpriteRenderer spRenderer = buildingEntity.transform.Find("Sprite").GetComponent<SpriteRenderer>();
        setSpritePosition(buildingEntity, spRenderer);
        setHPBarPosition(buildingStructure.transform, buildingEntity, hpBar);
        complementFactory.setHPBarColor(hpBar.transform, team);

        // Ground and cell controller are built after init, since they depend on the entity's
        // cells.
        createCellsAndGround(buildingEntity);
        createBuildingData(buildingEntity, spRenderer);
        checkForCageBuilding(buildingEntity);

        // RenderOrder sorts the building transform under the "Building" category before
        // BattleMapGameEntity is told that the building has spawned.
        RenderOrder.renderOrder(buildingEntity.transform, "Building");
        BattleMapGameEntity.onBuildingSpawn(buildingEntity);

        // setup debug name
        buildingStructure.name = buildingModel.Name + " Lvl: " + level;

        
        // The sorting order comes from the blocking pivot cell with 160 as the second argument,
        // the same call checkForCageBuilding makes with the centre cell.
        int batchM = TileUtils.calculateLayerSortingOrder(buildingEntity.getBlockingPivotCell(), 160);
        // Finds the graphic added in createBuildingData; wall and town hall graphics are found
        // too, because they are assigned to a BuildingGraphic variable there.
        buildingStructure.GetComponentInChildren<BuildingGraphic>().setSoringOrder(batchM);
        return buildingEntity;
    }

    /// <summary>
    /// Village mode adds a range to defences, the village GUI and the construction post. Scout mode
    /// adds a range to defences, storage images to resource buildings and the post. Attack and
    /// replay add only storage images and the post. Any other mode adds nothing.
    /// </summary>
    private void addComponentsDependingOnSceneMode(GameObject buildingStructure, Building buildingEntity,BuildingModel model)
    {
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            // Range for defences
            if (buildingEntity.buildingModel.TID.isAnyDefense())
            {
                addRange(buildingStructure, buildingEntity, model);
            }
            setupBuildingVillageGUI(buildingEntity);
			buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);
        }
        else if (Singleton<SceneManager>.Instance.isScout())
        {
            // Range for defences
            if (buildingEntity.buildingModel.TID.isAnyDefense())
            {
                addRange(buildingStructure, buildingEntity, model);
            }
            if (buildingEntity.getCommonModel().getTID().isAnyResource())
            {
                setUpStorageImages(buildingEntity);
            }
            buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);

        }
        else if (Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            if (buildingEntity.getCommonModel().getTID().isAnyResource())
            {
                setUpStorageImages(buildingEntity);
            }

            buildingEntity.battleMap.getComplementFactory().initConstructionPost(buildingEntity);
        }

    }

    private void createCellsAndGround(Building buildingEntity)
    {

        CellsFactory.createGround(buildingEntity, false);
        CellsFactory.createCellController(buildingEntity);
    }

    /// <summary>
    /// Anchors the sprite at the pivot cell moved right by width minus one, then lowered by half a
    /// tile. Example: pivot (10,4) with cellsCollW 3 gives cell (12,4), whose world position is
    /// shifted down by HALF_TILE_SIZE_Y.
    /// </summary>
    private void setSpritePosition(Building buildingEntity, SpriteRenderer spRenderer)
    {
        Point cell = buildingEntity.getBlockingPivotCell();
        cell = cell + new Point(buildingEntity.cellsCollW - 1, 0);
        Vector2 gridPos = cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
        Vector2 spriteOffset = gridPos - new Vector2(0f, Constants.HALF_TILE_SIZE_Y);

        spRenderer.transform.setPosition(spriteOffset);
    }

    /// <summary>
    /// Returns the same fixed vector whatever the width, height or sprite passed in.
    /// </summary>
    private Vector3 getSpriteLocalPosition(int cellWidth, int cellHeight, Sprite sprite)
    {
        return new Vector3(0.1375f, 0.051874995f, 0f);
    }

    /// <summary>
    /// Renames the entity, adds a graphic component chosen by TID, then initialises the graphic
    /// before the controller. For a spell house outside attack and replay, it also reports the
    /// building's id and level to the main player's mana system.
    /// </summary>
    private void createBuildingData(Building buildingEntity, SpriteRenderer spRenderer)
    {
        buildingEntity.name = buildingEntity.buildingModel.Name;
        BuildingGraphic graphic = null;
        switch (buildingEntity.buildingModel.TID)
        {
            case TID.TID_BUILDING_WALL:
                BuildingWallGraphic wallAnim = spRenderer.gameObject.AddComponent<BuildingWallGraphic>();
                ((Wall)buildingEntity).setGraphics(wallAnim);
                graphic = wallAnim;
                break;
            case TID.TID_BUILDING_TOWN_HALL:
                // The town hall gets an extra decoration child, placed at the sprite's local x and
                // at local y 0.
                Transform decoration = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("items/buildings/HonorTHDec"))).transform;
                decoration.SetParent(buildingEntity.transform);
                decoration.setLocalPosition(spRenderer.transform.getLocalPosition().x, 0f);
                graphic = spRenderer.gameObject.AddComponent<BuildingTHGraphic>();
                break;
            default:
                graphic = spRenderer.gameObject.AddComponent<BuildingGraphic>();
                break;
        }
        // Every branch above assigns graphic, so init always runs on a non-null component.
        graphic.init(buildingEntity);
        buildingEntity.getController().init();

        // Scout mode also passes this check, so viewing a spell house in scout mode updates the
        // player's mana system too.
        if(buildingEntity.buildingModel.TID == TID.TID_BUILDING_SPELL_HOUSE && 
           !Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            ManaSys pManaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
            pManaSys.setSpellHouseIDAndLvl(buildingEntity.getID(),buildingEntity.buildingModel.Level);
        }
    }

	/// <summary>
	/// Maps TIDs to behaviour types: army holders, towers, an area-effect tower and resource
	/// buildings each share a class. Any other TID looks up a type whose name equals the model name
	/// without spaces, for example "Research Lab" to ResearchLab. Type.GetType with a plain name
	/// returns null when no such type is found, and then the base Building is used.
	/// </summary>
	private void createBuildingClass(GameObject go, BuildingModel buildingInfo)
	{
		Type behaviour = null;
		switch (buildingInfo.TID)
		{
			case TID.TID_BUILDING_DEFENSE_ARMY:
            case TID.TID_BUILDING_HERO_ALTAR:
            case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                behaviour = typeof(DefenseArmy);
				break;
			case TID.TID_BUILDING_SUPPORT_ARMY:
				behaviour = typeof(SupportArmy);
				break;
			case TID.TID_BUILDING_BARRACK:
				behaviour = typeof(Barrack);
				break;
			case TID.TID_BUILDING_ARCHER_TOWER:
			case TID.TID_BUILDING_WAVE_TOWER:
			case TID.TID_BUILDING_MORTAR:
            case TID.TID_BUILDING_ARCHER_TOWER_TUT:
            case TID.TID_BUILDING_MINI_ARCHER_TOWER: 
            case TID.TID_BUILDING_BALLISTA_TOWER: 
            case TID.TID_BUILDING_ANCIENT_DART_TOWER: 

				behaviour = typeof(DefenseBuilding);
				break;
            case TID.TID_BUILDING_ANCIENT_ICE_TOWER:
                behaviour = typeof(AoEDefenseBuilding);
                break;
			case TID.TID_BUILDING_FOOD_COLLECTOR:
			case TID.TID_BUILDING_FOOD_STORAGE:
			case TID.TID_BUILDING_GOLD_MINE:
			case TID.TID_BUILDING_GOLD_STORAGE:
            case TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR:
            case TID.TID_BUILDING_ANCIENT_GOLD_MINE:
            case TID.TID_BUILDING_STONE_STORAGE:
            case TID.TID_BUILDING_ARMY_CAMP:
            case TID.TID_BUILDING_MANA_STORAGE:
                behaviour = typeof(BuildingResource);
				break;
			default:
				// Type.GetType with an unqualified name searches only the calling assembly and the
				// core library.
				behaviour = Type.GetType(convertName(buildingInfo.Name));
				break;
		}

		if (behaviour == null)
		{
			behaviour = typeof(Building);
		}
			
		go.AddComponent(behaviour);

	}

	/// <summary>
	/// Removes only space characters; other separators stay in the type name.
	/// </summary>
	private string convertName(string name)
	{
		return name.Replace(" ", string.Empty);
	}

	/// <summary>
	/// Delegates to ComplementFactory, which places the bar for this building inside the structure.
	/// </summary>
	private void setHPBarPosition(Transform buildingStructure, Building building, GameObject hpbar)
	{
        complementFactory.setHPBarPosition(buildingStructure, building, hpbar);
	}

	/// <summary>
	/// Parents the cross to the structure and places it 0.1 units above the building centre, then
	/// has the building refresh its HP bar.
	/// </summary>
	private void setTargetCrossPosition(Transform buildingStructure, Building building, GameObject targetCross)
	{
		// targetcross position is above the building.
		Transform t = targetCross.transform;
		Vector2 center = building.getCenter();
		t.parent = buildingStructure.transform;
		t.setPosition(center.x, center.y + 0.1f);
		building.setHPBar();
	}

	/// <summary>
	/// Instantiates a range indicator at the building centre and parents it under the structure's
	/// "GUI" child, or under the root if there is none. The position is set before parenting, so
	/// the world position is kept. The controller receives the footprint size plus maximum and
	/// minimum attack range, and the building controller keeps a reference to it.
	/// </summary>
	private void addRange(GameObject buildingStructure, Building building, BuildingModel buildingModel)
	{
        Transform guiParent = buildingStructure.transform.Search<Transform>("GUI");


		GameObject rangeRef = Resources.Load<GameObject>("items/complements/attackrange/Range");
		GameObject range = GameObject.Instantiate(rangeRef);
        range.name = "AttackRange";
		range.transform.setPosition(building.getCenter());
        if (guiParent != null)
        {
            range.transform.parent = guiParent;
        }
        else
        {
            range.transform.parent = buildingStructure.transform;
        }

		RangeController rangeController = range.GetComponent<RangeController>();
        rangeController.init(buildingModel.BuildingW, buildingModel.BuildingH, buildingModel.AttackRange, buildingModel.MinAttackRange);
        building.getController().setAttackRangeRef(rangeController);
	}

    /// <summary>
    /// Attaches the attack-mode entity GUI; createBuilding itself does not call this.
    /// </summary>
    public void setupBuildingAttackGUI(Building entity)
    {
        ComplementFactory.attachAttackEntityGUI(entity.gameObject, entity, true);
    }

    /// <summary>
    /// Attaches the common village GUI, then one widget set chosen by type. Resource buildings get
    /// collector or storage-full signals plus storage images; barracks, spell houses, research labs
    /// and support armies get their own sets. The item-building time plan is checked separately, so
    /// it can be added on top of any of these.
    /// </summary>
    public void setupBuildingVillageGUI(Building entity)
    {
        ComplementFactory.attachVillageEntityGUI(entity.gameObject, entity, true);

        if (entity.getCommonModel().getTID().isAnyResource())
        {
            // Every TID that passes isAnyResource must map to a BuildingResource component in
            // createBuildingClass, or this cast throws.
            BuildingResource buildingCollector = (BuildingResource)entity;

            if (buildingCollector.isBuildingCollector())
            {

                // Every signal is parented under the building's "GUI" child, found through the
                // Search extension.
                Transform trans = entity.transform.Search("GUI");
                string signalPath = "gui/Signals/StandardSignal";
                GameObject signalCollectorGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));

                BHUDSignalCollector collectSignal = signalCollectorGO.AddComponent<BHUDSignalCollector>();
                CanvasGroup group = collectSignal.gameObject.AddComponent<CanvasGroup>();
                // ignoreParentGroups keeps the signal clickable and raycast-blocking even when a
                // parent CanvasGroup turns those off.
                group.ignoreParentGroups = true;
                group.interactable = true;
                group.blocksRaycasts = true;
                // The button has no visual transition and no keyboard navigation; a click only
                // selects the building through its controller.
                UIButton button = collectSignal.gameObject.AddComponent<UIButton>();
                button.transition = Selectable.Transition.None;
                Navigation newNav = new Navigation();
                newNav.mode = Navigation.Mode.None;
                button.navigation = newNav;
                button.onClick.AddListener(() =>
                {
                    buildingCollector.getController().setSelected(true);
                });


                signalCollectorGO.name = "CollectorSignalSprite";
                // The sprite name comes from the produced resource in lower case; for example
                // "Gold" gives "gui_collect_gold_signal".
                signalPath = "gui_collect_" + entity.buildingModel.ProducesResource.ToLower() + "_signal";
                Sprite spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);
                signalCollectorGO.GetComponent<Image>().sprite = spriteAux;
                signalCollectorGO.GetComponent<Image>().SetNativeSize();

                signalCollectorGO.transform.SetParent(trans);

                signalCollectorGO.transform.localPosition = Vector3.zero;
                signalCollectorGO.transform.localScale = Vector3.one;
                // The collector signal sits at +0.2 and the boost signal at -0.2, so the two do
                // not overlap.
                collectSignal.setOffsetYPosition(0.2f);
                collectSignal.setBuildingAndRegisterListeners(entity);

				//we need to add the number here.
				signalPath = "gui/Signals/ResourceNumber";
				// This prefab already carries BHUDResourceCollectNumber, so it is fetched instead
				// of added.
				GameObject numberCollectorGO = (GameObject)(GameObject.Instantiate(Resources.Load<GameObject>(signalPath)));
				BHUDResourceCollectNumber signalResourceNumber = numberCollectorGO.GetComponent<BHUDResourceCollectNumber>();
				signalResourceNumber.transform.SetParent(trans);
				signalResourceNumber.transform.localPosition = Vector3.zero;
				signalResourceNumber.setBuildingAndRegisterListeners(entity);

				signalPath = "gui/Signals/StandardSignal";
				GameObject boostSignal = (GameObject)(GameObject.Instantiate(Resources.Load<GameObject>(signalPath)));

				BHUDBoostCollector boostCollector = boostSignal.gameObject.AddComponent<BHUDBoostCollector>();

				boostSignal.name = "BoostSignalSprite";
				signalPath = "gui/Signals/collector_boosted_effect";
				// The boost sprite is loaded from Resources instead of the GUI sprite cache, and
				// its size and scale are left as the prefab has them.
				spriteAux = Resources.Load<Sprite>(signalPath);
				boostSignal.GetComponent<Image>().sprite = spriteAux;
                boostSignal.GetComponent<Image>().color = Color.white;

				boostSignal.transform.SetParent(entity.transform.Search("GUI"));

				boostSignal.transform.localPosition = Vector3.zero;
				boostCollector.setOffsetYPosition(-0.2f);
				boostCollector.setBuildingAndRegisterListeners(entity);

            }else if( entity.buildingModel.TID != TID.TID_BUILDING_MANA_STORAGE && 
                     entity.buildingModel.TID != TID.TID_BUILDING_TOWN_HALL)
            { //storage full signals need to go here
                // Storage buildings get a "full" signal, except mana storage and the town hall,
                // which get no signal here.
                string signalPath = "gui/Signals/StandardSignal";
                GameObject signalStorageGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
                BHUDSignalStorage storageSignal = signalStorageGO.AddComponent<BHUDSignalStorage>();               

                signalStorageGO.name = "StorageFullSignalSprite";
                signalPath = "gui_full_signal";

                Sprite spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);

                signalStorageGO.GetComponent<Image>().sprite = spriteAux;
                signalStorageGO.GetComponent<Image>().SetNativeSize();
                signalStorageGO.GetComponent<Image>().color = Color.white;

                signalStorageGO.transform.SetParent(entity.transform.Search("GUI"));

                signalStorageGO.transform.localPosition = Vector3.zero;
                signalStorageGO.transform.localScale = Vector3.one;
                storageSignal.setOffsetYPosition(0.2f);
                storageSignal.setBuildingAndRegisterListeners(entity);
            } 
            // Runs for every resource building, collector or not; setUpStorageImages filters out
            // its own excluded TIDs.
            setUpStorageImages(entity);
        }else if(entity.buildingModel.TID == TID.TID_BUILDING_BARRACK)
        {
            //add train progress bar
			string signalPath = "gui/Signals/ProductionBar";
			// Barracks get four widgets: a production bar and a unit image at offset 0.4, then a
			// "full" signal and a "train" signal at 0.2.
			GameObject signalProductionBarGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDBarrackProductionTimeBar productionGUITimeBrarBarrack = signalProductionBarGO.AddComponent<BHUDBarrackProductionTimeBar>();

            signalProductionBarGO.name = "BarrackProductionBar";

			signalProductionBarGO.transform.SetParent(entity.transform.Search("GUI"));

			signalProductionBarGO.transform.localPosition = Vector3.zero;
            productionGUITimeBrarBarrack.setOffsetYPosition(0.4f);
            productionGUITimeBrarBarrack.setBuildingAndRegisterListeners(entity);



            //add train progress image
            signalPath = "gui/Signals/ProductionUnitImage";
            GameObject signalProductionUnitGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDBarrackProductionUnitImage productionGUIUnitBarrack = signalProductionUnitGO.AddComponent<BHUDBarrackProductionUnitImage>();

            signalProductionUnitGO.name = "BarrackProductionUnitImage";

            signalProductionUnitGO.transform.SetParent(entity.transform.Search("GUI"));

            signalProductionUnitGO.transform.localPosition = Vector3.zero;
            productionGUIUnitBarrack.setOffsetYPosition(0.4f);
            productionGUIUnitBarrack.setBuildingAndRegisterListeners(entity);





            //add train progress train full
            signalPath = "gui/Signals/StandardSignal";
            GameObject signalTrainFullGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDBarrackProductionFull productionGUITrainFull = signalTrainFullGO.AddComponent<BHUDBarrackProductionFull>();
            // One Image variable is reused for both signals below; SetNativeSize runs after
            // parenting and listener registration.
            Image imComponent = null;
            signalTrainFullGO.name = "BarrackProductionTrainFull";
            signalPath = "gui_full_signal";
            Sprite spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);

            imComponent = signalTrainFullGO.GetComponent<Image>();
            imComponent.sprite = spriteAux;
            imComponent.color = Color.white;
            signalTrainFullGO.transform.SetParent(entity.transform.Search("GUI"));

            signalTrainFullGO.transform.localPosition = Vector3.zero;
            signalTrainFullGO.transform.localScale = Vector3.one;
            productionGUITrainFull.setOffsetYPosition(0.2f);
            productionGUITrainFull.setBuildingAndRegisterListeners(entity);
            imComponent.SetNativeSize();




            //add train progress trian
            signalPath = "gui/Signals/StandardSignal";
            GameObject signalTrainGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDBarrackProductionTrain productionGUITrainBarrack = signalTrainGO.AddComponent<BHUDBarrackProductionTrain>();
            signalTrainGO.name = "BarrackProductionTrain";
            signalPath = "gui_train_signal";
            spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);
            imComponent = signalTrainGO.GetComponent<Image>();
            imComponent.sprite = spriteAux;
            imComponent.color = Color.white;
            signalTrainGO.transform.SetParent(entity.transform.Search("GUI"));

            signalTrainGO.transform.localPosition = Vector3.zero;
            signalTrainGO.transform.localScale = Vector3.one;
            productionGUITrainBarrack.setOffsetYPosition(0.2f);
            productionGUITrainBarrack.setBuildingAndRegisterListeners(entity);
            imComponent.SetNativeSize();
        }else if(entity.buildingModel.TID == TID.TID_BUILDING_SPELL_HOUSE)
        {
            //add mana product progress bar
            string signalPath = "gui/Signals/ProductionBar";
            // Spell houses use the same four-widget layout as barracks, with mana-production
            // components and the fill-mana sprite.
            GameObject signalProductionBarGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDManaProductionTimeBar productionGUITimeBarBarrack = signalProductionBarGO.AddComponent<BHUDManaProductionTimeBar>();

            signalProductionBarGO.name = "ManaProductionBar";

            signalProductionBarGO.transform.SetParent(entity.transform.Search("GUI"));

            signalProductionBarGO.transform.localPosition = Vector3.zero;
            productionGUITimeBarBarrack.setOffsetYPosition(0.4f);
            productionGUITimeBarBarrack.setBuildingAndRegisterListeners(entity);



            //add mana product progress image
            signalPath = "gui/Signals/ProductionUnitImage";
            GameObject signalProductionUnitGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDManaProductionUnitImage productionGUIUnitBarrack = signalProductionUnitGO.AddComponent<BHUDManaProductionUnitImage>();

            signalProductionUnitGO.name = "ManaProductionUnitImage";

            signalProductionUnitGO.transform.SetParent(entity.transform.Search("GUI"));

            signalProductionUnitGO.transform.localPosition = Vector3.zero;
            productionGUIUnitBarrack.setOffsetYPosition(0.4f);
            productionGUIUnitBarrack.setBuildingAndRegisterListeners(entity);





            //add mana production full signal
            signalPath = "gui/Signals/StandardSignal";
            GameObject signalTrainFullGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDManaProductionFull productionGUITrainFull = signalTrainFullGO.AddComponent<BHUDManaProductionFull>();
            Image imComponent = null;
            signalTrainFullGO.name = "ManaProductionFull";
            signalPath = "gui_full_signal";
            Sprite spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);

            imComponent = signalTrainFullGO.GetComponent<Image>();
            imComponent.sprite = spriteAux;
            imComponent.color = Color.white;
            signalTrainFullGO.transform.SetParent(entity.transform.Search("GUI"));

            signalTrainFullGO.transform.localPosition = Vector3.zero;
            signalTrainFullGO.transform.localScale = Vector3.one;
            productionGUITrainFull.setOffsetYPosition(0.2f);
            productionGUITrainFull.setBuildingAndRegisterListeners(entity);
            imComponent.SetNativeSize();



            //add mana production signal
            signalPath = "gui/Signals/StandardSignal";
            GameObject signalTrainGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
            BHUDManaProductionTrain productionGUITrainBarrack = signalTrainGO.AddComponent<BHUDManaProductionTrain>();
            signalTrainGO.name = "ManaProductionTrain";
            signalPath = "gui_fill_mana_signal";
            spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);
            imComponent = signalTrainGO.GetComponent<Image>();
            imComponent.sprite = spriteAux;
            imComponent.color = Color.white;
            signalTrainGO.transform.SetParent(entity.transform.Search("GUI"));

            signalTrainGO.transform.localPosition = Vector3.zero;
            signalTrainGO.transform.localScale = Vector3.one;
            productionGUITrainBarrack.setOffsetYPosition(0.2f);
            productionGUITrainBarrack.setBuildingAndRegisterListeners(entity);
            imComponent.SetNativeSize();


            //adding float gui sign
            Transform trans = new GameObject("FloatingManaImage").transform;
            // The floating image is a bare GameObject with only its behaviour component, without a
            // prefab or Image.
            BHUDManaProductionProduce floatGUITrainBarrack = trans.gameObject.AddComponent<BHUDManaProductionProduce>();
            trans.SetParent(entity.transform.Search("GUI"));

            trans.localPosition = Vector3.zero;
            floatGUITrainBarrack.setBuildingAndRegisterListeners(entity);
        }
        else if(entity is ResearchLab)
        {
            // Only reached when the entity is not a resource, barrack or spell house; the
            // is-checks test the behaviour type added by createBuildingClass.
            setupGUIResearchLab(entity);
        }
        else if(entity is SupportArmy)
        {
            setupGUISupportArmy(entity);
        }

        // Outside the else-if chain, so item buildings get the time plan in addition to any
        // widgets above.
        if (ItemModel.isBuildingFromItem(entity.getCommonModel().getTID()))
        {
            setupGUIItemBuilding(entity);
        }
    }

    /// <summary>
    /// The TimePlanGUI prefab already holds BHUDTimePlan; it sits highest of all the signals, at
    /// offset 0.8.
    /// </summary>
    private void setupGUIItemBuilding(Building building)
    {
        string signalPath = "gui/Signals/TimePlanGUI";
        GameObject timeplanGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
        BHUDTimePlan productionTimePlan = timeplanGO.GetComponent<BHUDTimePlan>();

        timeplanGO.name = "TimePlanGUI";

        timeplanGO.transform.SetParent(building.transform.Search("GUI"));

        timeplanGO.transform.localPosition = Vector3.zero;
        productionTimePlan.setOffsetYPosition(0.8f);
        productionTimePlan.setBuildingAndRegisterListeners(building);
    }

	private void checkForCageBuilding(Building buildingEntity)
	{
		
		// Only the cage building TID gets the extra figure sprite.
		if (buildingEntity.buildingModel.TID == TID.TID_CAGE_BUILDING)
		{
			GameObject go = new GameObject("CageBuildingGuy");
			var anim  = go.AddComponent<SpriteRenderer>();
			Sprite sp = Resources.Load<Sprite>("items/tutorial/cage_building_guy");
			anim.sprite = sp;
			// Sorting uses the centre cell with the same 160 argument as createBuilding, so the
			// figure is ordered relative to the building.
			anim.sortingOrder = TileUtils.calculateLayerSortingOrder(buildingEntity.getCenterCell(),160);
            go.transform.SetParent(buildingEntity.transform);
			// Placed above the centre by half the sprite's height plus 0.1, so its bottom edge
			// sits 0.1 above the centre point.
			go.transform.setPosition(buildingEntity.getCenter() + new Vector2(0f,sp.bounds.size.y/2f + 0.1f));
		}
	}

	public void clear()
	{
		// Only the village prefab reference is reset; the next village-mode call reloads it from
		// Resources.
		_buildingRef = null;
	}

    /// <summary>
    /// Research labs get a time bar and a research image at offset 0.4, and a research signal at
    /// 0.2 whose sprite comes from the GUI sprite cache.
    /// </summary>
    private void setupGUIResearchLab(Building building)
    {
        //add training lab progress bar
        string signalPath = "gui/Signals/ProductionBar";
        GameObject signalProductionBarGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
        BHUDResearchLabTimeBar productionGUITimeBrarBarrack = signalProductionBarGO.AddComponent<BHUDResearchLabTimeBar>();

        signalProductionBarGO.name = "BHUDResearchLabTimeBar";

        signalProductionBarGO.transform.SetParent(building.transform.Search("GUI"));

        signalProductionBarGO.transform.localPosition = Vector3.zero;
        productionGUITimeBrarBarrack.setOffsetYPosition(0.4f);
        productionGUITimeBrarBarrack.setBuildingAndRegisterListeners(building);



        //add training lab progress image
        signalPath = "gui/Signals/ProductionUnitImage";
        GameObject signalProductionUnitGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
        BHUDResearchLabResearchImage productionGUIUnitBarrack = signalProductionUnitGO.AddComponent<BHUDResearchLabResearchImage>();

        signalProductionUnitGO.name = "BHUDResearchLabResearchImage";

        signalProductionUnitGO.transform.SetParent(building.transform.Search("GUI"));

        signalProductionUnitGO.transform.localPosition = Vector3.zero;
        productionGUIUnitBarrack.setOffsetYPosition(0.4f);
        productionGUIUnitBarrack.setBuildingAndRegisterListeners(building);


        signalPath = "gui/Signals/StandardSignal";
        GameObject researchGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));
        BHUDResearchSignal researchGUIBarrack = researchGO.AddComponent<BHUDResearchSignal>();

        researchGO.name = "BHUDResearchSignal";

        researchGO.transform.SetParent(building.transform.Search("GUI"));
        researchGO.transform.localPosition = Vector3.zero;
        researchGO.transform.localScale = Vector3.one;
        researchGUIBarrack.setOffsetYPosition(0.2f);
        signalPath = "gui_research_signal";
        Sprite spriteAux = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(signalPath);
        researchGO.GetComponent<Image>().sprite = spriteAux;
        researchGO.GetComponent<Image>().SetNativeSize();
        researchGUIBarrack.setBuildingAndRegisterListeners(building);
    }

    /// <summary>
    /// Support armies get one text widget at offset 1 with _movingOffsetY set to 70 before its
    /// listeners are registered.
    /// </summary>
    private void setupGUISupportArmy(Building building)
    {
        string signalPath = "gui/Signals/StandardText";
        GameObject textInfoGO = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load<GameObject>(signalPath)));

        BHUDSupportInfo supportInfo = textInfoGO.AddComponent<BHUDSupportInfo>();
        textInfoGO.name = "BHUDSupportInfo";
        textInfoGO.transform.SetParent(building.transform.Search("GUI"));
        textInfoGO.transform.localPosition = Vector3.zero;
        textInfoGO.transform.localScale = Vector3.one;
        supportInfo.setOffsetYPosition(1f);
        supportInfo._movingOffsetY = 70f;
        supportInfo.setBuildingAndRegisterListeners(building);
    }

    /// <summary>
    /// Adds a sprite-based storage image to every resource building except the town hall, mana
    /// storage and army camp. It is parented under the "Sprite" child rather than "GUI", so it
    /// moves with the building's graphic. Both the village GUI setup and the scout and attack paths
    /// call it.
    /// </summary>
    public void setUpStorageImages(Building entity)
    {
        if (entity.buildingModel.TID != TID.TID_BUILDING_TOWN_HALL && entity.buildingModel.TID != TID.TID_BUILDING_MANA_STORAGE && entity.buildingModel.TID != TID.TID_BUILDING_ARMY_CAMP)
        {

            GameObject signalGO = new GameObject("StorageImage");
            BHUDStorageImage storageSignal = signalGO.AddComponent<BHUDStorageImage>();
            SpriteRenderer spRenderer = signalGO.AddComponent<SpriteRenderer>();

            signalGO.transform.SetParent(entity.transform.Find("Sprite"));

            signalGO.transform.localPosition = Vector3.zero;
            signalGO.transform.localScale = Vector3.one;
            storageSignal.setOffsetYPosition(0.2f);
            storageSignal.setBuildingAndRegisterListeners(entity);

        }
    }
}
