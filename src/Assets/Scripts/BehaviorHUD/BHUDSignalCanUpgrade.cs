/*
 * Shows a sprite on a building when it can be upgraded right now. That means it is not at its last
 * level, not being pre-created, created or upgraded, and not from an item. The player must also
 * have enough of the cost resource, a free builder and enough town hall level; walls never show
 * it. registerAllListeners clears old subscriptions, hooks the scene-load event and runs
 * battleMapLoaded at once when no scene is loading. For a max-level building, battleMapLoaded
 * destroys the signal; otherwise it subscribes to resource, builder, upgrade, can-build and town
 * level events, each of which calls checkIfShow. While the building is being moved, moving
 * reschedules itself through a time planner to keep the sprite drawn above the building.
 */
using UnityEngine;


public class BHUDSignalCanUpgrade : BHUD {
	
	private bool _enoughLevel = false;
	private bool _freeBuilder = false;
	private bool _enoughCost = false;
	/// <summary>
	/// True while the moving loop is scheduled, so canBuildHandler does not start a second loop.
	/// </summary>
	private bool _moving = false;
	
	public override void init () {
		
		base.init();

		if(_bmEntity == null) Debug.LogError("CAN UPGRADE Signal _bmEntity is null!  ON INIT");
		
		setPositionInMiddleTop();
		
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		sprite.sortingOrder = 1;
		sprite.color = Color.white;
	}
	
	public override void setPositionInMiddleTop () {
		
		// The signal sits at the collision pivot shifted right by the collision width in cells.
		// For example, pivot (3,5) with width 2 gives cell (5,5), which is then converted to world
		// space.
		Point displacement = _bmEntity.calculateAndGetCollisionPivot() + new Point(_bmEntity.cellsCollW, 0);
		transform.position = GridExtensions.gridSpaceToWorldSpace(displacement, Constants.BATTLE_MAP_GRID_SPACE);
	}
	
	// Called from the interface
	protected override void registerAllListeners() {
		
		// Si ya estamos en el battleMap, lo cargamos ya
		unRegisterAllListeners();
		// Removing before adding keeps battleMapLoaded from being subscribed twice when listeners
		// are registered again.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
	
		// While a scene is loading, setup waits for the scene-load event instead.
		if(!Singleton<SceneManager>.Instance.isLoadingScene())
		{
			battleMapLoaded();
		}
		 
	}
	
	void battleMapLoaded()
	{
		if(_bmEntity == null)
		{
			// As a fallback, the entity is taken from the nearest Building in the parents above
			// this object's parent.
			_bmEntity = this.transform.parent.GetComponentInParent<Building>();
			Debug.LogError("CAN UPGRADE Signal _bmEntity is null!  ON battleMapLoaded");
		}
		
		// When the current level equals the last level, no upgrade is possible and the signal is
		// destroyed.
		if(_bmEntity.getCommonModel().getLastLevel().getLevel() != _bmEntity.getCommonModel().getLevel())
		{
			ResourceManager resMan = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			
			if(resMan == null) Debug.LogError("CAN UPGRADE Signal resMan is null!  ON battleMapLoaded");
			
			EResource resource = _bmEntity.getCommonModel().getResourceCost();
			resMan.addListener(resource, changeInResource);
			resMan.addListener(EResource.BUILDER, changeInBuilders);
			
			_bmEntity.getListenersInterface().addStartUpgradeListener(handleStartUpgrade);
			_bmEntity.getListenersInterface().addFinishUpgradeListener(handleFinishUpgrade);
			_bmEntity.getListenersInterface().addCanBuildListener(canBuildHandler, 0);
			Singleton<BuildingManager>.Instance.OnTownLevelChange += handleTownLevelChange;
			
			// The sorting order is set before the first check so the sprite draws above the
			// building sprite.
			setLayering();
			
			checkIfShow();
		}
		else
		{
			// Destruimos la barrita, no nos hace falta
			Destroy(gameObject);
		}
	}
	
	public override void unRegisterAllListeners()
	{
		// The null checks let this run during teardown, when the singletons may already be gone.
		if(Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		}
		
		if(_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeStartUpgradeListener(handleStartUpgrade);
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(handleFinishUpgrade);
			_bmEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
			
			EResource res = _bmEntity.getCommonModel().getResourceCost();
			
			if(Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(res, changeInResource);
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.BUILDER, changeInBuilders);
			}
		}
		
