/*
 * Tracks one battle's progress and republishes it as C# events for listeners. It follows the
 * countdown timer, destroyed-HP percentage, stars, stolen resources, chests and mana. The
 * constructor subscribes to static BattleMapGameEntity and SceneManager events, and those
 * subscriptions last until clear() is called. The expected order is: construct, setAttackItems and
 * setUnitsInBattleCount, then update every frame. The first countdown reaching zero starts the
 * battle, the second ends it. A battle can also end early when all counted buildings are destroyed
 * or all attacking units have died.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BattleController
{
	/// <summary>
	/// Static flag shared across instances; startTheBattle sets it and only clear() resets it.
	/// </summary>
	public static bool BATTLE_STARTED = false;
	
	/// EVENTS
	public event StarsChanged OnTotalStarsChanged;
	public event StarsChanged OnCurStarsChanged;
	public event HeroXPChanged OnCurHeroXPChanged;
	public event HeroXPChanged OnTotalHeroXPChanged;
	public event CurStarsEqualTotal OnCurStarsEqualTotalStars;
	public event CurPercentageDestroyedChanged OnCurPercentageDestroyedChanged;
	public event TimeChanged OnTimeChanged;
	public event TreasureCollected OnCurTreasureCollected;
	public event NumTreasuresChanged OnCurNumTreasuresChanged;
	public event NumTreasuresChanged OnTotalNumTreasuresChanged;
	public event VictoryChanged OnVictoryChanged;
	public event AllBuildingsDestroyed OnAllBuildingsDestroyed;
	public event CurResourceChanged OnCurResourceChanged;
	public event TotalResourceChanged OnTotResourceChanged;
	public event AllUnitSpawedDied OnAllUnitSpawedDied;
	public event Battle OnEndBattle;
	public event Battle OnPostEndBattle;
	public event Battle OnStartBattle;

	#region Protected functions to call delegates
	protected void onCurPercentageDestroyedChanged(float newPercentage)
	{
		if (OnCurPercentageDestroyedChanged != null)
		{
			OnCurPercentageDestroyedChanged(newPercentage);
		}		
	}

	protected void onCurTreasureCollected(TID tid, int level)
	{
		if (OnCurTreasureCollected != null)
		{
			OnCurTreasureCollected(tid, level);
		}		
	}

	protected void onCurNumTreasuresChanged(ChestModel chestModel, int nTreasures)
	{
		if (OnCurNumTreasuresChanged != null)
		{
			OnCurNumTreasuresChanged(chestModel, nTreasures);
		}
	}

	protected void onTotalNumTreasuresChanged(ChestModel chestModel, int nTreasures)
	{
		if (OnTotalNumTreasuresChanged != null)
		{
			OnTotalNumTreasuresChanged(chestModel, nTreasures);
		}
	}

	/// <summary>
	/// Every OnEndBattle listener runs before any OnPostEndBattle listener.
	/// </summary>
	protected void onEndBattle()
	{
		if (OnEndBattle != null)
		{
			OnEndBattle();	
		}
		
		if (OnPostEndBattle != null)
		{
			OnPostEndBattle();
		}
	}

	/// <summary>
	/// Replays the current state to listeners with a star delta of 0, so listeners attached late
	/// can draw the full state. The resource loop casts indices 0 to 7 to EResource.
	/// </summary>
	private void triggerAllVisualEvents()
	{
		if (OnTimeChanged != null)
		{
			OnTimeChanged(battleInfo.getCurSec());
		}
		
		if (OnTotalStarsChanged != null)
		{
			OnTotalStarsChanged(battleInfo.getTotalStars(), 0);
		}
		
		if (OnCurStarsChanged != null)
		{
			OnCurStarsChanged(battleInfo.getCurStars(), 0);
		}
		
		if (OnCurHeroXPChanged != null)
		{
			OnCurHeroXPChanged(battleInfo.getCurHeroXP());
		}
		
		if (OnTotalHeroXPChanged != null)
		{
			OnTotalHeroXPChanged(battleInfo.getTotalHeroXP());
		}
		
		EResource resourceTID;
		for (int i = 0; i < 8; i++)
		{
			resourceTID = (EResource)i;
			
			if (OnCurResourceChanged != null)
			{
				OnCurResourceChanged(resourceTID, battleInfo.getCurResourceReward(resourceTID));
			}
			
			if (OnTotResourceChanged != null)
			{
				OnTotResourceChanged(resourceTID, battleInfo.getTotalResourceReward(resourceTID));
			}
		}
		
		IDictionary<ChestModel, int> dict = battleInfo.getCurTreasures();
		foreach (ChestModel key in dict.Keys)
		{
			int nTreasures = dict[key];
			onCurNumTreasuresChanged(key, nTreasures);
		}
		
		IDictionary<ChestModel, int> dict2 = battleInfo.getTotalTreasures();
		foreach (ChestModel key in dict2.Keys)
		{
			int nTreasures = dict2[key];
			onTotalNumTreasuresChanged(key, nTreasures);
		}
		
		if (OnVictoryChanged != null)
		{
			OnVictoryChanged(battleInfo.isVictory());
		}
	}
	#endregion

	/// <summary>
	/// The PreBattle effect is skipped when the scene manager reports a scout visit.
	/// </summary>
	public BattleController(BattleInfo battleInfo, IStarsBehaviour starsBehavior)
	{
		this.battleInfo = battleInfo;
		this.starsBehavior = starsBehavior;
		
		battleEffects = new BattleEffectController(); 

		// These static subscriptions keep this instance reachable and receiving events until
		// clear() removes them.
		BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawnHandler;
		BattleMapGameEntity.BuildingTakeHitPointsEvent += onBuildingTakeHitPointsHandler;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
		BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
		
		if (!Singleton<SceneManager>.Instance.isScout ()) {
						
			Singleton<BattleMap>.Instance.addEffectAndPlay ("PreBattle", 0, 0, 0, 0, 0);
		}

	}

	/// <summary>
	/// timer carries the fraction of a second left; each time it drops to zero or below, one second
	/// is removed from curSec. For example, with timer 0.1 and dt 0.25, timer becomes -0.15 and
	/// then 0.85, and curSec falls by one. At most one second is removed per call, whatever the
	/// size of dt.
	/// </summary>
	public void update(float dt)
	{
		if (!battleEnded)
		{
			timer -= dt;		
			if (timer <= 0)
			{
				timer += 1;
				int newTime = battleInfo.getCurSec() - 1;
				battleInfo.setCurSec(newTime);
                
				// The same zero reaches two different paths: the pre-battle countdown starts the
				// battle, and the battle countdown ends it.
				if (newTime <= 0)
				{
					if (battleStarted)
					{
						endTheBattle();
					} 
					else
					{
                        startTheBattle();
						newTime = battleInfo.getCurSec(); //Aqui debido al startTheBattle a veces coge el tiempo 0 para el pintado.
					}
				}
				
				if (OnTimeChanged != null)
				{
					OnTimeChanged(newTime);
				}
			}
			// Counts only frames before the battle ends.
			++frameCount;
		}
	}

	/// <summary>
	/// Walls and army camps are left out of the HP total and the building count, so they never
	/// affect the destroyed percentage or the all-destroyed check.
	/// </summary>
	protected void onBuildingSpawnHandler(Building building)
	{
		TID tid = building.buildingModel.TID;
		if (takeAccountPercentageDestroyedAndHP(tid))
		{
			_totalHP += building.buildingModel.Hitpoints;
			nBuildings++;
		}
		
		int totalStarsAdded = starsBehavior.incTotalStars(building);
		
		if (totalStarsAdded > 0) // Nos aseguramos de que este edificio añade estrellas
		{
			int totalStars = battleInfo.getTotalStars();
			
			if (OnTotalStarsChanged != null)
			{
				OnTotalStarsChanged(totalStars, totalStarsAdded);
			}		
		}

		string chestJsonName = building.buildingModel.ChestStolen;
		if (!string.IsNullOrEmpty(chestJsonName))
		{
			ChestModel chestModel = BaseModel<ChestModel>.FindByName(chestJsonName, building.buildingModel.ChestStolenLvl);
			battleInfo.addTotalChest(chestModel);
			onTotalNumTreasuresChanged(chestModel, battleInfo.getTotalTreasures()[chestModel]);
		}

		// Any building with a resource TID is cast to BuildingResource here.
		if (building.getCommonModel().getTID().isAnyResource())
		{
			BuildingResource buildResource = (BuildingResource)building;
			buildResource.addToCollector(0, true);
		}
	}

	/// <summary>
	/// Loot taken by the last hit is added to the running reward. The steal effect plays only when
	/// that amount is positive, but the reward event fires even for zero.
	/// </summary>
	protected void onBuildingTakeHitPointsHandler(Building building)
	{
		if (building is BuildingResource)
		{
			BuildingResource buildResource = (BuildingResource)building;
			int curResourceStolen = buildResource.getStolenLastHit();			
			EResource curTIDResource = buildResource.getResource();
			
			if (curResourceStolen > 0)
			{
				Singleton<BattleMap>.Instance.addEffectAndPlay(buildResource.resourceModel.StealEffect, 0, 0, 0, 0, 0);
			}
			
			battleInfo.addCurResourceReward(curTIDResource, curResourceStolen);
			if (OnCurResourceChanged != null)
			{
				OnCurResourceChanged(curTIDResource, battleInfo.getCurResourceReward(curTIDResource));
			}
		}
	}
	
	/// <summary>
	/// The percentage is a ratio of floats, for example 300 of 1200 HP destroyed gives 0.25.
	/// incCurStars receives that ratio on every destruction, walls included. Whenever the star
	/// behaviour reports a change, the battle is marked as a victory.
	/// </summary>
	protected void onBuildingDestroyed(Building building)
	{
		TID tid = building.buildingModel.TID;
		if (takeAccountPercentageDestroyedAndHP(tid))
		{
			_curHPDestroyed += building.buildingModel.Hitpoints;
			battleInfo.setCurPercentageDestroyed(_curHPDestroyed / _totalHP);
			onCurPercentageDestroyedChanged(_curHPDestroyed / _totalHP);
		}
		
		int curStars = battleInfo.getCurStars();
		bool somethingChanged = starsBehavior.incCurStars(_curHPDestroyed / _totalHP);

		if (somethingChanged)
		{	
			battleInfo.setVictory(true);
			if (OnVictoryChanged != null)
			{
				OnVictoryChanged(true);
			}

			int newCurStars = battleInfo.getCurStars();
			int totalStars = battleInfo.getTotalStars();
			if (OnCurStarsChanged != null)
			{
				// The second argument is the number of stars gained by this destruction.
				OnCurStarsChanged(newCurStars, newCurStars - curStars);
			}

			if (newCurStars == totalStars && OnCurStarsEqualTotalStars != null)
			{
				OnCurStarsEqualTotalStars();
			}
		}
		
		if (building.buildingModel.MaxManaStolen > 0)
		{
			/** We move the gathered mana to the attackItems*/
			attackItems.addMana(building.buildingModel.MaxManaStolen);
			_manaStolen += building.buildingModel.MaxManaStolen;
			ResourceModel resourceModel = BaseModel<ResourceModel>.getByTID(TID.TID_MANA);
			Singleton<BattleMap>.Instance.addEffectAndPlay(resourceModel.StealEffect, 0, 0, 0, 0, 0);
		}

		// Loot still held by the building at destruction is credited now. For example, 500
		// stealable with 380 already taken adds 120.
		if (building.getCommonModel().getTID().isAnyResource())
		{
			BuildingResource buildResource = building as BuildingResource;
			
			if (buildResource.getLootyCanBeStolen() != buildResource.getTotalAcumulativeLooty())
			{
				int resourceToExtract = Mathf.CeilToInt((float)(buildResource.getLootyCanBeStolen() - buildResource.getTotalAcumulativeLooty()));
				battleInfo.addCurResourceReward(buildResource.getResource(), resourceToExtract);
				if (OnCurResourceChanged != null)
				{
					OnCurResourceChanged(buildResource.getResource(), battleInfo.getCurResourceReward(buildResource.getResource()));
				}
			}
		}
		
		string chestJsonName = building.buildingModel.ChestStolen;
		if (!string.IsNullOrEmpty(chestJsonName))
		{
			ChestModel chestModel = BaseModel<ChestModel>.FindByName(chestJsonName, building.buildingModel.ChestStolenLvl);
			battleInfo.collectChest(chestModel);
			onCurNumTreasuresChanged(chestModel, battleInfo.getCurTreasures()[chestModel]);
		}

		// The decrement only runs for counted building types because && short-circuits. Reaching
		// zero ends the battle at once.
		if (takeAccountPercentageDestroyedAndHP(tid) && --nBuildings <= 0)
		{
			if (OnAllBuildingsDestroyed != null)
			{
				OnAllBuildingsDestroyed();
			}
			endTheBattle();
		}

		// Checked on every destruction, so it fires once the remaining counted buildings equal the
		// number ignored by defenses.
		if (nBuildings == Singleton<BattleMap>.Instance.getBuildingIgnoredAmount())
		{
			Singleton<BattleMap>.Instance.makeAllBuildingsDetectable(); // Making all the ignored buildings detectable by the defense buildings.
		}
	}

	protected virtual void onUnitSpawnHandler(Unit unit)
	{
	}

	protected virtual void onSpellSpawnHandler(Spell spell)
	{
	}

	/// <summary>
	/// The order matters: battle time is reset before the deterministic random is seeded from it.
	/// Path, action and animator state are reset before the countdown restarts. timer is set to 0,
	/// so the next update immediately removes one second from the new total.
	/// </summary>
	public void startTheBattle()
	{
        BATTLE_STARTED = true;
		battleStarted = true;
		SingletonEntity<GlobalTimePlanner>.Instance.resetBattleTime();
		
		Singleton<BattleMap>.Instance.getPathManager().reset();

		Singleton<Cocos2D.CCActionManager>.Instance.reset();
		
		IList<Building> buildings = Singleton<BattleMap>.Instance.getDefenderTeam().getBuildings();
		if (buildings != null)
		{
			for (int i = 0; i < buildings.Count; ++i)
			{
				// Only buildings that are DefenseBuilding instances have their regulators reset;
				// other buildings are skipped.
				DefenseBuilding b = buildings[i] as DefenseBuilding;
				if (b != null)
				{
					b.resetRegulators();
				}
			}
		}
		
		IList<Unit> units = Singleton<BattleMap>.Instance.getDefenderTeam().getUnits();
		if (units != null)
		{
			for (int i = 0; i < units.Count; ++i)
			{
				Unit u = units[i];
				if (u != null)
				{
					u.resetRegulators();
				}
			}
		}
		
		units = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
		if (units != null)
		{
			for (int i = 0; i < units.Count; ++i)
			{
				Unit u = units[i];
				if (u != null)
				{					
					u.resetRegulators();
				}
			}
		}
		
		Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().resetAnimatorsTime();
		
		Utils.initDeterministicRandom((int)SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec());
		
		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("PreBattle", 2);
		Singleton<BattleMap>.Instance.addEffectAndPlay("Battle", 0, 0, 0, 0, 0);
		
		battleInfo.setCurSec(battleInfo.getTotalSec());
		timer = 0f;
		
		if (OnStartBattle != null)
		{
			OnStartBattle();
		}
	}

	/// <summary>
	/// Guarded by battleEnded, so the building, unit and projectile paths can all call it and only
	/// the first call has any effect.
	/// </summary>
	public void endTheBattle()
	{
		if (battleEnded) //Double safety check
		{
			return;
		}
		battleEnded = true;
		
		Singleton<BattleMap>.Instance.clearSpells();


		/** We want to add the extra rewards for pve maps: gold, food and stones*/
		
		int nStars = battleInfo.getCurStars();
		// Extra per-star loot for gold, food and stones comes from the battle level and the stars
		// earned at this moment.
		int lvlBuilding = battleInfo.getLevel();
		int curResourceReward = PVEResourceLootPerStarModel.getResourceLootTotal(lvlBuilding, EResource.GOLD, nStars);
		battleInfo.addCurExtraLootPerStarReward(EResource.GOLD, curResourceReward);
		
		curResourceReward = PVEResourceLootPerStarModel.getResourceLootTotal(lvlBuilding, EResource.FOOD, nStars);
		battleInfo.addCurExtraLootPerStarReward(EResource.FOOD, curResourceReward);
		
		curResourceReward = PVEResourceLootPerStarModel.getResourceLootTotal(lvlBuilding, EResource.STONES, nStars);
		battleInfo.addCurExtraLootPerStarReward(EResource.STONES, curResourceReward);
		
		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("PreBattle", 1);
		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("Battle", 1);
		onEndBattle();
	}

	private void endTheBattleDelayed()
	{
	}

	/// <summary>
	/// _currentUnits counts attacker deaths, not live units, and units created by spells are left
	/// out. When the count reaches _totalUnits and projectiles are still in flight, the end waits
	/// for the last one. OnAllUnitSpawedDied fires in both cases.
	/// </summary>
	protected void onUnitDiedHandler(Unit unit)
	{
		if (unit.getTeamAction() == TeamAction.attack && !unit.unitModel.isUnitFromSpell()) // Without this comprobation spell units will count
		{   
			++_currentUnits;
		
			if (_currentUnits >= _totalUnits)
			{
				if (Singleton<BattleMap>.Instance.getProjectiles().Count > 0) //  los proyectiles lo hacen tarde
				{
					BattleMapGameEntity.ProjectileDied += onProjectileDied;
				} 
				else
				{
					endTheBattle();
				}
			
				if (OnAllUnitSpawedDied != null)
				{
					OnAllUnitSpawedDied();
				}
			}
		}
	}

	/// <summary>
	/// Treats a projectile list holding exactly one entry as meaning the reported projectile is the
	/// last one. The handler stays subscribed until clear(), and the guard in endTheBattle absorbs
	/// repeated calls.
	/// </summary>
	private void onProjectileDied(Projectile p)
	{
		if (Singleton<BattleMap>.Instance.getProjectiles().Count == 1)
		{	
			endTheBattle();
		}
	}
	
	/// <summary>
	/// Runs its body only once per controller. It sums the possible loot of every resource building
	/// into the total rewards before replaying all state to listeners.
	/// </summary>
	protected void onBattleMapLoaded()
	{
		if (battleMapInfoCached)
		{
			return;
		}
		
		IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
		for (int i = 0; i < buildings.Count; ++i)
		{
			if (buildings[i].buildingModel.TID.isAnyResource())
			{
				BuildingResource build = (BuildingResource)buildings[i];
				battleInfo.addTotalResourceReward(build.getResource(), build.getPosibleLooty());
			}
		}
		
		triggerAllVisualEvents();
		battleMapInfoCached = true;
	}

	/// <summary>
	/// Removes every subscription made here, including ProjectileDied. Removing a handler that was
	/// never added is a no-op for C# events.
	/// </summary>
	public void clear ()
	{
		BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawnHandler;
		BattleMapGameEntity.BuildingTakeHitPointsEvent -= onBuildingTakeHitPointsHandler;
		BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
		BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
		BattleMapGameEntity.ProjectileDied -= onProjectileDied;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;

		if (attackItems != null)
		{
			attackItems.clear();
		}

		battleEffects.clear ();
        
        BATTLE_STARTED = false;
	}

	public BattleInfo getBattleInfo()
	{
		return battleInfo;
	}
	
	/// <summary>
	/// Walls and army camps are excluded from the destroyed percentage, the HP total and the
	/// remaining-building count.
	/// </summary>
	private bool takeAccountPercentageDestroyedAndHP(TID tid)
	{
		return (tid != TID.TID_BUILDING_WALL && tid != TID.TID_BUILDING_ARMY_CAMP);
	}

	public int getManaStolenOnBattle()
	{
		return _manaStolen;
	}

	public bool isBattleEnded()
	{
		return battleEnded;
	}
	
	public bool isBattleStarted()
	{
		return battleStarted;
	}
	
	public AttackItems getAttackItems()
	{
		return attackItems;
	}

	
	public void setAttackItems(AttackItems atckItems)
	{
		attackItems = atckItems;
	}

	/// <summary>
	/// Resets the death counter to 0 and sets the threshold that onUnitDiedHandler compares
	/// against.
	/// </summary>
	public void setUnitsInBattleCount(int curUnits, int totalUnits)
	{
		_currentUnits = 0;
		_totalUnits = totalUnits;
	}
	
	public int getFrameCount()
	{
		return frameCount;
	}
	#region Atributos
	protected BattleInfo battleInfo;
	protected IStarsBehaviour starsBehavior;
	protected AttackItems attackItems;
	
	private float timer; // Se usa para calcular el tiempo de batalla. 
	private int nBuildings; // Counter for  number of buildings in the battle
	public float _curHPDestroyed; // Counter for the amount of destroyed HP
	public float _totalHP; // This is used for calculate totalPercentage.
	public float _totalUnits; // This is used for calculate if all units has died.
	public float _currentUnits; // This is used for calculate if all units has died.
	
	private int _manaStolen;
	
					
	private bool battleMapInfoCached;
	private bool isPve;
	private bool battleEnded;
	private bool battleStarted;
	private bool waitingForLastProjectile;
	private BattleEffectController battleEffects;
	
	//Only for profiling:
	private int frameCount;
	#endregion
}
