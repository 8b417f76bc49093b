using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Checks build, unit and spell preconditions against the main player's resources and the building
/// manager.
/// </summary>
public class Requirements : Singleton<Requirements>{

	private BuildingManager _buildingManager;

	public Requirements()
	{
	}

	void Awake()
	{
		// Methods that use _buildingManager depend on Awake having run first.
		_buildingManager = Singleton<BuildingManager>.Instance;
	}

	public enum ERequisites
	{
		PERFECT,
		NO_RESOURCE,
		NO_MAIN_BASE_LEVEL,
		NO_BUILDER_FREE
	}
		
	/**	                                                              
	* This Method Checks if there is a minimal amount of resources storage space,
	* for a expense amount, since in here is equal o greater to the bilding cost;
	*/
	public bool haveEnoughResourceMaximum( EResource resource, int amount)
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource)>= amount;
	}

	public bool haveEnoughEmptyResource( EResource resource, int currentResource)
	{
		// Checks whether the amount fits in the free capacity. For example, max 1000 and current
		// 700 allow up to 300.
		return currentResource <=	Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) -
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource) ;
	}
	/**
	* This Method Checks if there is a minimal amount of resources,
	* for a expense amount, since in here is equal o greater to the bilding cost;
	**/
	public bool haveEnoughResource( EResource resource, int currentResource)
	{
			return currentResource<=Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
	}
	
	/**
	 * This Method Checks if there is a minimal level of a specific building, 
	 * for the level of the  current model (BuildingModel,UnitModel, etc)
	 */
	public bool haveEnoughBuildingLevel(ICommonModel model, TID tidBuilding = TID.TID_BUILDING_TOWN_HALL)
	{
		// The town hall itself has no level requirement.
		if(model.getTID() == TID.TID_BUILDING_TOWN_HALL)
		{
			return true;
		}

		IList<Building> buildings = Singleton<BattleMap>.instance.getAllBuidingsByType(tidBuilding);
		// If no building of the requested type exists on the map, the check passes.
		if(buildings.Count == 0)
		{
			return true;
		}
		
		// Only the first building of that type is considered.
		int levelElemento = buildings[0].getCommonModel().getLevel();		
		

		if(model.getTHLevel() <= levelElemento)
		{			
			return true;
		}
				
		return false;
		
	}
	
	/**
	 * This Method checks if there is available another building of this model(buildingModel)
	 */
	public bool haveEnoughBuildingAmount(ICommonModel commonModel)
	{
		int maxAmount = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel,_buildingManager.getMainBaseLevel());
		// The +1 asks whether one more building fits. For example, with a max of 3, having 2 built
		// returns true and having 3 built returns false.
		if( maxAmount >= _buildingManager.getAmountBuilt(commonModel.getTID())+1)
		{
			return true;
		}
		return false;
	}
	
	/**
	 * This method checks if the user have availavble Builders to  spend 
	 */
	
	public bool thereAreFreeBuilder()
	{
		bool thereIsFree = _buildingManager.getWorkersManager().hasFreeBuilder();
		return thereIsFree; 
	}
	
	/**
	 * This method checks if a unit have an available level
	 */
	
	public bool haveEnoughUnitLevel()
	{
		return true;
	}
	
	public int getNextTownHallLevelforBuildMore(ICommonModel commonModel)
	{
		int thLevel      = _buildingManager.getMainBaseLevel();
	
		int amountMax    = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, thLevel);
		int amouMaxAsked = amountMax;
		
		// The highest town hall level is read from the level 1 town hall model.
		ICommonModel  thM = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 1);
		int maxTHLevel    = thM.getLastLevel().getLevel();
		
		// Steps up through town hall levels until the allowed count rises. For example, TH 3
		// allowing 2 and TH 5 allowing 3 returns 5.
		for (int i = thLevel; amouMaxAsked <= amountMax && i < maxTHLevel; i++) 
		{
			thLevel++;
			amouMaxAsked = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel,thLevel);
		}
		
		// A result of 0 means no town hall level up to the maximum allows more buildings.
		if(amouMaxAsked == amountMax && thLevel == maxTHLevel)
		{
			thLevel = 0;
		}

		return thLevel;
	}
	
	public int getMaxAmountOfBuildingByTownHallLevel(ICommonModel commonModel, int townHallLevel)
	{
		int amountMax       = 0;
		amountMax = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel,townHallLevel);

		return amountMax;
	}

	public int getMaxAmountOfBuilding(ICommonModel commonModel)
	{
		int amountMax = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel,_buildingManager.getMainBaseLevel());
		return amountMax;
	}
		
	public int getLevelRequiredToUnit(TID tid,int level)
	{
		return BaseModel<UnitModel>.getByTID(tid,level).BuildingUnlockLevel;
	}

	public int getTownHallLevelRequired(TID tidBuilding, int level)
	{
			return BaseModel<BuildingModel>.getByTID(tidBuilding,level).TownHallLevel;
	}
	
	public bool canBuildUnit(TID tid,int unitLevel,int buildingLevel)
	{
		int requirement = BaseModel<UnitModel>.getByTID(tid,unitLevel).BuildingUnlockLevel;
		return (requirement <= buildingLevel);
	}
	
	public bool canBuildSpell(TID tid,int buildingLevel)
	{
		int researchLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
		// The requirement is taken at the player's current research level for this spell.
		int requirement = BaseModel<SpellModel>.getByTID(tid, researchLvl).SpellHouseLevel;	
		return (requirement <= buildingLevel);
	}

	public bool canRemoveEntityForestFull(BattleMapGameEntity battleMapEntity)
	{
		bool canRemove = true;

		// Only forest TIDs are cast to EnvironmentEntity. Every other entity is always removable.
		if (battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_1 
		    || battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_2 
		    || battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_3) {
			EnvironmentEntity envEnt = (EnvironmentEntity)battleMapEntity;
			// A forest in the Middle state cannot be removed.
			canRemove = !(envEnt.entityState == EntityProcessor.EntityState.Middle);
		} 

		return canRemove;
	}

	public bool canRemoveEntityForestTHLevel(BattleMapGameEntity battleMapEntity, int townHallLevel)
	{
		bool canRemove = true;

		if (battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_1 
			|| battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_2 
			|| battleMapEntity.getCommonModel ().getTID() == TID.TID_ENV_FOREST_3) {
			EnvironmentEntity envEnt = (EnvironmentEntity)battleMapEntity;
			canRemove = envEnt.envModel.TownHallLevel <= townHallLevel;
		} 

		return canRemove;
	}
		
}