		if(Singleton<BuildingManager>.Instance != null)
		{
			Singleton<BuildingManager>.Instance.OnTownLevelChange -= handleTownLevelChange;
		}
	}
	
	/// <summary>
	/// The movement check starts only once per move; the handler always returns true.
	/// </summary>
	private bool canBuildHandler(bool canBuild)
	{
		if(!_moving)
		{
			moving();
		}
		
		return true;
	}
	
	public void moving()
	{
		_moving = true;
		setLayering();
		
		// While the touch state is MOVING_BUILDING, moving is scheduled to run again through a
		// time planner created with 0.1 values; once the move ends, the loop stops and clears
		// _moving.
		if(Singleton<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)
		{
			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(new Battle(moving)), 0.1f);
		}
		else
		{
			_moving = false;
		}
	}
	
	public override void show()
	{
		// Walls never become visible; for other buildings, the SpriteRenderer is enabled along
		// with the base show.
		if(_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
		{
			base.show();
			SpriteRenderer spriteRen = GetComponent<SpriteRenderer>();
			spriteRen.enabled = true;
		}
		
	}
	
	public override void hide()
	{	
		base.hide();
	}
	
	public override bool isVisible()
	{
		// The signal counts as visible only when the base state is visible and the SpriteRenderer
		// is enabled.
		return base.isVisible() && GetComponent<SpriteRenderer>().enabled;
	}
	
	private void handleTownLevelChange(int level)
	{
		checkIfShow();
	}
	
	private void handleStartUpgrade()
	{
		checkIfShow();
	}
	
	private void handleFinishUpgrade(bool ok)
	{
		// Reaching the last level detaches every listener and hides the signal for good.
		if(_bmEntity.getCommonModel().getLevel() == _bmEntity.getCommonModel().getLastLevel().getLevel())
		{
			unRegisterAllListeners();
			hide();
		}
		else
		{
			checkIfShow();
		}
	}
	
	public void changeInResource(int currentValue, int maxValue)
	{
		checkIfShow();
	}
	
	public void changeInBuilders(int currentValue, int maxValue)
	{
		checkIfShow();
	}
	
	public void checkIfShow()
	{
		if(_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
		{
			// All four conditions must hold, and they are evaluated left to right with
			// short-circuiting.
			if (haveCondition() && haveResources() && haveBuilder() && haveLevel()){
				
				if(!isVisible()) 
				{
					show();
				}
				
			} else {
				hide();
			}
		}
		else
		{
			hide();
		}
	}
	
	private bool haveCondition()
	{
		Building bm = _bmEntity as Building;
		
		// Buildings that come from an item never show the signal.
		if (bm != null && bm.isFromItem()) 
			return false;
		
		bool precreating = _bmEntity.getController().isPreCreating();
		bool creating  = _bmEntity.getController().isCreating();
		bool upgrading = _bmEntity.getController().isUpgrading();
		
		bool ok = !precreating &&
				  !upgrading   && 
				  !creating;
		
		return ok;
	}
	
	private bool haveResources()
	{
		int currentValue= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_bmEntity.getCommonModel().getResourceCost());
		
		bool ok = false;
		
		try
		{
			// Any exception while reading the upgrade cost leaves ok false, so the signal stays
			// hidden.
			ok= _bmEntity.getCommonModel().getUpgradeCost() <= currentValue;
		}
		catch (System.Exception)
		{
		}
		
		return ok;
	}
	
	private bool haveBuilder()
	{
		bool ok = Singleton<Requirements>.Instance.thereAreFreeBuilder();
			  
		return ok;
	}
	
	private bool haveLevel()
	{
		// The building's next level is checked against the town hall requirement.
		bool ok = Singleton<Requirements>.Instance.haveEnoughBuildingLevel(_bmEntity.getCommonModel().getNextLevel(), TID.TID_BUILDING_TOWN_HALL);
		
		return ok;
	}
	
	private void setLayering()
	{
		// The reference sprite is the child named "Sprite" of this object's grandparent.
		Transform parentSprite = transform.parent.parent.Find("Sprite");
		
		GetComponent<SpriteRenderer>().sortingOrder = parentSprite.GetComponent<SpriteRenderer>().sortingOrder+1;
	}
	
	protected override void OnDestroy()
	{
		if(Singleton<SceneManager>.Instance != null)
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		}
		
		base.OnDestroy();
		
		unRegisterAllListeners();
	
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		return;
	}
}
