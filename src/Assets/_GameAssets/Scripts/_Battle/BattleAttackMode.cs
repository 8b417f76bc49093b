/*
 * Drives a live attack battle against a big-map node on top of the scout-mode setup. The
 * constructor subscribes to controller, battle-entity, scene and data-loading events and caches
 * the attacking army's move info for the current scene. During the fight, the handlers turn stars,
 * loot, destroyed buildings, kills, spawned units and cast spells into trigger-system actions, and
 * outside the tutorial they also send spawn, spell and start commands to the server. When the
 * controller ends the battle, endBattle sends an analytics event, marks the spent army as dead,
 * sends it home and posts a JSON end-of-battle report. onGameClose removes most of the
 * subscriptions.
 */
using UnityEngine;
using GarnoVik.Replay;
using SimpleJSON;
using TPSystem;
using TPSystem.TPTower;
using PelriTor.Framework.TriggerSys;

using System;
using System.Text;

public class BattleAttackMode: BattleScoutMode
{
	/// <summary>
	/// Difference between the current attack-item mana and the mana held before the battle; only
	/// updateMana writes it.
	/// </summary>
	private int manaBattleDiff;
	/// <summary>
	/// Move info of the main player's army unit for the current battle scene; the dead-army results
	/// are written into it after the battle.
	/// </summary>
	private BigMapUnitMoveInfo attackUnitMoveInfo; 
	/// <summary>
	/// Makes sure the quest-target trigger fires at most once per battle; startBattle clears it.
	/// </summary>
	private bool questNotifyOnce;
	private GarnoVikTriggerSys triggerSys;
	private bool isPve;
	
	protected Point origin;
	protected Point dest;
	
	/// <summary>
	/// The BattleMapGameEntity events are static, so these handlers stay attached beyond this
	/// instance until onGameClose removes them. The cast to BigMapUnitMoveInfo expects a move of
	/// the army unit type for this player and scene to exist; origin and dest are read from it
	/// here.
	/// </summary>
	public BattleAttackMode(BattleManager attackM): base(attackM)
	{
		battleCtrl.OnCurStarsChanged += onCurStarsChanged;
		battleCtrl.OnStartBattle += startBattle;
		BattleMapGameEntity.BuildingTakeHitPointsEvent += onBuildingTakeHitPointsHandler;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;

		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
		isPve = nodeInfo.model.isPVE();
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded+= onBattleMapSceneWasLoaded;
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onBigMapStartLoading;
		
		triggerSys = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();
		
		string curSceneID = Singleton<SceneManager>.Instance.getCurScenePlayerID();
		string myPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		
		attackUnitMoveInfo = (BigMapUnitMoveInfo)Singleton<BigMap>.Instance.getMoveController().getMoveInfo(myPlayerID, curSceneID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);	        	
		
		origin = attackUnitMoveInfo.origin;
		dest = attackUnitMoveInfo.dest;
	}
	
	/// <summary>
	/// Outside the tutorial, asks the server to update the defending player's node with its map
	/// cell and an "ua" time 240 seconds from now. For example, with nowSec 1000.7 the sum 1240.7
	/// is cast to int and sent as "1240". Spawn, death and spell handlers are attached only once
	/// the battle scene exists, and the unit count is loaded from the attack items.
	/// </summary>
	private void onBattleMapSceneWasLoaded()
	{		
		if(!Singleton<GameInfo>.Instance.playingTutorial)
		{
			Point assignedCell = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
			
			JSONNode entToUpt = JSONNode.Parse("{}").AsObject;
			entToUpt["i"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
			entToUpt["m"]["x"] = assignedCell.x.ToString();
			entToUpt["m"]["y"] = assignedCell.y.ToString();
			entToUpt["n"]["ua"] = ((int)(SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 240d)).ToString();
					
			GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.NodeUpdate, entToUpt.ToString() );
		}		
		
		BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
		BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;
		
		loadUnitInBattleCount();
	}	
	
