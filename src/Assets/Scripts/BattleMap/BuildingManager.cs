/*
 * Handles placing, buying, upgrading and clearing map entities for the player's base, keeps a
 * count of built entities per TID, and spreads stored resource totals over storage buildings.
 * createNewEntity spawns an unpaid entity at a free cell, and addCurrentEntity confirms it.
 * checkUpgradeEntity and checkRemoveEntity test resources and builders, then either charge and
 * start the work or open a dialog. The dialog's accept callbacks (getResourceAndUpgrade,
 * removeCallBack, freeBuilderAndContinue) buy the shortfall with gems and repeat the same check.
 * They rely on state, _currentEntity, _gems, _checkSecondaryResources and lastEntity still holding
 * what the failed check left there, so no other check may run while a dialog is open.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;
using System;

/// <summary>
/// Reached through Singleton&lt;BuildingManager&gt;. Awake must run before any count or placement
/// method, because it creates the dictionary and position helper they use.
/// </summary>
public class BuildingManager : Singleton<BuildingManager> {

    /// <summary>
    /// Subscribers receive the new main base level each time setMainBaseLevelUp runs.
    /// </summary>
    public delegate void ChangeInTownHallLevel(int level);
    public event ChangeInTownHallLevel OnTownLevelChange;

    /// <summary>
    /// Records which flow the most recent check started. Dialog callbacks read it to pick which
    /// check to repeat, and it also selects build cost versus upgrade cost.
    /// </summary>
    public enum BuildingMState
    {
        creating,
        upgrading,
        removing
    };

    private BuildingMState state = BuildingMState.creating;
    /// <summary>
    /// Number of built entities per TID. It is only changed while the village scene is active, and
    /// it is rebuilt from the map by checkBuiltBuildings.
    /// </summary>
    private Dictionary<TID, int> _amountUnitByTID;
    /// <summary>
    /// True from createNewEntity until the placement is confirmed or deleted. It decides whether
    /// deleteBuildingIfCreating destroys the current entity.
    /// </summary>
    private bool _newEntity = false;
    /// <summary>
    /// Gem price computed by the last notEnoughResource call. The dialog button shows it through
    /// getGemsByCost, and the callbacks spend it.
    /// </summary>
    private int _gems = 0;    
    private WorkersManager workersManager;
    private TouchOnBattleMapEntity _touchOnEntity;
    private BattleMapGameEntity _currentEntity;
    /// <summary>
    /// The busy entity with the shortest remaining time, chosen by notFreeBuilder.
    /// freeBuilderAndContinue finishes it to free its builder.
    /// </summary>
    private BattleMapGameEntity lastEntity;    
    private BuildingPositionSetup buildingPosSetup;
    /// <summary>
    /// TIDs for which startUpgrade tells the GUI to skip opening the next button panel.
    /// </summary>
    private List<TID> _buildingNotShowWhenPopUpHide;
    // Main Base
    public int _currentLevelMainBase = 1;

    #region - Unity -

    private void Awake() {
        // Looks the touch handler up by GameObject name, so that object must exist in the scene
        // when Awake runs.
        _touchOnEntity      = GameObject.Find("TouchOnBattleMapEntity").GetComponent<TouchOnBattleMapEntity>();        
        _amountUnitByTID    = new Dictionary<TID, int>();       
        buildingPosSetup    = new BuildingPositionSetup();
        _buildingNotShowWhenPopUpHide = new List<TID>();
        // Recounts built entities every time the battle map scene finishes loading.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += checkBuiltBuildings;        
    }
    #endregion

    #region - FUNCTIONS -
    /// <summary>
    /// Must run before notFreeBuilder or freeBuilderAndContinue, which reach the workers manager
    /// through getWorkersManager.
    /// </summary>
    public void init (bool isVillage) {
        workersManager = new WorkersManager(isVillage);       
    }
    /// <summary>
    /// A previous placement that was never confirmed is destroyed first, so at most one unpaid
    /// entity exists at a time. The TID decides between the building and trap factories, and both
    /// place the entity on the defender team with a fresh ID.
    /// </summary>
    public BattleMapGameEntity createNewEntity (ICommonModel commonModel) {
        if (_newEntity && _currentEntity != null)  
            deleteCurrentEntity ();

        Singleton<TouchController>.Instance.setState (TouchController.TouchState.CREATING_BUILDING, true);       
        Point worldPosition = getAvailableWorldPosition(commonModel);

        if (PathFinderExtensions.isAnyBuilding(commonModel.getTID())) _currentEntity = Singleton<BattleMap>.Instance.createBuilding (commonModel.getTID (), commonModel.getLevel (), worldPosition, Singleton<BattleMap>.Instance.getDefenderTeam(), AdminID.getNextValidID());            
        else if (PathFinderExtensions.isAnyTrap(commonModel.getTID())) _currentEntity = Singleton<BattleMap>.Instance.createTrap (BaseModel<TrapModel>.getByTID(commonModel.getTID(), commonModel.getLevel ()), worldPosition, Singleton<BattleMap>.Instance.getDefenderTeam(), AdminID.getNextValidID(), false);

        // The pre-creating flag marks the entity as placed but unpaid. The callbacks test it to
        // route back to addCurrentEntity instead of checkUpgradeEntity.
        _currentEntity.getController().setPreCreating(true);
        Singleton<GUIManager>.instance.showSharedConfirmationButtons(_currentEntity, true);
        // The initial can-build flag comes from the bounds and overlap test at the chosen cell.
        _currentEntity.getController().setCanBuild(checkIfCanBuild(_currentEntity), 0);
        _touchOnEntity.setEntitySelect (_currentEntity);
        _newEntity = true;        
        return _currentEntity;
    }
    /// <summary>
    /// Defense buildings granted from an item skip payment, and their construction is started here.
    /// Every other entity goes through checkUpgradeEntity, which charges and starts construction
    /// itself. If that check fails, a dialog is open and the entity stays pending with _newEntity
    /// still true.
    /// </summary>
    public void addCurrentEntity()
    {
        bool fromItem = false;
        if ((_currentEntity as DefenseBuilding) != null)
            fromItem = (_currentEntity as DefenseBuilding).isFromItem();   
     
        if(fromItem || checkUpgradeEntity(_currentEntity, true))
        {
            _currentEntity.getController().setPreCreating(false);
            if(fromItem)
                startUpgrade(_currentEntity, true);

            // The count is raised before the entity joins the map, so the shop refresh below
            // already sees the new total.
            incrementEntityCounter (_currentEntity.getCommonModel().getTID());
            Singleton<BattleMap>.Instance.addEntity (_currentEntity);

            _currentEntity.getController().setCanBuild (true, 0);
            _currentEntity.getController().setSelected (true, 0);

            Singleton<TouchController>.Instance.setState (TouchController.TouchState.NONE, true);
            _touchOnEntity.setEntitySelect (_currentEntity);  

			_touchOnEntity.onEntityTick ();            

			Singleton<GUIManager>.Instance.updateShopData();
            // isArmyCamp is true when the placed entity is a wall. In that case placement chains
            // into another wall next to this one.
            bool isArmyCamp = _currentEntity.getCommonModel ().getTID () == TID.TID_BUILDING_WALL;
            Point lastConstructedPos = _currentEntity.cell;

            Singleton<GUIManager>.instance.showSharedConfirmationButtons(_currentEntity, false);

            // Both fields are reset before the chained createNewEntity. Otherwise that call would
            // treat the wall just confirmed as an abandoned placement and destroy it.
            _currentEntity  = null;
            _newEntity      = false;
            if(isArmyCamp){
                BuildingModel wallModel = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_WALL, 1);                
                // A new wall is only offered while the level-1 wall model is still under its
                // allowed building amount.
                if(Singleton<Requirements>.Instance.haveEnoughBuildingAmount(wallModel)){
                    buildingPosSetup.lastWallConstructedAt(lastConstructedPos);
                    createNewEntity(wallModel);
                }
            }
        }
    } 
    /// <summary>
    /// Destroys the entity through its controller and resets touch, but _currentEntity keeps its
    /// reference.
    /// </summary>
    public void deleteCurrentEntity () {
        if (_currentEntity != null) {
            _currentEntity.getController ().destroy ();
            Singleton<TouchController>.Instance.setState (TouchController.TouchState.NONE, true);
        }        
        _newEntity      = false;
    }
    /// <summary>
    /// Resets the secondary-cost flag so a later purchase starts from the primary cost. It hides
    /// the arrow and confirmation buttons, and destroys only a placement that was never confirmed.
    /// </summary>
    public void deleteBuildingIfCreating () {
        _checkSecondaryResources = false;
        Singleton<GUIManager>.instance.showSharedBuildingMoveArrow(_currentEntity, false);
        Singleton<GUIManager>.instance.showSharedConfirmationButtons(_currentEntity, false);
        if(_newEntity) deleteCurrentEntity ();
    }
    public void destroyEntity (BattleMapGameEntity battleMapEntity) {
        // The built count is lowered only when the controller still reports the entity as
        // creating.
        if (battleMapEntity.getController ().isCreating()) removeEntityCount (battleMapEntity.getCommonModel().getTID());

        if (Singleton<GUIManager>.Instance != null) 
        {
        	Singleton<GUIManager>.Instance.updateShopData();
        	Singleton<GUIManager>.Instance.hideButtons();
        }        

        // Every shared HUD element tied to this entity is hidden before the entity is removed from
        // the map and destroyed.
        Singleton<GUIManager>.instance.showSharedBuildingMoveArrow(null, false);
        Singleton<GUIManager>.instance.showSharedConfirmationButtons(battleMapEntity, false);
        Singleton<GUIManager>.instance.showSharedNameText(battleMapEntity, false);
        Singleton<GUIManager>.instance.showSharedLevelText(battleMapEntity, false);
        Singleton<GUIManager>.instance.showSharedUpgradeBar(battleMapEntity, false);

        Singleton<BattleMap>.Instance.removeEntity (battleMapEntity);
        battleMapEntity.destroy ();
    }

    /// <summary>
    /// The primary cost is checked first. The secondary cost is checked only when it is above 0,
    /// and a shortfall there sets _checkSecondaryResources so getResourceAndUpgrade buys the second
    /// resource. A free builder is checked last. Both costs are charged only after all checks pass.
    /// For example, with cost 1000 and cost2 0, only one resource is tested and charged.
    /// </summary>
    public bool checkUpgradeEntity (BattleMapGameEntity entity, bool creating = false) {
        state = creating ? BuildingMState.creating : BuildingMState.upgrading;
        _currentEntity = entity;

        EResource resourceCost = entity.getCommonModel().getResourceCost();
        // Creation is priced with getCost, and an upgrade with getUpgradeCost. The same choice is
        // repeated for the secondary cost below.
        int unitCost = ( state == BuildingMState.creating ) ? entity.getCommonModel().getCost() : entity.getCommonModel().getUpgradeCost();

        if (!Singleton<Requirements>.Instance.haveEnoughResource(resourceCost, unitCost)) {
            notEnoughResource(resourceCost, unitCost, getResourceAndUpgrade);
            return false;
        }

        unitCost = ( state == BuildingMState.creating ) ? entity.getCommonModel().getCost2() : entity.getCommonModel().getUpgradeCost2();
        if (unitCost > 0) {
            resourceCost = entity.getCommonModel().getResourceCost2();
            if (!Singleton<Requirements>.Instance.haveEnoughResource(resourceCost, unitCost)) {
                _checkSecondaryResources = true;
                notEnoughResource(resourceCost, unitCost, getResourceAndUpgrade);
                return false;
            }
        }

        if (!Singleton<Requirements>.Instance.thereAreFreeBuilder ()) {
            notFreeBuilder (entity);
            return false;
        }

        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        // The primary cost is read again here because unitCost now holds the secondary cost from
        // the second check.
        rm.modifyCurrentValue(entity.getCommonModel().getResourceCost(), -(creating ? entity.getCommonModel().getCost() : entity.getCommonModel().getUpgradeCost()));
        if (unitCost > 0) rm.modifyCurrentValue(entity.getCommonModel().getResourceCost2(), -unitCost);
        startUpgrade(entity, creating);
        // A purchase sends the TID and target cell, while an upgrade sends only the entity ID.
        if (creating) Client.sendCmd(CMD.BuyBuilding, entity, ((int)entity.getCommonModel().getTID()).ToString(), entity.cell.x.ToString(), entity.cell.y.ToString());
        else Client.sendCmd(CMD.UpgradeBuilding, entity, entity.getID().ToString());
        return true;
    }

    /// <summary>
    /// Starts construction or an upgrade on the controller. For TIDs in
    /// _buildingNotShowWhenPopUpHide, the next GUI button opening is suppressed first.
    /// </summary>
    public void startUpgrade (BattleMapGameEntity entity, bool creating) {
        if(_buildingNotShowWhenPopUpHide.Contains(entity.getCommonModel().getTID())){
            Singleton<GUIManager>.Instance.avoidNextOpenButton();
        }
        entity.getController ().beginUpgrade (creating);
    }

    /// <summary>
    /// Removal is priced with the primary resource and getCost. The forest checks run before any
    /// resource check, so a blocked or level-locked obstacle shows a message and no purchase
    /// dialog.
    /// </summary>
    public bool checkRemoveEntity (BattleMapGameEntity entity) {
        state = BuildingMState.removing;
        EResource resourceCost = entity.getCommonModel().getResourceCost();
        int unitCost = entity.getCommonModel().getCost();
        _currentEntity = entity;

        if(!Singleton<Requirements>.Instance.canRemoveEntityForestFull(entity)) {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_FOREST_BLOCKED);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
            return false; 
        }

        if (!Singleton<Requirements>.Instance.canRemoveEntityForestTHLevel(entity, getMainBaseLevel())) {

            // The required level is read from envModel, which needs the entity to be an
            // EnvironmentEntity.
            int thLevel = ((EnvironmentEntity)entity).envModel.TownHallLevel;
            KeyValuePair<string, string> replace = new KeyValuePair<string, string>("<level>", thLevel.ToString());
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_CANT_REMOVE_REQUIRES_TOWNHALL_LEVEL, replace);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
            return false; 
        }

        

        if (!Singleton<Requirements>.Instance.haveEnoughResource(resourceCost, unitCost)) {
            notEnoughResource(resourceCost, unitCost, removeCallBack);
            return false;
        }

        if (!Singleton<Requirements>.Instance.thereAreFreeBuilder ()) {
            notFreeBuilder (entity);          
            return false;
        }

        // The cost is charged, removal starts on the controller, and the server is told by entity
        // ID.
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost, -unitCost);
        entity.getController().beginRemove();
        Client.sendCmd(CMD.ClearObstacle, entity, entity.getID().ToString());
        return true;
    }

    /// <summary>
    /// Prices only the shortfall. For example, cost 500 with 320 held gives dif 180, and _gems
    /// becomes gemsForResource(res, 180). The single-button dialog calls onAccept, and cancel
    /// discards a pending placement.
    /// </summary>
    public void notEnoughResource (EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept) {        
        int dif = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(res);

        _gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForResource(res,dif);

        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton      = true;
        info.headerText     = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        info.headerParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));

        info.mainText       = TID.TID_BUY_MISSING_RESOURCE;
        info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));
        

        info.acceptMethod   = onAccept;
        info.buttonAmountMethod = getGemsByCost;
        info.cancelMethod = deleteBuildingIfCreating;

        Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
    }
    /// <summary>
    /// Returns the price stored by the last notEnoughResource call, not a fresh calculation.
    /// </summary>
    public int getGemsByCost () {
        return _gems;
    }
    /*
    summary::
        the spend are call before animacion or popup close, that produce --> getCurrentValue(res) before the spend.
        this produce a getDifference negative, because the spend are after clalculate direfences in pop up    
       
    */
    public void getResourceAndUpgrade () {          
        // Buys whichever resource the failed check flagged, then clears the flag. It gives up when
        // the cost exceeds what storage can hold, dropping a new placement. After the gems are
        // spent it repeats the check for the same entity, which now passes the resource step.
        if (Singleton<GUIManager>.Instance != null) 
            Singleton<GUIManager>.Instance.hideDialog ();

        EResource resourceCost;
        ResourceModel resourceModel; //TID TO BUY
        int unitCost;

        if (!_checkSecondaryResources) {
            resourceCost    = _currentEntity.getCommonModel().getResourceCost();
            resourceModel   = BaseModel<ResourceModel>.FindByName(_currentEntity.getCommonModel().getBuildResource(), 1);
            unitCost        = (state == BuildingMState.creating) ? _currentEntity.getCommonModel().getCost() : _currentEntity.getCommonModel().getUpgradeCost();
        }
        else {
            resourceCost    = _currentEntity.getCommonModel().getResourceCost2();
            resourceModel   = BaseModel<ResourceModel>.FindByName(_currentEntity.getCommonModel().getBuildResource2(), 1);
            unitCost        = (state == BuildingMState.creating) ? _currentEntity.getCommonModel().getCost2() : _currentEntity.getCommonModel().getUpgradeCost2();
            _checkSecondaryResources = false;
        }

        // If the cost exceeds storage capacity, buying the gap would never be enough. A creation
        // is discarded in that case, while an upgrade is left as is.
        if (!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resourceCost, unitCost)) {
            if (state == BuildingMState.creating) deleteCurrentEntity ();            

            if (Singleton<GUIManager>.Instance != null) {
                string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
            }

            return;
        }

        // When the gems cannot be spent, the pending placement is dropped and nothing is bought.
        if (!Singleton<GUIManager>.Instance.spendGems(_gems)) {            
            deleteBuildingIfCreating ();
            return;
        }

        // The gap is measured again here. For example, cost 500 with 320 held adds 180, bringing
        // the stock exactly to the cost before the check repeats.
        int missingUnit = unitCost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resourceCost);
        Client.sendCmd(CMD.BuyResources, this, new string[]{((int)resourceModel.TID).ToString (), missingUnit.ToString ()});

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost,missingUnit);

        // Routes back into the flow that failed. An already placed entity repeats its upgrade or
        // creation check, a removal repeats its removal check, and an unpaid placement goes
        // through addCurrentEntity, which charges it.
        bool isCreating = _currentEntity.getController ().isPreCreating ();
        if (!isCreating && (state == BuildingMState.creating || state == BuildingMState.upgrading) ) {
            checkUpgradeEntity (_currentEntity, state == BuildingMState.creating ? true : false);
        }
        else if (state == BuildingMState.removing) {
            checkRemoveEntity (_currentEntity);
        }
        else if (isCreating) {            
            addCurrentEntity ();
        }
    }

    /// <summary>
    /// Removal version of getResourceAndUpgrade. It looks the resource model up through
    /// getResourceCostStr, always uses getCost, and reopens the entity's buttons after repeating
    /// the removal check.
    /// </summary>
    public void removeCallBack () {  
        if (Singleton<GUIManager>.Instance != null) 
            Singleton<GUIManager>.Instance.hideDialog ();
        
        EResource resourceCost = _currentEntity.getCommonModel().getResourceCost();
        ResourceModel resourceModel = BaseModel<ResourceModel>.FindByName(_currentEntity.getCommonModel().getResourceCostStr(), 1);
        int unitCost = _currentEntity.getCommonModel().getCost();

        if(!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resourceCost, unitCost)){
            if (Singleton<GUIManager>.Instance != null) {
                string message =TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);
                Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
            }
            return;
        }

        // With too few gems, deleteBuildingIfCreating only hides the shared buttons, because
        // removal targets an existing entity.
        if (!Singleton<GUIManager>.Instance.spendGems(_gems)) {
            deleteBuildingIfCreating ();            
            return;
        }

        int missingUnit = unitCost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resourceCost);
        Client.sendCmd(CMD.BuyResources, this, new string[]{((int)resourceModel.TID).ToString (), missingUnit.ToString ()});
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost,missingUnit);                
        checkRemoveEntity (_currentEntity);
        Singleton<GUIManager>.Instance.showButtons(_currentEntity, false);
    }
    /// <summary>
    /// Offers to finish the entity that completes soonest. The dialog text and button amount are
    /// bound to that entity's getCostToFinishNow, so the displayed price follows the remaining time
    /// while the dialog is open.
    /// </summary>
    public void notFreeBuilder(BattleMapGameEntity entity) {
        
        lastEntity = getWorkersManager().getEntityWithMinCompleteTime ();
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();         
        info.headerText     = TID.TID_BUILDER_BUSY_HEADER;        

        int buildCost = lastEntity.getController().getCostToFinishNow ();
        info.mainText       = TID.TID_BUILDER_BUSY;
        info.mainTextParameters.Add(new KeyValuePair<string, string>("<numberToUpdate>",buildCost.ToString()));
        info.updateText = true;
        info.methodUpdateText = lastEntity.getController ().getCostToFinishNow; 
        info.buttonAmountMethod = lastEntity.getController ().getCostToFinishNow;
        info.acceptMethod = freeBuilderAndContinue;
        info.cancelMethod = cancelInfoDialog;

        Singleton<GUIManager>.instance.showConfirmationDialog(info);
    }
    /// <summary>
    /// Declining the offer hides the buttons and discards a placement that was never confirmed.
    /// </summary>
    void cancelInfoDialog () {
        Singleton<GUIManager>.instance.showSharedConfirmationButtons(_currentEntity, false);
       
        deleteBuildingIfCreating();
    }
    /// <summary>
    /// The gem price is computed again from remaining time at the moment of acceptance. Once that
    /// entity finishes, its builder is free and the same routing as getResourceAndUpgrade repeats
    /// the blocked action. If the gems cannot be spent, nothing else happens.
    /// </summary>
    public void freeBuilderAndContinue () {
        int gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(lastEntity.getController().getRemainingTime());
        if (Singleton<GUIManager>.Instance.spendGems(gems)) {
            lastEntity.getController ().finishNow ();
            bool isCreating             = _currentEntity.getController ().isPreCreating ();

            if (!isCreating && (state == BuildingMState.creating || state == BuildingMState.upgrading)) 
                checkUpgradeEntity (_currentEntity, state == BuildingMState.creating);                        
            else if (state == BuildingMState.removing) 
                checkRemoveEntity(_currentEntity);
            else if (isCreating) 
                addCurrentEntity();
        }
    }
    /// <summary>
    /// Rebuilds _amountUnitByTID from the map, only in the village. Buildings granted from items
    /// are not counted, and every trap is. Each increment also refreshes shop data.
    /// </summary>
    private void checkBuiltBuildings()  
    {
        if(!Singleton<SceneManager>.Instance.isVillage()) return;

        _amountUnitByTID.Clear();
        
        IList <Building> getAllBuidings = Singleton<BattleMap>.Instance.getAllBuidings ();
        foreach (Building b in getAllBuidings)  
        {
            TID tid = b.getCommonModel().getTID();
            if(!ItemModel.isBuildingFromItem(tid))
                incrementEntityCounter (tid);
        }

        IList <Trap> getAllTrap = Singleton<BattleMap>.Instance.getAllTraps();
        foreach (Trap t in getAllTrap) {
            TID tid = t.getCommonModel().getTID();
            incrementEntityCounter (tid);
        }
    }

    /// <summary>
    /// Outside the village this does nothing. A TID seen for the first time starts at 1.
    /// </summary>
    public void incrementEntityCounter (TID buildingTid) {
        if(Singleton<SceneManager>.Instance.isVillage()){
            if (_amountUnitByTID.ContainsKey (buildingTid)) {            
                int counter = _amountUnitByTID [buildingTid];
                counter++;
                _amountUnitByTID [buildingTid] = counter;
            }
            else {            
                _amountUnitByTID.Add (buildingTid, 1);            
            }

		    if (Singleton<GUIManager>.Instance != null) 
			Singleton<GUIManager>.Instance.updateShopData ();
        }
    }
    /// <summary>
    /// Returns 0 for a TID never counted.
    /// </summary>
    public int getAmountBuilt (TID buildingTid) {
        int amount = 0;
        if (_amountUnitByTID.ContainsKey (buildingTid))            
            amount = _amountUnitByTID [buildingTid];  
        return amount;
    }

    /// <summary>
    /// Only lowers counts that already exist, and never adds a key.
    /// </summary>
    public void removeEntityCount (TID buildingTid) {
        int counter;
        if (_amountUnitByTID.TryGetValue(buildingTid, out counter)) {
            counter--;
            _amountUnitByTID [buildingTid] = counter;
        }
    }
    /// <summary>
    /// Empties every storage of the resource, then refills them with amount, spread evenly. Mana
    /// also fills the first town hall. Storages are sorted by ascending capacity, so those too
    /// small for an equal share are filled to capacity and dropped, and the rest is split again
    /// among the others.
    /// </summary>
    public void distributeResourcesAmoungStorages (EResource resource, int amount) {

        TID buildingTid = getTidBuildingStorageByResource(resource);
        if(buildingTid == TID.TID_NONE) return;       

        IList<Building> buildingList = Singleton<BattleMap>.Instance.getAllBuidingsByType(buildingTid);
        if(resource == EResource.MANA){
            IList <Building> buildings = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL);
            if(buildings.Count>0) buildingList.Add(buildings[0]);
        }
        if (buildingList.Count == 0) return;

        //INDEXADO
        List<BuildingResource> shuffleWhileLlenar 		= new List<BuildingResource>(buildingList.Count);

        int minCapacityFound = int.MaxValue;
        for (int i = 0; i < buildingList.Count; i++) {
            // Each listed building is treated as a BuildingResource, and its collector is emptied
            // before the refill.
            BuildingResource items   = (BuildingResource)buildingList[i];
            Collector c 				= items.getCollector();

            int maxC 					= c.getMaxCapacity();
            c.setAmount (0);
            if(maxC < minCapacityFound) minCapacityFound = maxC;
            shuffleWhileLlenar.Add(items);
        }

        shuffleWhileLlenar.Sort(orderByCapacity);

        //DIVISION
        int restPosAmount = Mathf.FloorToInt(((float)amount / (float)shuffleWhileLlenar.Count));

        // Caps the passes at about 80. Hitting the cap leaves the loop early and logs an error
        // below.
        int  infinityLoopNo_MaxBuilding = 80;
        for (int i = 0; i < shuffleWhileLlenar.Count; ) {
            
            Collector c = shuffleWhileLlenar[i].getCollector();
            if(c.canAdd(restPosAmount)){

                shuffleWhileLlenar[i].addToCollector(restPosAmount);
                amount -= restPosAmount;
                i++;
            }
            else{                                
                shuffleWhileLlenar[i].addToCollector(c.getMaxCapacity());
                amount -= c.getMaxCapacity();
                shuffleWhileLlenar.RemoveAt (i);
                restPosAmount = Mathf.FloorToInt(((float)amount / (float)shuffleWhileLlenar.Count));                
            }

            if(infinityLoopNo_MaxBuilding-- < 0) {
                break;
            }
        }

        if(infinityLoopNo_MaxBuilding < 0){
            Debug.LogError("error at distritube items");    
        }

        // Flooring can leave a remainder. For example, 10 over 3 storages gives 3 each with 1
        // left, which adds 1 unit to each storage from the start of the list until it runs out.
        if(amount > 0){                     
            for(int i = 0; amount > 0 && i < shuffleWhileLlenar.Count; amount--,i++){
                shuffleWhileLlenar[i].addToCollector(1);                             
            }
        }
    }

    /// <summary>
    /// Comparator ordering buildings by ascending model level.
    /// </summary>
    int orderByLevel(Building b1, Building b2) { 
        if(b1.getCommonModel().getLevel() < b2.getCommonModel().getLevel())
            return -1;
        else if(b1.getCommonModel().getLevel() > b2.getCommonModel().getLevel())
            return 1;
        else
            return 0;
    }
    /// <summary>
    /// Comparator ordering storages by ascending collector capacity, so the smallest are handled
    /// first.
    /// </summary>
    int orderByCapacity(BuildingResource b1, BuildingResource b2) { 
        if(b1.getCollector().getMaxCapacity() < b2.getCollector().getMaxCapacity())
            return -1;
        else if(b1.getCollector().getMaxCapacity() > b2.getCollector().getMaxCapacity())
            return 1;
        else
            return 0;
    }

    /// <summary>
    /// Resources without a storage building map to TID_NONE, and distributeResourcesAmoungStorages
    /// then returns without changing anything.
    /// </summary>
    private TID getTidBuildingStorageByResource(EResource resource) {
        switch (resource)
        {
            case EResource.GOLD: return TID.TID_BUILDING_GOLD_STORAGE;
            case EResource.FOOD: return TID.TID_BUILDING_FOOD_STORAGE;
            case EResource.STONES: return TID.TID_BUILDING_STONE_STORAGE;
            case EResource.MANA: return TID.TID_BUILDING_MANA_STORAGE;
        }

        return TID.TID_NONE;
    }
    /// <summary>
    /// Set when checkUpgradeEntity finds the secondary cost short. It is cleared by
    /// getResourceAndUpgrade after use and by deleteBuildingIfCreating.
    /// </summary>
    private bool _checkSecondaryResources = false;


    /// <summary>
    /// Passes the entity itself so the overlap test skips its own footprint.
    /// </summary>
    public bool checkIfCanBuild(BattleMapGameEntity entity) {
        Point cell = entity.getCell();
        Point size = new Point(entity.width, entity.height);
        return checkIfCanBuild(cell, size, entity);
    }
    /// <summary>
    /// Army camps always pass. Otherwise the footprint must start at or after the left limits and
    /// end before the right margins: x may be at most BATTLE_MAP_TILES_PER_COL minus width minus
    /// LIMIT_RIGHT_BUILDING_PER_COL, with the same rule for y. It must also overlap no other
    /// entity.
    /// </summary>
    public bool checkIfCanBuild(Point cellBuildSel, Point buildSelecSize, BattleMapGameEntity entityToCheck = null) {
        //FIX: In flag mode army camp can not check, inside the pathfinder!!
        if(entityToCheck != null && entityToCheck.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
            return true;
        
        if(cellBuildSel.x < Constants.LIMIT_LEFT_BUILDING_PER_COL || cellBuildSel.y < Constants.LIMIT_LEFT_BUILDING_PER_ROW)
			return false;
		
		if(cellBuildSel.x > Constants.BATTLE_MAP_TILES_PER_COL -buildSelecSize.x - Constants.LIMIT_RIGHT_BUILDING_PER_COL || cellBuildSel.y > Constants.BATTLE_MAP_TILES_PER_ROW- buildSelecSize.y - Constants.LIMIT_RIGHT_BUILDING_PER_ROW)
			return false;

        IList <BattleMapGameEntity> entities = BattleMapGameEntity.getAllEntities ();
        for (int i = 0; i < entities.Count; i++) {
            BattleMapGameEntity item = entities[i];
            //entityToCheck can be null, this means a new building
            if (entityToCheck == item) continue;

            Point cell = item.getCell();
            Point size = new Point(item.getWidth(), item.getHeight());
            if (TileUtils.cellGroupInCellGroup(cellBuildSel.x, cellBuildSel.y,buildSelecSize.x, buildSelecSize.y, cell.x, cell.y, size.x, size.y)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Stores the new level and raises OnTownLevelChange when there is a subscriber. removal checks
    /// read this level through getMainBaseLevel.
    /// </summary>
    public void setMainBaseLevelUp (int level) {
    _currentLevelMainBase = level;


        if(OnTownLevelChange !=null){
            OnTownLevelChange(level);
        }
    }
    public int getMainBaseLevel () {
        return _currentLevelMainBase;
    }
    public BattleMapGameEntity getCurrentBuilding () {
        return _currentEntity;
    }
    public WorkersManager getWorkersManager () {
        return workersManager;
    }

    /// <summary>
    /// The free cell is chosen by the position helper, which also tracks the last wall position
    /// passed to it by addCurrentEntity.
    /// </summary>
    public Point getAvailableWorldPosition (ICommonModel commonModel) {         
        return buildingPosSetup.getAvaliableCell(commonModel);
    }

	#region IonGameClose implementation

    /// <summary>
    /// Clears the counts and detaches every shared upgrade and remove bar from its entity. It drops
    /// the workers manager, so init must run again before builder dialogs are used.
    /// </summary>
    public void onGameClose ()
    {
        if(_amountUnitByTID!=null) 
            _amountUnitByTID.Clear();  


        if((bool)GUIManager.Instance)
        {
            BHUDUpgradeBarParent[] sharedUpgradeBar = Singleton<GUIManager>.Instance.getAllSharedUpgradeBar();
            for (int i = 0; i < sharedUpgradeBar.Length; i++) {
                sharedUpgradeBar[i].setupWith(null, false);
            }
            BHUDRemoveBarParent[] sharedRemoveBar = Singleton<GUIManager>.Instance.getAllSharedRemoveBar();
            for (int i = 0; i < sharedRemoveBar.Length; i++) {
                sharedRemoveBar[i].setupWith(null, false);
            }
        }
        
        workersManager = null;
    }    
    #endregion
    #endregion
}
