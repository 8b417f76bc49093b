/*
 * Defines the model-side behaviour of buildings that carry no weapon: the research lab, the
 * mana-producing spell house, the support army house, two town hall variants and walls. The
 * research lab and spell house hook into the building controller's upgrade listeners and the scene
 * manager's load events. They pause their own timers or productions while the building upgrades
 * and resume them when it finishes. The lab and spell house change the main player's resources
 * locally and send a matching command through Client.sendCmd. The town hall sends unlock commands
 * for newly allowed building and trap types after it levels up. WallLogic keeps a bit mask of
 * which sides a wall piece connects on and reduces it to one WallState value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GarnoVik.Game;
using GarnoVik.Loading;

/// <summary>
///  Because most of the defensive buildings require to have weapon, i described every building that derives from class Building
///  and dont have any weapon.
///  This class should be used only by the server, because the view should depende from polimorfism and
///  a simple inheritance from WeaponBuilding should be display the weapon
/// </summary>
/// 

//////////////////////////////////////////////////////////////////////////////////
public class ResearchLab : Building {

	//////////////////////////////////////////////////////////////////////////////////
	public delegate void BoolDelegate(bool paused);
	/// <summary>
	/// Raised with true by startUpgrade when the building starts its own upgrade while a research
	/// is running.
	/// </summary>
	public event BoolDelegate OnResearchPause;
	//////////////////////////////////////////////////////////////////////////////////
	public delegate void ListenersDependencies();
	/// <summary>
	/// Raised when the village scene has finished loading, so listeners can attach to this lab; the
	/// unregister event is raised just before it and again in OnDestroy.
	/// </summary>
	public event ListenersDependencies OnRegisterListenersHandler;
	public event ListenersDependencies OnUnRegisterListenersHandler;
	//////////////////////////////////////////////////////////////////////////////////
	public delegate void TimePlannerDelegate(TID tid,TimePlanner time);
	/// <summary>
	/// Raised with the researched TID and its planner, both when a research starts and when a
	/// paused research is given a new planner after the upgrade ends.
	/// </summary>
	public event TimePlannerDelegate OnResearchStart;
	//////////////////////////////////////////////////////////////////////////////////	
	public delegate void EmptyDelegate();
	public event EmptyDelegate OnResearchFinish;
	//////////////////////////////////////////////////////////////////////////////////	
	bool _researching;
	/// <summary>
	/// Set only by setSpellResearching; startResearch(UnitModel) clears it to null.
	/// </summary>
	SpellModel _spellResearching;
	UnitModel _unitResearching;
	
	/// <summary>
	/// The model actually read by finishResearch and getTIDResearching, whether a unit or a spell;
	/// it must be set before either of them is called.
	/// </summary>
	ICommonModel _elemntResearching;
	//////////////////////////////////////////////////////////////////////////////////
	public ResearchLab():base(){}
	//////////////////////////////////////////////////////////////////////////////////
	public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
		
		// The base class is initialised first, so getController() is usable for the listener
		// registration below.
		bool result =base.init(world, buildingModel, team, cell, level, id);
		_researching = false;
		if(Singleton<SceneManager>.Instance.isVillage()){
			getController().getListeners().addStartUpgradeListener(startUpgrade);
			getController().getListeners().addFinishUpgradeListener(finishUpgrade);
			
		}		
		// The handler is also called at once below when no scene is loading, because in that case
		// the load event has already fired and would not reach this lab.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		
		
		if(!Singleton<SceneManager>.Instance.isLoadingScene()){
			onBattleMapSceneWasLoaded();
		}
		return result;
  }
	//////////////////////////////////////////////////////////////////////////////////
	void startUpgrade(){
		
		// Only an active research has a planner to stop. The planner is looked up by the building
		// ID and kept in _timePlanner so finishUpgrade can read its remaining time later.
		if(_researching){
			
			_timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getID());
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_timePlanner);		
			if(OnResearchPause!=null){
				OnResearchPause(true);
			}
		
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
	void finishUpgrade(bool finishOk){
		// This runs whatever the value of finishOk. A new planner is created only if none is
		// registered under this ID, so a research that was never paused keeps its running timer.
		if(_researching) {
			TimePlanner time = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getID());				
			if(time == null){
				
				// Resumes with the remaining seconds of the planner saved in startUpgrade, so the
				// research continues from where it stopped rather than starting over.
				time = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(getID(), _timePlanner.remainingTotalTimeSec,new ResearchLabTimeFinish(this),1);	
				if(OnResearchStart!=null){
					OnResearchStart(getTIDResearching(),time);		
				}
			}
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
	void onBattleMapSceneWasLoaded() {
		// Outside the village nothing is raised. Unregister is raised before register, so
		// subscribers that do both detach any earlier attachment first and are not attached twice.
		if(Singleton<SceneManager>.Instance.isVillage()){
			if(OnRegisterListenersHandler!=null){
				if(OnUnRegisterListenersHandler!=null){
					OnUnRegisterListenersHandler();
				}
				if(OnRegisterListenersHandler!=null){
					OnRegisterListenersHandler();
				}
			}
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void startResearch(UnitModel unitInfo) {
		_unitResearching = unitInfo;
		_elemntResearching = unitInfo;
		_spellResearching = null;
		// The resource name is upper-cased to match an EResource member; Enum.Parse throws if no
		// member matches.
		EResource res =(EResource) Enum.Parse(typeof(EResource), unitInfo.UpgradeResource.ToUpper());
		int cost=unitInfo.UpgradeCost;
		// Hours are turned into seconds; for example, an UpgradeTimeH of 2.5 gives 9000 seconds.
		double nTotalSec = unitInfo.UpgradeTimeH*3600;
		startResearch(unitInfo.TID,res,cost, nTotalSec);
		// The command carries the building ID, the numeric TID and the unit's current level; the
		// level is not increased here but in finishResearch.
		Client.sendCmd(CMD.UpgradeUnit, this, new string[] { getID().ToString(),((int)unitInfo.TID).ToString(),unitInfo.Level.ToString() });

	}
	//////////////////////////////////////////////////////////////////////////////////
	public void startResearch(ICommonModel model) {
		// Unlike the unit overload, this one sends its command before starting locally and leaves
		// _unitResearching and _spellResearching unchanged.
		EResource res =model.getResourceCost();
		int cost=model.getUpgradeCost();
		double nTotalSec = model.getTotalUpgradeInSec();
		_elemntResearching = model;
		Client.sendCmd(CMD.UpgradeSpell, this, new string[] { getID().ToString(),((int)model.getTID()).ToString(),model.getLevel().ToString() });
		startResearch(model.getTID(),res,cost, nTotalSec);
	}
	//////////////////////////////////////////////////////////////////////////////////

	private void startResearch(TID tid, EResource res, int cost, double totalSec) {
		// The cost is charged at once as a negative change to the main player's resource.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res,-cost);
		_researching = true;
		// The planner is keyed by the building ID, which is why later lookups, including
		// getTimePlanningID, use getID().
		_timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(getID(), totalSec,new ResearchLabTimeFinish(this),1);		
		if(OnResearchStart!=null){
			OnResearchStart(tid,_timePlanner);		
		}		
	}
	//////////////////////////////////////////////////////////////////////////////////	
	public void finishResearch(bool finishNow, int gemsSpended = 0) {

		// The timer is removed first, so a finish that comes before its time leaves no planner
		// running.
		TimePlanner time = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(getID());		
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(time);
		TID tid = TID.TID_NONE;
		int xp = 0;
		tid = _elemntResearching.getTID();
		xp = _elemntResearching.getConstructionXP();
		
		// The researched element moves up one level; for example, a level-3 element becomes level
		// 4.
		int newLevel = _elemntResearching.getLevel()+1;
		bool unitIsResearched = tid.isUnitTid();
		// Only a finish paid early sends a command here, and unit and spell finishes use different
		// commands.
		if(finishNow) {
			CMD finishCommand = unitIsResearched? CMD.FinishNowUpgradeUnit : CMD.FinishNowUpgradeSpell;
			Client.sendCmd(finishCommand, this, new string[] { getID().ToString() });
		}
		if(unitIsResearched){
			// For units, the model of the new level is sent to the attacker team as a level-up
			// message.
			UnitModel model = BaseModel<UnitModel> .getByTID(tid, newLevel);
			battleMap.getAttackerTeam().notifyTeam(0, id,MessageType.Msg_LevelUp,model);	
		}
		
		
		Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().setLevel(tid, newLevel);
		_researching = false;
		if(OnResearchFinish!=null){
			OnResearchFinish();
		}		
		// Construction XP is read from the model before the research level changes and is granted
		// last, after listeners have been told.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, xp);
	}
	//////////////////////////////////////////////////////////////////////////////////	
	public bool isResearchingOn() {
		// While researching, this is the exact opposite of isResearchingPaused: the research
		// counts as running only when the building is neither upgrading nor being built.
		return _researching && !(getController().isUpgrading() || getController().isCreating());
	}
	//////////////////////////////////////////////////////////////////////////////////
	public bool hasSomethingToResearch(){
		return _researching;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public bool isResearchingPaused() {
		return _researching && (getController().isUpgrading() || getController().isCreating());
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void setResearching(bool res){
		// Sets only the flag; no planner is created or removed.
		_researching = res;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public int getTimePlanningID() {
		return getID();
	}
	/////////////////////////////////////////////////////////////
	public TID getTIDResearching() {
		return _elemntResearching.getTID();
	}
	/////////////////////////////////////////////////////////////
	public void setTIDResearching(TID tid) {
		// Loads the model at the player's current research level. Any TID that is not a spell TID
		// is looked up in the unit table.
		int lvl = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
		if(!tid.isSpellTid())
		{
			_elemntResearching = BaseModel<UnitModel> .getByTID(tid, lvl);
		}
		else
		{
			_elemntResearching = BaseModel<SpellModel> .getByTID(tid, lvl);
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public UnitModel getUnitResearching() {
		return _unitResearching;
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public SpellModel getSpellResearching() {
		return _spellResearching;
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public ICommonModel getElementResearching() {
		return _elemntResearching;
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public void setElementResearching(ICommonModel model) {
		_elemntResearching = model;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void setUnitResearching(UnitModel unitInfo) {
		// Restores a running research without charging resources, sending a command or creating a
		// planner.
		_researching = true;
		_unitResearching = unitInfo;
		_elemntResearching = unitInfo;
		
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void setSpellResearching(SpellModel spellInfo) {
		_researching = true;
		_spellResearching = spellInfo;
		_elemntResearching = spellInfo;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public bool isResearchPaused()
	{
		return getController().isUpgrading();
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	void OnDestroy() {
		// When the game is reloading or quitting, nothing is unsubscribed or raised.
		if (StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		
		if(OnUnRegisterListenersHandler!=null){
			OnUnRegisterListenersHandler();
		}
		
	}
	//////////////////////////////////////////////////////////////////////////////////
	public bool canResearchSomething() {
		// Returns true as soon as one unit or spell is both allowed by this lab's level and
		// affordable; it returns false when none is.
		bool result = false;
		Requirements req = Singleton<Requirements>.Instance;
		int level = 1;
		
		UnitModel uExcelInfo;
		EResource res;
		foreach(UnitModel unitInfo in BaseModel<UnitModel>.getAllExcelRowsFirstLevel()) {
			uExcelInfo = unitInfo;
			// The player's stored research level picks the row to check; rows are fetched again
			// only when that level is not 1.
			level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(unitInfo.TID);
			if(level != 1)
			{
				uExcelInfo =BaseModel<UnitModel> .getByTID(unitInfo.TID, level);
			}
			// Units are filtered by the first-level row's flag, while spells below are filtered by
			// the flag of the row at the player's current level.
			if(unitInfo.showInResearchLab())
			{
				res = (EResource) Enum.Parse(typeof(EResource), uExcelInfo.UpgradeResource.ToUpper());
				// A row needing a higher lab level is skipped; for example, a lab at level 3 skips
				// a unit whose ResearchLabLevel is 4.
				result = (buildingModel.Level >= uExcelInfo.ResearchLabLevel);
				if(result) {
					result = req.haveEnoughResource(res, uExcelInfo.UpgradeCost);
					if(result) {
						return result;
					}
				}
			}
		}	
		
		SpellModel sExcelInfo;
		foreach(SpellModel spellInfo in BaseModel<SpellModel>.getAllExcelRowsFirstLevel()) {
			sExcelInfo = spellInfo;
			level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spellInfo.TID);
			if(level != 1)
			{
				sExcelInfo =BaseModel<SpellModel> .getByTID(spellInfo.TID, level);
			}
			if(sExcelInfo.ShowInResearchLab) {
				res = (EResource) Enum.Parse(typeof(EResource), sExcelInfo.UpgradeResource.ToUpper());
				result = (buildingModel.Level >= sExcelInfo.LaboratoryLevel);
				if(result) {
					result = req.haveEnoughResource(res, sExcelInfo.UpgradeCost);
					if(result) {
						return result;
					}
				}
			}
		}
		return result;
	}
	
	public TimePlanner getTimePlannerOnPaused()
	{
		// Returns the planner that startUpgrade saved, or the one startResearch created if the
		// building has not been upgraded since.
		return _timePlanner;
	}
}
//////////////////////////////////////////////////////////////////////////////////
public class SpellHouse : Building {
	//////////////////////////////////////////////////////////////////////////////////
	public delegate void ListenersDependencies();
	public event ListenersDependencies OnRegisterListenersHandler;
	public event ListenersDependencies OnUnRegisterListenersHandler;
	//////////////////////////////////////////////////////////////////////////////////
	private SpellSys spellSys;
	/// <summary>
	/// True once the player has recharged mana at least once; the value comes from a saved string,
	/// and any non-empty value counts.
	/// </summary>
	private bool _firstRechargedDone = false;
	/// <summary>
	/// When false, single produced units play no effect; finishProduction clears it for its loop so
	/// the effect plays just once at the end.
	/// </summary>
	bool _soundPerMana = true;
	//////////////////////////////////////////////////////////////////////////////////
	public SpellHouse() {
	
	}
	//////////////////////////////////////////////////////////////////////////////////
	public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
		// The spell system is created before base.init runs.
		spellSys = new SpellSys();
		bool result = base.init(world, buildingModel, team, cell, level, id);
		if(Singleton<SceneManager>.Instance.isVillage()){			
			Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;					
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
			battleMapEntityController.getListeners().addStartUpgradeListener(handleStartUpgrade);
			battleMapEntityController.getListeners().addFinishUpgradeListener(handleFinishUpgrade);
		} 	
		if(!Singleton<SceneManager>.Instance.isLoadingScene()){
			onBattleMapSceneWasLoaded();
		}
		
		return result;
  }

	//////////////////////////////////////////////////////////////////////////////////
	void onBattleMapSceneWasLoaded() {
		if(Singleton<SceneManager>.Instance.isVillage()){
			if(OnRegisterListenersHandler!=null){
				OnRegisterListenersHandler();
			}
			// This subscription is removed in onMapSceneStartLoading, which keeps repeated scene
			// loads from adding the handler more than once.
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onProduceResourceHandler;
		}
		
		// The flag is read with the Local mode, while onProduceButtonHandler writes it with
		// LocalGoogleCloud.
		_firstRechargedDone = (!string.IsNullOrEmpty(SaveSys.getString("RECHARGE_MANA_FIRST_TIME", 
				string.Empty,SaveSys.Mode.Local)));
	}

	//////////////////////////////////////////////////////////////////////////////////
	void onMapSceneStartLoading(IScene oldScene, IScene curScene) {
		if(OnUnRegisterListenersHandler!=null){
			OnUnRegisterListenersHandler();
		}
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= onProduceResourceHandler;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public SpellSys getSpellSys() {
		return spellSys;
	}
	//////////////////////////////////////////////////////////////////////////////////

	public void handleStartUpgrade() {
		// Production is paused only if this building has one; handleFinishUpgrade resumes it.
		if(Singleton<UnitProductionManager>.Instance.isProductionOn(getID())){
			Singleton<UnitProductionManager>.Instance.pauseProduction(getID(),true);
		}
	}
	//////////////////////////////////////////////////////////////////////////////////

	public void handleFinishUpgrade(bool ok) {		
		// The new building level is stored in the player's mana system whether or not the upgrade
		// succeeded, before production is resumed.
		Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().setSpellHouseIDAndLvl(getID(),buildingModel.Level);
		if(Singleton<UnitProductionManager>.Instance.isProductionOn(getID())){
			Singleton<UnitProductionManager>.Instance.pauseProduction(getID(),false);
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public int getRemainingMana() {
		int res = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maximun = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		// Free mana space is the maximum minus the current amount, less the units already queued
		// in this building's production.
		int remaining = maximun - res;
		

		UnitProductionManager manager = Singleton<UnitProductionManager>.Instance;
		if(manager.isProductionOn(id)){
			// The production for this building is cast to a resource production; a production of
			// another type would throw here.
			Productions.ResourceProduction production = (Productions.ResourceProduction)manager.getProduction(id);
			
			// For example, a maximum of 20, a current amount of 12 and 5 queued units leave 20 -
			// 12 - 5 = 3.
			remaining-=production.nResourceUnits;
		}
		
		
		
		return remaining;
	}
	//////////////////////////////////////////////////////////////////////////////////
	
	public bool hasEnoughtResource() {
		int remainingMana = getRemainingMana();
		// Each missing mana unit costs ManaTrainingCost; for example, 3 units at 100 each need 300
		// gold.
		int totalGoldCost = remainingMana * buildingModel.ManaTrainingCost;
		
		int goldAvaliable = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.GOLD);
		return goldAvaliable >= totalGoldCost;
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void onProduceButtonHandler() {
		if (!_firstRechargedDone) {
			
			_firstRechargedDone = true;
			// The first recharge is recorded once in persistent storage, so later scene loads read
			// it back in onBattleMapSceneWasLoaded.
			SaveSys.setString("RECHARGE_MANA_FIRST_TIME", "1", SaveSys.Mode.LocalGoogleCloud);
		}
		
		
		int remainingMana = getRemainingMana();
		
		// The duration comes straight from ManaTrainingTime; the finish time is the planner's
		// current time plus those seconds.
		int totalSeconds = 1 * buildingModel.ManaTrainingTime;
		double finishAtSec= SingletonEntity<GlobalTimePlanner>.Instance.nowSec()+totalSeconds;
		// Queues every free mana unit in one resource production for this building.
		Singleton<UnitProductionManager>.Instance.addResourceProduction(id,buildingModel.Level, buildingModel.TID, TID.TID_MANA, remainingMana,finishAtSec,totalSeconds);
		
		int totalGoldCost = remainingMana * buildingModel.ManaTrainingCost;
		string resourceToRecharge = buildingModel.ManaResource;
		EResource resource = (EResource)Enum.Parse(typeof(EResource), resourceToRecharge.ToUpper());
		// Charges the whole batch in the building's ManaResource; the amount is the same as the
		// one hasEnoughtResource checks against gold.
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, -totalGoldCost);		
		Client.sendCmd(CMD.TrainMana, this, new string[] { getID().ToString() });		
	}
	//////////////////////////////////////////////////////////////////////////////////
	public void removeManaToProduction() {
		UnitProductionManager manager = Singleton<UnitProductionManager>.Instance;
		// Removes one queued unit and refunds exactly one unit's cost, which is the count of 1
		// sent to the server.
		manager.removePartOfTheResouceProduction(getID(),1);
		
		
		string resourceToRecharge = buildingModel.ManaResource;
		EResource resource = (EResource)Enum.Parse(typeof(EResource), resourceToRecharge.ToUpper());
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, buildingModel.ManaTrainingCost);		
		Client.sendCmd(CMD.CancelManaProduction, this, new string[] { getID().ToString(),1.ToString() });
	}
	//////////////////////////////////////////
	public void onProduceResourceHandler(int buildingID, TID tid, int level, int unitID) {
		// The production event is shared by all buildings, so events for other buildings are
		// ignored.
		if(!isMyID(buildingID)){ 
			return;
		}
		if(_soundPerMana){
			battleMap.addEffectAndPlay("ManaTrainingFinished");
		}
	}
	//////////////////////////////////////////
	public void finishProduction(int gemsToFinishNow) {
		bool sigue = true;
		_soundPerMana = false;
		ResourceManager resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		
						
		UnitProductionManager production = Singleton<UnitProductionManager>.Instance;
		int realResources=0;
		// The loop limit is the free mana space measured once at the start. For example, with 4
		// free units and 6 queued, it finishes 4 units and then stops.
		for(int i=0,total=resourceManager.getMaxValue(EResource.MANA)-resourceManager.getCurrentValue(EResource.MANA);sigue&&i<total;i++){
			production.finishOneUnitOfTheProductionInProgress(getID());
			realResources++;
			// Stops early once the production has no units left, so an empty queue is not finished
			// again.
			if(!production.isProductionOn(getID())){
				sigue =false;	
			}
		}
		
		// Units left over because mana is full are paused instead of being dropped.
		if(production.isProductionOn(getID())){
			production.pauseProduction(getID(),true);
		}
		Client.sendCmd(CMD.FinishNowTrainMana, this, new string[] { getID().ToString() });
		// The effect plays once for the whole batch, and per-unit sounds are switched back on
		// afterwards.
		battleMap.addEffectAndPlay("ManaTrainingFinished");
		_soundPerMana = true;
		
	}

	void OnDestroy() {
		// When the game is reloading or quitting, the handlers stay registered and nothing is
		// raised.
		if (StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}
		if(OnUnRegisterListenersHandler!=null){
			OnUnRegisterListenersHandler();
		}
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}

}
//////////////////////////////////////////////////////////////////////////////////
public class SupportArmy : HouseBuilding {
	/////////////////////////////////////////////////////////////
	
	private IList<UnitModel> unitModels;
	/////////////////////////////////////////////////////////////
	
	public SupportArmy() :base() {
		
	}
	//////////////////////////////////////////////////////////////////////////////////
	public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id) {
		
		bool result = base.init(world, buildingInfo, team, cell, level, id);
		if(Singleton<SceneManager>.Instance.isAttackOrReplay()){
			// The list exists only in attack and replay scenes, so addUnitModel and getUnitModels
			// need such a scene; elsewhere the field stays null.
			unitModels = new List<UnitModel>(5);
		}	
		
		
		
		return result;
	}
	//////////////////////////////////////////////////////////////////////////////////
	protected override void finishUpgrade(bool finishOk){
		base.finishUpgrade(finishOk);
		// The support system is told to refresh after the base upgrade handling has run.
		Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().onSupportChange();
	}
	
	public void addUnitModel(UnitModel unitM){
		// Duplicates are skipped, using UnitModel's own equality.
		if(!unitModels.Contains(unitM)){
			unitModels.Add(unitM);	
		}
	}
	
	public IList<UnitModel> getUnitModels(){
		return unitModels;
	}
}
//////////////////////////////////////////////////////////////////////////////////
public class TownHall : BuildingResource {
	public TownHall() :base() {
		 
	}
	//////////////////////////////////////////////////////////////////////////////////
	public override bool init(BattleMap world, BuildingModel buildingExcelInfo, Team team, Point cell, int level, int id) {		
		bool result = base.init(world, buildingExcelInfo, team, cell, level, id);
		if(Singleton<SceneManager>.Instance.isVillage()){
			// The same handler runs when an upgrade finishes and when the building finishes
			// loading, so the unlock check below also runs on load.
			battleMapEntityController.getListeners().addFinishUpgradeListener(finishUpgrade);
			battleMapEntityController.getListeners().addFinishLoadListener(finishUpgrade);
			// Records the current level at start-up, before any upgrade event.
			Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
		}
		return result;
  }
	//////////////////////////////////////////////////////////////////////////////////
	private void finishUpgrade(bool finishOk) {
		if(finishOk) {
			Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
			if(Singleton<GUIManager>.Instance != null) {
				Singleton<GUIManager>.Instance.updateShopData();
			}
			IList<BuildingModel> bInfo = BaseModel<BuildingModel> .getAllExcelRowsFirstLevel();
			int totalLevel = buildingModel.Level;
			// min is the level before this one; at level 1 it is 0, and no unlock check is done.
			int min = buildingModel.Level-1;
			if(min>0){
				int totalBuildings = bInfo.Count;
				// Counts down from the last index to 0, checking every building type.
				while(totalBuildings-- > 0) {
					// A type is unlocked only if it was allowed 0 times at the previous level and
					// more than 0 at the new one; for example, 0 at level 4 and 2 at level 5 sends
					// an unlock on reaching level 5.
					if(TownHallLevelModel.getMaxBuildingPerTHLevel(bInfo[totalBuildings],min) == 0) {
						if(TownHallLevelModel.getMaxBuildingPerTHLevel(bInfo[totalBuildings],totalLevel) > 0) {					
							Client.sendCmd(CMD.UnlockBuilding, new string[] { ((int)bInfo[totalBuildings].getTID()).ToString()});
						}
					}
				}
			}
			
			// Trap types go through the same previous-level versus new-level check as buildings.
			IList<TrapModel> tInfo = BaseModel<TrapModel> .getAllExcelRowsFirstLevel();
			if(min>0){
				int totalTrap = tInfo.Count;
				while(totalTrap-- > 0) {
					if(TownHallLevelModel.getMaxBuildingPerTHLevel(tInfo[totalTrap],min) == 0) {
						if(TownHallLevelModel.getMaxBuildingPerTHLevel(tInfo[totalTrap],totalLevel) > 0) {
							
							Client.sendCmd(CMD.UnlockBuilding, new string[] { ((int)tInfo[totalTrap].getTID()).ToString()});
						}
					}
				}
			}		
		}
	}
	//////////////////////////////////////////////////////////////////////////////////
}
public class TownHallOld : Building {
	public TownHallOld() :base() {
		 
	}
	//////////////////////////////////////////////////////////////////////////////////
	public override bool init(BattleMap world, BuildingModel buildingExcelInfo, Team team, Point cell, int level, int id) {		
		bool result = base.init(world, buildingExcelInfo, team, cell, level, id);
		if(Singleton<SceneManager>.Instance.isVillage()){
			battleMapEntityController.getListeners().addFinishUpgradeListener(finishUpgrade);
			// Unlike TownHall, this sets the main base level only from the listeners and sends no
			// unlock commands.
			battleMapEntityController.getListeners().addFinishLoadListener(finishUpgrade);
		}
		return result;
	}
	//////////////////////////////////////////////////////////////////////////////////
	private void finishUpgrade(bool finishOk) {
		if(finishOk) {
			Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
			if(Singleton<GUIManager>.Instance != null) {
				Singleton<GUIManager>.Instance.updateShopData();
			}
		}
	}
}
////START DEFENSES//////////////////////////////////////////////////////////
/// <summary>
/// In order to keep the code homogeneous, this class only defines a wall class. 
/// Wich only contains a sprite
/// </summary>
public class Wall: Building {

	/// <summary>
	/// Left unset by init; another caller provides it through setGraphics.
	/// </summary>
	BuildingWallGraphic _graphics;
	public WallLogic wallLogic;
    public Wall()
        : base()
    {

    }
	public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id) {
		
		base.init(world, buildingInfo, team, cell, level,  id);
		// Connector sprites are built after base.init, which provides buildingModel and
		// myTransform.
		addWallConnectors();
		wallLogic = new WallLogic();
		isWall = true;
		
		return true;
	}
	public BuildingWallGraphic getGraphics() {
		return _graphics;
	}
	
	public void setGraphics(BuildingWallGraphic buildGraphic) {
		_graphics = buildGraphic;
	}
	
	private void addWallConnectors() {
		// Sprite names include the building level, so each wall level uses its own connector art.
		string vSpriteName = "defense_wall_ver_connector_lvl"+buildingModel.Level;		
		string hSpriteName = "defense_wall_hor_connector_lvl"+buildingModel.Level;	
		
			
		string fileNameBase = buildingModel.ExportNameBase;
		// The connector frames are read from the same sprite sheet as the wall's base sprite.
		SpriteInfo spriteBase = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( fileNameBase);
		
		Sprite hSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(hSpriteName,spriteBase.fileName);
		Sprite vSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(vSpriteName,spriteBase.fileName);
		
		
		// All four connectors are parented to the child named Sprite, so they move with the wall's
		// graphic.
		Transform spriteTransform = myTransform.Search<Transform>("Sprite");
		GameObject go = new GameObject("RightWallConnectorSprite");
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = vSprite;
		// Each connector starts hidden; the right and left connectors use the vertical frame, and
		// the top and bottom use the horizontal one.
		spriteRenderer.enabled = false;		
		
		go.transform.parent = spriteTransform;
		CSTransform.setLocalPosition(go.transform, 0.18333334f, -0.027291665f);
		
		go = new GameObject("TopWallConnectorSprite");
		spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = hSprite;
		spriteRenderer.enabled = false;		
		
		go.transform.parent = spriteTransform;
		CSTransform.setLocalPosition(go.transform, 0.18333334f, 0.16375f);
		
		go = new GameObject("BottomWallConnectorSprite");
		spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = hSprite;
		spriteRenderer.enabled = false;		
		
		go.transform.parent = spriteTransform;		
		CSTransform.setLocalPosition(go.transform, -0.18333334f, -0.027291665f);
		
		go = new GameObject("LeftWallConnectorSprite");
		spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = vSprite;
		spriteRenderer.enabled = false;		
		
		go.transform.parent = spriteTransform;
		CSTransform.setLocalPosition(go.transform, -0.18333334f, 0.16375f);	
				
	}
	
}

public class WallLogic {
	
	/// <summary>
	/// Starts as 0, meaning no side is extended, and wallState starts as normal.
	/// </summary>
	public WallExtended wallExtension;
	public WallState  wallState;
	/**
	 * Defines who spot is been extended
	 */
	
	public enum WallExtended : byte {
        /// <summary>
        /// Each value is a single bit, so sides combine with bitwise OR; the normal bit is not read
        /// by any of the side checks.
        /// </summary>
        normal = 0X2,/*|0*/
        topExtended = 0X4,/*|1*/
        bottomExtended = 0X8,/*|2*/
        leftExtended = 0X10,/*|3*/
        rightExtended = 0X20,/*|4*/
        
        
    };

	public bool isTopExtended() {
		return isExtended(WallExtended.topExtended);
	}

	public bool isRightExtended() {
        return isExtended(WallExtended.rightExtended);
	}

	public bool isBottomExtended() {
        return isExtended(WallExtended.bottomExtended);
	}

	public bool isLeftExtended() {
        return isExtended(WallExtended.leftExtended);
	}
	
	public void addTopExtension() {
		// OR sets the side's bit and leaves the other sides as they are; adding a side twice has
		// no further effect.
		wallExtension = wallExtension|WallExtended.topExtended;		
	}
	
	public void addRightExtension() {
		wallExtension = wallExtension|WallExtended.rightExtended;		
	}
	
	public void addBottomExtension() {
		wallExtension = wallExtension|WallExtended.bottomExtended;		
	}
	
	public void addLeftExtension() {
		wallExtension = wallExtension|WallExtended.leftExtended;		
	}
	
	public void removeTopExtension(){
		// XOR would set the bit again if it were clear, so it is applied only after checking that
		// the side is extended.
		if(isExtended(WallExtended.topExtended)){
			wallExtension = wallExtension^WallExtended.topExtended;
		}
	}
	public void removeRightExtension(){
		if(isExtended(WallExtended.rightExtended)){
			wallExtension = wallExtension^WallExtended.rightExtended;
		}
	}
	public void removeBottomExtension(){
		if(isExtended(WallExtended.bottomExtended)){
			wallExtension = wallExtension^WallExtended.bottomExtended;
		}
	}
	public void removeLeftExtension(){
		if(isExtended(WallExtended.leftExtended)){
			wallExtension = wallExtension^WallExtended.leftExtended;
		}
	}
	
	/**
	 * Defines the state of each wall probably useless because the wall doesnt come whith the animations
	 */
	public enum WallState : byte {
        normal, 
        bottomExtended,
        topExtended,
        leftExtended,
        rightExtended,
		bottomTopExtended,
		leftRightExtended, 
		topLeftCorner,
		topRightCorner,
		bottomLeftCorner,
		bottomRightCorner,
		middleNoTopExtended,
		middleNoLeftExtended,
		middleNoRightExtended,
		middleNoBottomExtended,
		middle
    };
	
	/**
	 * Returns if the wall is extended or not
	 */	
	private bool isExtended(WallExtended we) {
		// True only when every bit of we is set in the mask.
		return ((wallExtension&we) ==we );
	}
	
	public void processWallState(){
		bool bottom = isBottomExtended();
		bool top = isTopExtended();
		bool right = isRightExtended();
		bool left = isLeftExtended();
		// The four flags allow 16 combinations, and each one matches exactly one of the cases
		// below, so wallState is always assigned.
		bool normal =  !bottom && !top && !left && !right;	
		bool  oppositeVertical = bottom && !top && !left && !right;                 
		bool oppositeHorizontal = !bottom && top && !left && !right;
		bool oppositeOtherWayHorizontal = !bottom && !top && left && !right;
		bool oppositeOtherWayVertical = !bottom && !top && !left && right;
    	bool horizontalAndVertical = bottom && top && !left && !right;
    	bool horizontalAndOtherWay = !bottom && !top && left && right;
    	bool topAndOtherWay = bottom && !top && left && !right;
    	bool topAndRight = bottom && !top && !left && right;
    	bool bottomAndOtherWay = !bottom && top && left && !right;
    	bool bottomAndRight = !bottom && top && !left && right;
    	bool OtherWayMiddleAndRight = bottom && !top && left && right;
    	bool middleAndBottom = bottom && top && left && !right;    
    	bool middleAndRight = bottom && top && !left && right;
    	bool fullMiddle = bottom && top && left && right;
		bool noBottomMiddle = !bottom && top && left && right;
		
		if (normal) {
			wallState = WallState.normal;
		} else if (fullMiddle) {
			wallState = WallState.middle;
		} else if (OtherWayMiddleAndRight) {
            wallState = WallState.middleNoTopExtended;
		} else if (middleAndBottom) {
            wallState = WallState.middleNoRightExtended;
		} else if (middleAndRight) {
            wallState = WallState.middleNoLeftExtended;
		} else if (noBottomMiddle) {
            wallState = WallState.middleNoBottomExtended;
		} else if (oppositeVertical) {
            wallState = WallState.bottomExtended;
		} else if (oppositeHorizontal) {
            wallState = WallState.topExtended;
		} else if (oppositeOtherWayHorizontal) {
            wallState = WallState.leftExtended;
		} else if (oppositeOtherWayVertical) {
            wallState = WallState.rightExtended;
		} else if (horizontalAndVertical) {
            wallState = WallState.bottomTopExtended;
		} else if (horizontalAndOtherWay) {
            wallState = WallState.leftRightExtended;
		} else if (topAndOtherWay) {
            // For example, a mask of bottom and left (0x8 | 0x10 = 0x18) matches this case and
            // gives topRightCorner.
            wallState = WallState.topRightCorner;
		} else if (topAndRight) {
            wallState = WallState.topLeftCorner;
		} else if (bottomAndOtherWay) {
            wallState = WallState.bottomRightCorner;
		} else if (bottomAndRight) {
            wallState = WallState.bottomLeftCorner;
		} 
	}
	
	public void removeAllExtensions(){
		// Each removal is guarded, so calling this on a wall with no extensions leaves the mask
		// unchanged.
		removeTopExtension();
		removeRightExtension();
		removeBottomExtension();
		removeLeftExtension();
	}
}
////////////////END DEFENSES/////////////////////////////