	/// <summary>
	/// Reacts only when stars rise after the battle has started. Trigger 32 is sent once per battle
	/// for a quest-target node, and trigger 16 is sent on every rise with the number of stars
	/// gained.
	/// </summary>
	private void onCurStarsChanged(int curStars, int incremented)
	{
		if(battleCtrl.isBattleStarted() && incremented >= 1)
		{			
			bool isAQuestTarget = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().isNodeATargetOfQuestSys(nodeInfo);
						
			if(isAQuestTarget && !questNotifyOnce)
			{
				questNotifyOnce = true;
				triggerSys.trigger(32, nodeInfo.model.Name, nodeInfo.model.Level, 1);
			}
			
			triggerSys.trigger(16, nodeInfo.model.Name, nodeInfo.model.Level, incremented);
		}
	}
	
	/// <summary>
	/// Only resource buildings are handled, and only when the last hit stole something. Gold and
	/// food map to their steal actions. Any other resource type leaves tAct as none, so no trigger
	/// is sent.
	/// </summary>
	private void onBuildingTakeHitPointsHandler(Building building)
	{		
		if(building.buildingModel.TID.isAnyResource())
		{
			BuildingResource resource = (BuildingResource)building;
			int loot = resource.getStolenLastHit();
		
			if(loot > 0)
			{
				TAction tAct = TAction.none;
			
				switch(resource.resourceModel.TID)
				{
					case TID.TID_GOLD:
						tAct = TAction.steal_gold;
						break;
					
					case TID.TID_FOOD:
						tAct = TAction.steal_food;
						break;
				}
			
				if(tAct != TAction.none)
				{
					triggerSys.trigger((int)tAct, nodeInfo.model.Name, nodeInfo.model.Level, loot);
				}
			}			
		}			
	}
	
	/// <summary>
	/// Every destroyed building except walls counts toward the destroy-structure trigger.
	/// </summary>
	private void onBuildingDestroyed(Building building)
	{
		if(building.buildingModel.TID != TID.TID_BUILDING_WALL)
		{
			triggerSys.trigger((int)TAction.destroy_structure, nodeInfo.model.Name, nodeInfo.model.Level, 1);
		}
	}
	
	/// <summary>
	/// Only deaths on the defending team count as enemy kills.
	/// </summary>
	private void onUnitDiedHandler(Unit unit)
	{
		if(unit.getTeamAction() == TeamAction.defender)
		{
			triggerSys.trigger((int)TAction.enemy_units_killed, nodeInfo.model.Name, nodeInfo.model.Level, 1);
		}		
	}
	
	/// <summary>
	/// Each spawned unit counts once as used and adds its housing space to the space-used trigger.
	/// Units created by a spell still reach these triggers but are not sent to the server, and
	/// nothing is sent during the tutorial.
	/// </summary>
	private void onUnitSpawnHandler(Unit unit)
	{
		triggerSys.trigger((int)TAction.unit_used, unit.unitModel.Name, unit.unitModel.Level, 1);
		triggerSys.trigger((int)TAction.unit_space_used, "", -1, unit.unitModel.HousingSpace);
		
		if(!Singleton<GameInfo>.Instance.playingTutorial && !unit.unitModel.isUnitFromSpell())
		{
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.SpawnUnit, new string[]{
				unit.unitModel.TID.ToStringAsInt(),
				unit.unitModel.Level.ToString(),
				unit.cell.x.ToString(),
				unit.cell.y.ToString()
			});
		}
	}
	
	/// <summary>
	/// Each cast adds one to the spell-used trigger and its mana cost to the spell-space trigger.
	/// Outside the tutorial it also reports the spell type, level and cell to the server.
	/// </summary>
	private void onSpellSpawnHandler(Spell spell)
	{
		triggerSys.trigger((int)TAction.spell_used, spell.spellModel.Name, spell.spellModel.Level, 1);
		triggerSys.trigger((int)TAction.spell_space_used, "", -1, spell.spellModel.ManaCost);
		
		if(!Singleton<GameInfo>.Instance.playingTutorial)
		{
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.CastSpell, new string[]{
				spell.spellModel.TID.ToStringAsInt(),
				spell.spellModel.Level.ToString(),
				spell.cell.x.ToString(),
				spell.cell.y.ToString()
			});
		}
	}
	
	/// <summary>
	/// Resets the once-per-battle quest flag so each new battle can notify again.
	/// </summary>
	private void startBattle()
	{		
		questNotifyOnce = false;
		
		if(!Singleton<GameInfo>.Instance.playingTutorial)
		{
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.StartBattle, new String[]{ nodeInfo.ID.ToString() });			
		}
	}	
	
	/// <summary>
	/// The base call runs first. Then analytics, the big-map report and the scout recall run in
	/// that order, and the recall is skipped in the tutorial. The percentage is scaled by 100 and
	/// rounded, so a value of 0.456 becomes 46.
	/// </summary>
	protected override void endBattle()
	{		
		base.endBattle();
		
		int percDestroyed = Mathf.RoundToInt( battleCtrl.getBattleInfo().getCurPercentageDestroyed() * 100);
		string battleMode = string.Empty;
		
		// Node types not listed here leave battleMode as an empty string in the event.
		switch(nodeInfo.model.TID)
		{
		   case TID.TID_BIG_MAP_NODE_PVP: 
			   battleMode = "pvp"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_GOLD_A: 
			   battleMode = "pve_gold"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_FOOD_A: 
			   battleMode = "pve_food"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A: 
			   battleMode = "pve_goldfood"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_CHEST_A: 
			   battleMode = "pve_chest"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_BOSS_A: 
			   battleMode = "pve_boss"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_FOOD_MINE_A: 
			   battleMode = "pve_food_mine"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A: 
			   battleMode = "pve_gold_mine"; break;
		   case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A: 
			   battleMode = "pve_goldfood_mine"; break;
		   default: 
			   break;		   
		}
		
		int playerLevel = battleCtrl.getBattleInfo().getLevel();
		// Counts spawned units from unit and squad items only, so spell items do not add to it.
		int sendedUnities = 0;
		
		System.Collections.Generic.IList<AttackItem> aItemList = attackM.getAttackItems().getItems();
		for(int i=0; i < aItemList.Count; i++)
		{
			TID aItemTID = aItemList[i].getAttackItemTID();
			if(aItemTID == TID.TID_ATTACK_ITEM_UNIT || aItemTID == TID.TID_ATTACK_ITEM_SQUAD)
			{
				int unitsInItem = aItemList[i].getSpawnCount();
								
				sendedUnities += unitsInItem;
			}
		}
						
		// Remaining mana is capped at the player's maximum mana. Used mana is the mana before the
		// battle minus what remains net of stolen mana. For example, with 50 before, 20 remaining
		// and 5 stolen, it is 50 - (20 - 5) = 35.
		int remainingMana = UnityEngine.Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
		int usedMana = (Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().getManaBeforeBattle() - (remainingMana - battleCtrl.getManaStolenOnBattle()));
		
		int goldLooted = battleCtrl.getBattleInfo().getCurResourceReward(EResource.GOLD);
        int foodLooted = battleCtrl.getBattleInfo().getCurResourceReward(EResource.FOOD);         		
		
		CustomEventsSystem.sendEvent_end_battle(percDestroyed, battleMode, playerLevel,sendedUnities, usedMana, goldLooted, foodLooted ); 

		generateBigMapBattleInfo();
		
		if(!Singleton<GameInfo>.Instance.playingTutorial)
			checkDestroyedNode();
	}	
	
	/// <summary>
	/// Builds the end-of-battle state: marks spent units dead, recalls the army and, outside the
	/// tutorial, updates crowns and leagues and sends the EndBattle report to the server.
	/// </summary>
	private void generateBigMapBattleInfo()
	{
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		BattleInfo battleInfo = battleCtrl.getBattleInfo();
		
		int lootedG = battleInfo.getCurResourceReward(EResource.GOLD);
        int lootedF = battleInfo.getCurResourceReward(EResource.FOOD);
		int lootedS = battleInfo.getCurResourceReward(EResource.STONES);
		
		int plusG = battleInfo.getCurExtraLootPerStarReward(EResource.GOLD);
        int plusF = battleInfo.getCurExtraLootPerStarReward(EResource.FOOD);
		int plusS = battleInfo.getCurExtraLootPerStarReward(EResource.STONES);
		
		int stars = battleInfo.getCurStars();
		
		System.Collections.Generic.IDictionary<ChestModel, int> treasures = battleInfo.getCurTreasures();
		
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		AttackItems attackItems = attackM.getAttackItems();
		
		System.Collections.Generic.IList<AttackItem> aItemList = attackItems.getItems();
		// Any unit or squad item with a nonzero spawn count is treated as lost. Units are added to
		// armyDead, which is created lazily, while any spawned squad only sets supportArmyDead.
		for(int i=0; i < aItemList.Count; i++)
		{
			AttackItem aItem = aItemList[i];
			
			switch(aItem.getAttackItemTID())
			{
			case TID.TID_ATTACK_ITEM_UNIT: 	
			case TID.TID_ATTACK_ITEM_SQUAD:
				bool itIsUnit = aItem.getAttackItemTID() == TID.TID_ATTACK_ITEM_UNIT;
				int unitsInItem = aItem.getSpawnCount();
				
				if(unitsInItem == 0)
					break;
				
				if(itIsUnit)
				{
					if(attackUnitMoveInfo.armyDead == null)
						attackUnitMoveInfo.armyDead = new UnitProfiles();
					
					attackUnitMoveInfo.armyDead.addUnits(aItem.getTID(), aItem.getLevel(), unitsInItem);
				}
				else
				{
					attackUnitMoveInfo.supportArmyDead = true;
				}							
				break;
			}
		}
		MovableItem kk = null;
		// Sends the army back to the player's base. When the call reports an immediate send, kk is
		// expected to be set by ref, and updating it with zero time applies the move at once.
		bool sendInmediate = attackSys.sendUnitMoveToMyBase(ref kk,BigMapMoveInfo.Action.SendInmediate,BigMapMoveInfo.Action.MoveRecall);
		if(sendInmediate)
			kk.update(0f);
		
		// In the tutorial the army is still recalled, but crowns, leagues and the server report
		// are skipped.
		if(Singleton<GameInfo>.Instance.playingTutorial)
			return;

		int crownsAtStakeMax = battleInfo.getAtkWinCrownsMax();       
        int playerCrowns = mainPlayer.getPlayerInfo().getCrowns();
        int enemyCrowns = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getCrowns();
               
        int crownsAfterBattle = 0;
        int crownsAfterNextTierAttack = 0;
        BattleUtils.calculateCrownsAfterBattle(nodeInfo.model, playerCrowns, enemyCrowns, stars,
            out crownsAfterBattle, out crownsAfterNextTierAttack);
        
        // The crown trigger fires only on a gain and gets the difference, for example 130 - 120 =
        // 10.
        if(crownsAfterBattle > playerCrowns)
        {
        	triggerSys.trigger((int)TAction.crowns_obtention, "", -1, crownsAfterBattle - playerCrowns);
        }   
        Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().checkStateChanged(crownsAfterBattle);
		
		JSONNode root = new JSONClass();
		
		JSONArray transferGatherersReports = new JSONArray();
	    root["r"]["b"] = transferGatherersReports;
        root["d"] = battleInfo.getCurPercentageDestroyed().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	
		// looty stolen
        System.Collections.Generic.IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
        int lGoldFromMine = 0;
        int lFoodCollected = 0;
        int lsSCrapYard = 0;
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR)
            {
                BuildingResource resHouse = (BuildingResource)buildings[i];
                lFoodCollected += resHouse.getLootyStolen();
                                
                JSONNode transferGatherers = JSONNode.Parse("{}").AsObject;
                transferGatherers["i"] = resHouse.getID().ToString();
                transferGatherers["v"] = resHouse.getLootyStolen().ToString();
                transferGatherersReports.Add(transferGatherers);
            }
            else if (buildings[i].buildingModel.TID == TID.TID_BUILDING_GOLD_MINE)
            {
                BuildingResource resHouse = (BuildingResource)buildings[i];
                lGoldFromMine += resHouse.getLootyStolen();
                                
                JSONNode transferGatherers = JSONNode.Parse("{}").AsObject;
                transferGatherers["i"] = resHouse.getID().ToString();
                transferGatherers["v"] = resHouse.getLootyStolen().ToString();
                transferGatherersReports.Add(transferGatherers);
            }
        }
		
        // Base loot is the total reward minus what came from collectors and mines. For example,
        // with 500 gold looted and 120 from mines, r.g is 380.
        int lBaseGoldTaken = lootedG - lGoldFromMine;
        int lBaseFoodTaken = lootedF - lFoodCollected;
        int lBaseStonesTaken = lootedS - lsSCrapYard;

        // The transferred loot is the reward plus the per-star bonus, clamped to the free storage
        // space. For example, with max 1000, current 900, looted 150 and bonus 20, it is
        // Clamp(170, 0, 100) = 100.
        int goldCapMax = mainPlayer.getResourceM().getMaxValue(EResource.GOLD) - mainPlayer.getResourceM().getCurrentValue(EResource.GOLD);
        int goldCapPlus = Mathf.Clamp((lootedG + plusG), 0, goldCapMax);
        int foodCapMax = mainPlayer.getResourceM().getMaxValue(EResource.FOOD) - mainPlayer.getResourceM().getCurrentValue(EResource.FOOD);
        int foodCapPlus = Mathf.Clamp((lootedF + plusF), 0, foodCapMax);
        int stoneCapMax = mainPlayer.getResourceM().getMaxValue(EResource.STONES) - mainPlayer.getResourceM().getCurrentValue(EResource.STONES);
        int stoneCapPlus = Mathf.Clamp((lootedS + plusS), 0, stoneCapMax);
        
        root["ai"] = mainPlayer.getPlayerInfo().getPlayerID();
        root["di"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
        root["r"]["g"] = lBaseGoldTaken.ToString();
        root["r"]["f"] = lBaseFoodTaken.ToString();
        root["r"]["s"] = lBaseStonesTaken.ToString();
        
		JSONNode transferLoot = JSONNode.Parse("{}").AsObject;
		root["r"]["l"] = transferLoot;	
        transferLoot["g"] = goldCapPlus.ToString();
        transferLoot["f"] = foodCapPlus.ToString();
        transferLoot["s"] = stoneCapPlus.ToString();
		
		if(treasures.Count > 0)
		{
	        foreach(ChestModel treasure in treasures.Keys)
			{
				root["r"]["ch"]["t"] = treasure.TID.ToStringAsInt();
				root["r"]["ch"]["l"] = treasure.Level.ToString();
			}	
		}
				
        root["s"] = battleInfo.getCurStars().ToString();
        // Same capped remaining-mana and used-mana formula as in endBattle, stored as ints in ma
        // and mau.
        root["ma"].AsInt = Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
        int mau = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().getManaBeforeBattle() - (root["ma"].AsInt - battleCtrl.getManaStolenOnBattle());
		root["mau"].AsInt  = mau;

		JSONArray attackArmy = new JSONArray();
		root["u"] = attackArmy;
		System.Collections.Generic.IList<AttackItem> aItemList2 = attackM.getAttackItems().getItems();
		// Only single units go into u. Squads are reported only through su.
		for(int i=0; i < aItemList2.Count; i++)
		{
			TID attackItemTID = aItemList2[i].getAttackItemTID();
			if(attackItemTID == TID.TID_ATTACK_ITEM_UNIT)
			{
				TID unitTID = aItemList2[i].getTID();
				int unitLevel = aItemList2[i].getLevel();
				int unitCount = aItemList2[i].getSpawnCount();
				
				JSONNode unit = JSONNode.Parse("{}").AsObject;
				attackArmy.Add(unit);
				unit["t"] = unitTID.ToStringAsInt();
				unit["l"] = unitLevel.ToString();
				unit["s"] = unitCount.ToString();
			}
		}
		
		// su is -1 when there is no support army with units, 1 when a squad was spawned, and 0
		// otherwise.
		bool haveSupportArmy = attackUnitMoveInfo.supportArmy != null && attackUnitMoveInfo.supportArmy.getUnitCount() > 0;
		root["su"] = haveSupportArmy ? (attackUnitMoveInfo.supportArmyDead ? "1" : "0") : "-1";
		root["acr"] = crownsAfterBattle.ToString();
        root["dcr"] = crownsAfterNextTierAttack.ToString();
		
		//Replay for server
		MediaRecorder mediaRecorder = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();		
		// Short and long replays from the recorder are sent with the report under ry.
		JSONNode replay = JSONNode.Parse("{}").AsObject;
		replay["sry"] = mediaRecorder.getShortReplay();
		replay["lry"] = mediaRecorder.getLongReplay();
		root["ry"] = replay;
		
		GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.EndBattle, new String[] { root.ToString() } );
	}
	
	/// <summary>
	/// Unsubscribes itself only once the battle has ended; a map load before that leaves the
	/// handler attached.
	/// </summary>
	private void onBigMapStartLoading(IScene oldScene, IScene newScene)
	{
		if(!battleCtrl.isBattleEnded())
			return;
		
		Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onBigMapStartLoading;
	}
	
	/// <summary>
	/// With at least one star, a scout that is heading to or waiting at the attacked node is sent
	/// home with the node-destroyed action.
	/// </summary>
	private void checkDestroyedNode()
	{
		int stars = battleCtrl.getBattleInfo().getCurStars();
		if(stars > 0)
		{
			ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
		
			if(scoutSys.getMoveInfo() != null)
			{ 	
				if(scoutSys.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest ||
                   scoutSys.getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest	)
				{
					bool same = scoutSys.getMoveInfo().nodeDestinationID == attackUnitMoveInfo.nodeDestinationID;
					
					if(same)
					{
						MovableItem kk = null;
						scoutSys.sendUnitMoveToMyBase(ref kk,BigMapMoveInfo.Action.SendInmediate,BigMapMoveInfo.Action.MoveOnNodeDestroyed);
					}					
				}				
			}		
		}
	}
	
	/// <summary>
	/// Applies the mana difference from the battle to the player's resource manager, and only when
	/// the player has a spell house.
	/// </summary>
	private void updateMana()
	{
		ManaSys manaM = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
		
		if(!manaM.hasSpellHouse())
			return;
				
		int precombatMana = manaM.getManaBeforeBattle();
		int postcombatMana = battleCtrl.getAttackItems().getCurrentMana();
		
		manaBattleDiff = postcombatMana - precombatMana;	
		bool manaStolenInCombat = manaBattleDiff > 0;
		
		int combatProductionQueueBeforeBattle = manaM.getManaUnitsInQueueBeforeBattle();
		int currentMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maxMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, manaBattleDiff);
														
		
		bool wasProducingManaInCombat = combatProductionQueueBeforeBattle > 0;		
		int producedInCombat = 0;
		int finRemUnits = 0;
		
		if(wasProducingManaInCombat && manaStolenInCombat)
		{			
			int manaBeforeSpendingOnCombat = currentMana - precombatMana;
			producedInCombat = manaBeforeSpendingOnCombat;
			
			int updatedManaBeforeBattle = precombatMana + manaBattleDiff;
			updatedManaBeforeBattle = updatedManaBeforeBattle > maxMana ? maxMana : updatedManaBeforeBattle;
			int remainingUnitsToProduce = combatProductionQueueBeforeBattle - manaBeforeSpendingOnCombat;
			remainingUnitsToProduce += manaBeforeSpendingOnCombat + updatedManaBeforeBattle - maxMana;
			finRemUnits = remainingUnitsToProduce;
			
			if(remainingUnitsToProduce > 0)
			{
				//keep producing				
			}			
		}
		
		int postBattlemAG = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int postBattlemAM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		
		StringBuilder log = new StringBuilder();
		log.Append("MANA AFTER BATTLE").AppendLine()
		.Append("RESOURCE MANAGER MANA: ").Append(postBattlemAG).Append("/").Append(postBattlemAM).AppendLine()
		.Append("MANA BEFORE BATTLE: ").Append(precombatMana).AppendLine()
		.Append("MANA AFTER BATTLE: ").Append(postcombatMana).AppendLine()
		.Append("MANA BATTLE DIFF: ").Append(manaBattleDiff).AppendLine()
		.Append("MANA PROD WHILE COMBAT: ").Append(producedInCombat).AppendLine()
		.Append("WasProducing: ").Append(wasProducingManaInCombat).AppendLine()
		.Append("MANA PROD QUEUE: ").Append(finRemUnits);
	}
	
	/// <summary>
	/// The static battle-entity handlers are removed only when a controller exists; the JSON and
	/// scene handlers are always removed.
	/// </summary>
	public override void onGameClose()
	{
		base.onGameClose();
				
		if(battleCtrl != null)
		{
			battleCtrl.OnStartBattle -= startBattle;
			BattleMapGameEntity.BuildingTakeHitPointsEvent -= onBuildingTakeHitPointsHandler;
			BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
			
			BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
			BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
			BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
		}
				
		Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded-= onBattleMapSceneWasLoaded;
	}
}
