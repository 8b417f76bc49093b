/*
 * Runs the checks that decide whether the player may start big-map moves, spawn units or spells in
 * battle, relocate the base, teleport or claim quests. Each check reads the main player's state
 * through the singletons and tests its conditions in a fixed order. It keeps one localized failure
 * text and, when the result is false, shows that text in red through BothGUIManager. Most checks
 * skip later conditions once one fails, so the first failure's text is shown, but a few later
 * conditions run regardless and overwrite it. sharedCanAttack serves both attack checks, and
 * moveBaseConstrains serves the attack, scout and support checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionConstraints
{
	/// <summary>
	/// These three statics are used only by checkCanSpawnUnitConstraints and are shared by all its
	/// callers. They remember which spawn warning was last shown and when, measured in
	/// realtimeSinceStartup seconds.
	/// </summary>
	public static float _timestamp;
	public static TID _lastTIDMsg;
	public static TID _currentTIDMsg;
	/// <summary>
	/// The minimum gap in seconds before the same spawn warning may be shown again.
	/// </summary>
	public static float _msgFrequency=1;
	public ActionConstraints ()
	{
	}

	public static bool checkSendAttackMoveConstraints(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys)
	{
		bool ret = true;
		string message = null;
		// If sharedCanAttack fails, it has already shown its own message and 'message' stays null.
		// The null guard below keeps a second popup from appearing.
		ret = sharedCanAttack(nodeInfo, attackSys, supportSys);
		if (ret)
		{
			bool atMyBase = attackSys.isAtMyBase();
		
			if(atMyBase)
			{
				// Attack and support units at base are counted together, so the move is allowed if
				// either group has units.
				int unitsCount = attackSys.getUnitsCount() + supportSys.getUnitsCount();
				if(unitsCount == 0)
				{
					message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_NO_ARMY);
					ret = false;
				}
			}
			else
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_ARMY_NOT_IN_BASE);
				ret = false;
			}
		}
		if (!ret && message != null)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}

		return ret;
	}

	
	public static bool checkOnEnterBattleConstraints(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys)
	{
		return sharedCanAttack(nodeInfo ,attackSys, supportSys);
	}

	/// <summary>
	/// The checks run in this order: same clan, level gap, shield, target online, already under
	/// attack, base moves, then sector rules. Each one runs only while ret is still true, so only
	/// the first failure's text is shown.
	/// </summary>
	private static bool sharedCanAttack(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys)
	{
		bool ret = true;
		string message = null;
		
		
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();	
		ret = !mainPlayer.getClanSys().belongsToMyClan(nodeInfo.clanId);
		if(!ret)
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_SAME_CLAN);
		}
		if(ret)
		{
			//level requirements
			int myLevel = mainPlayer.getPlayerInfo().getPlayerLevel();
			int levelDifferenceFrame = BaseModel<GlobalsModel>.FindByName("ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE").NumberValue;
			int max = 0;
			// In PVP the gap counts in both directions. In PVE only a stronger target is limited.
			// For example, with a limit of 5 and the player at level 10, a PVP target at level 16
			// or level 4 fails, while a PVE target at level 4 passes and one at level 16 fails.
			if(nodeInfo.model.isPVP())
			{
				max = Mathf.Abs(myLevel - nodeInfo.model.Level);
				if (Mathf.Abs(max) > levelDifferenceFrame)
				{
					
					message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string, string> ("<level>", levelDifferenceFrame.ToString()));
					ret = false;
				}
			}
			else //PVE
			{
				if(nodeInfo.model.Level > myLevel )
				{
					max = Mathf.Abs(myLevel - nodeInfo.model.Level);
					if (max > levelDifferenceFrame)
					{	
						
						message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string, string> ("<level>", levelDifferenceFrame.ToString()));
						ret = false;
					}
				}
			}
		}


		//shield, online, inAttack
		//shield
		if (ret && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(nodeInfo.shieldCompleteTime))
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_SHIELD_ACTIVE);
			ret = false;
		}
		
		//online
		if (ret && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(nodeInfo.online))
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_TARGET_ONLINE);
			ret = false;
		}
		
		// Any remaining time on underAttack means another attack on this node is still in
		// progress.
		if (ret && SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(nodeInfo.underAttack) > 0)
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_ALREADY_UNDER_ATTACK);
			ret = false;
		}

		//moveBase stuff
		if(ret)
		{
			ret = moveBaseConstrains(nodeInfo, TID.TID_TEXT_ARMY_FAIL_BASE_MOVE_IS_MOVING, ref message);
		}

		if(ret)
		{
			BigMapSectorRulesModel myRuleModel = BigMapSectorRulesModel.getSectorRuleModel(mainPlayer.getPlayerInfo().getMapCell());
			BigMapSectorRulesModel activeNodeRuleModel = BigMapSectorRulesModel.getSectorRuleModel(nodeInfo.cell);
			// The two rule models are compared by reference. A player in the same sector ruleset
			// may always attack, and only differing rulesets are passed to canOperate.
			if(myRuleModel != activeNodeRuleModel)//same sector ruleset, same sector ok..
			{
				if(!myRuleModel.canOperate(activeNodeRuleModel))
				{
					// The failure text is chosen by whether the player's own sector is a volcano.
					message = TextModel.findByNameAndReplaceLbs(myRuleModel.IsVolcano ? TID.TID_ATTACK_FAIL_OP_NOT_ALLOWED_VOLCANO : TID.TID_ATTACK_FAIL_OP_NOT_ALLOWED_SECTOR);
					ret = false;
				}
			}
		}
		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}

	/// <summary>
	/// This is an instance method, unlike the other checks, so callers need an ActionConstraints
	/// object to use it.
	/// </summary>
	public bool checkSendScoutMoveConstraints(BigMapNodeInfo nodeInfo, ScoutSys scoutSys)
	{
		bool ret = true;
		string message = null;
		
		bool atMyBase = scoutSys.isAtMyBase();
		
		if(!atMyBase)
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_SCOUT_NOT_IN_BASE);
			ret = false;
		}
		else
		{
			ret = moveBaseConstrains(nodeInfo, TID.TID_TEXT_SCOUT_FAIL_BASE_MOVE_IS_MOVING, ref message);
		}
		
		// Scouting a quest-giver node also needs a free daily quest slot. When none are left, the
		// message includes the time until the next slot becomes available.
		if (ret && nodeInfo.model.isQuestGuy())
		{	
			QuestHistory qh = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory();
			if(qh.getAvailableCount() == 0)//restriction
			{
				double timeSec = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(qh.getNextAvailableQuestCt());
				KeyValuePair<string, string> replacement = new KeyValuePair<string, string>("<current>", TimeUtils.getTimeString(timeSec));
				message = TextModel.findByNameAndReplaceLbs(TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT, replacement);
				ret = false;
			}
		}

		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}
	public static bool checkOnEnterScoutConstraints(BigMapNodeInfo nodeInfo, ScoutSys attackSys)
	{
		bool ret = true;
		string message = null;

		if (ret && nodeInfo.model.isQuestGuy())
		{	
			QuestHistory qh = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory();
			if(qh.getAvailableCount() == 0)//restriction
			{
				double timeSec = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(qh.getNextAvailableQuestCt());
				KeyValuePair<string, string> replacement = new KeyValuePair<string, string>("<current>", TimeUtils.getTimeString(timeSec));
				message = TextModel.findByNameAndReplaceLbs(TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT, replacement);
				ret = false;
			}
		}
		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}

	/// <summary>
	/// The spawn point is first converted from the battle grid to the hierarchy grid. The checks
	/// then run in order: spawn-protection area (which also paints the area red), blocked cell, and
	/// remaining unit count.
	/// </summary>
	public static bool checkCanSpawnUnitConstraints(BattleMap battleMap, SpawnProtectionArea spawnProcArea, AttackItems atkItems, AttackItem AItemInfo, int spawnx, int spawny)
	{	
		Point cell = GridExtensions.gridSpaceToGridSpace(spawnx, spawny, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		string message = null;
		bool ret = true;
		if(battleMap.map.isSpawnProtectionArea(cell))
		{
			_currentTIDMsg = TID.TID_INVALID_PLACEMENT;
			message = TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT);
			spawnProcArea.paintRedIfSpawnInProcArea();
			ret = false;
		}
		else if(battleMap.map.isHrchCellBlocked(cell))
		{
			_currentTIDMsg = TID.TID_INVALID_PLACEMENT;
			message = TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT);
			ret = false;
		}
		else if(AItemInfo.getRemainingCount() <= 0)
		{
			// When this unit type is used up, the message depends on whether any other unit types
			// still have units to spawn.
			if (atkItems.areUnitsLeft())
			{
				_currentTIDMsg = TID.TID_OTHER_TROOP_LEFT;
				message = TextModel.findByNameAndReplaceLbs(TID.TID_OTHER_TROOP_LEFT);
			}
			else
			{
				_currentTIDMsg = TID.TID_ALL_TROOPS_USED;
				message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_TROOPS_USED);
			}
			ret = false;
		}
		if (!ret)
		{
			// This throttles repeated spawn attempts, such as dragging across a blocked area. A
			// warning is shown only if it differs from the last one or if more than _msgFrequency
			// seconds have passed. With the default of 1, the same warning shown at t=0 stays
			// hidden until after t=1.
			if(_currentTIDMsg!=_lastTIDMsg || (Time.realtimeSinceStartup - _timestamp) > _msgFrequency)
			{
				_timestamp = Time.realtimeSinceStartup;
				_lastTIDMsg = _currentTIDMsg;
				Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
			}
		}
		return ret;
	}

	public static bool checkCanSpawnSpellConstraints(BattleMap battleMap, AttackItem AItemInfo, Point cell)
	{	
		bool ret = true;
		string message = null;
		
		// Both mana failures give the same text.
		if(AItemInfo.isMoreThanZero() == false)
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_MANA_USED);
			ret = false;
		}
		else if(AItemInfo.canSpawn() == false)
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_MANA_USED);
			ret = false;
		}
		

		// The building-spell check runs even after a mana failure, so its text replaces the mana
		// text. It needs a building other than a wall on the hierarchy cell under the target
		// point.
		if(AItemInfo.getAttackItemTID() == TID.TID_ATTACK_ITEM_SPELL)
		{
			if(AItemInfo.getTID() == TID.TID_SPELL_ATTACK_BUILDING)
			{
				Point hrchCell = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				Building building = null;
				bool haveNonWall = false;
				if(battleMap.map.hrchCellToBuilding.TryGetValue(hrchCell, out building))
				{
					if(building.buildingModel.TID != TID.TID_BUILDING_WALL)
					{
						haveNonWall = true;
					}
				}
				if(!haveNonWall)
				{
					message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CANNOT_SPAWN_ATTACK_BUILDING_SPELL);
					ret = false;
				}
			}
		}


		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}

	public static bool checkCanSendMoveBaseInfo(BigMapNodeInfo nodeInfoBaseNode, MoveBaseSys moveBaseSys, ScoutSys scoutSys, AttackSys attackSys, SupportSys supportSys)
	{
		bool ret = true;
		string message = null;
		// Base relocation needs every scout, attack and support group to be at home.
		if(!scoutSys.isAtMyBase() || !attackSys.isAtMyBase() || !supportSys.isAtMyBase())
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_MOVE_BASE_FAIL_MOVES_SENT);
			ret = false;
		}
		
		if(ret)
		{
			// Any move returned for these two identifiers blocks relocation.
			IList<MovableItem> allMovesInvolvingBaseNJ = Singleton<BigMap>.Instance.getMoveController().getMovesThatInvolve("-1", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
			if(allMovesInvolvingBaseNJ.Count>0)
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_MOVE_BASE_FAIL_OTHER_MOVES_COME);
				ret = false;
			}
		}
		
		// This check is not gated on ret. A base that is already moving always fails here, and its
		// text replaces any earlier one.
		if(!moveBaseSys.isAtMyBase())
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
			ret = false;
		}

		if(ret)
		{
			Point targetNodeCell = nodeInfoBaseNode.cell;
			// The destination cell must not have another node next to it.
			if(BigMapNodeExtensions.isThereAnyNeighbourNodeAt(targetNodeCell))
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_NEIGHBOUR_FAIL);
				ret = false;
			}
		}
		if(ret)
		{
			// The target sector must allow operations at all, and then it must allow them at the
			// player's current level.
			BigMapSectorRulesModel brm  = BigMapSectorRulesModel.getSectorRuleModel(nodeInfoBaseNode.cell);
			if(!brm.allowOperate())
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_SECTOR_NOT_ALLOWED);
				ret = false;
			}
			else
			{
				int level = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
				if(!brm.canOperate(level))
				{
					message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_SECTOR_LEVEL_REQ_FAIL);
					ret = false;
				}
			}
		}
		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Applies the same army, incoming-move and base-moving checks as checkCanSendMoveBaseInfo, but
	/// only when the teleport is active. The neighbour and sector checks are not used here.
	/// </summary>
	public static bool checkCanTeleport(Teleport teleport)
	{
		bool ret = teleport.isActive();
		string message = null;
		if(ret)
		{
			ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
			AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
			SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
			MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
			if(!scoutSys.isAtMyBase() || !attackSys.isAtMyBase() || !supportSys.isAtMyBase())
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_MOVE_BASE_FAIL_MOVES_SENT);
				ret = false;
			}
			
			if(ret)
			{
				IList<MovableItem> allMovesInvolvingBaseNJ = Singleton<BigMap>.Instance.getMoveController().getMovesThatInvolve("-1", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
				if(allMovesInvolvingBaseNJ.Count>0)
				{
					message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_MOVE_BASE_FAIL_OTHER_MOVES_COME);
					ret = false;
				}
			}
			
			if(!moveBaseSys.isAtMyBase())
			{
				message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
				ret = false;
			}
		}
		else
		{
			message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_TELEPORT_INACTIVE);
			ret = false;
		}
		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}	
	
	public static bool checkSendSupportMoveConstraints(BigMapNodeInfo nodeInfo, SupportSys supportSys)
	{
		bool ret = true;
		string message = null;
		
		// ret starts as true, so the '&=' has the same effect as a plain assignment.
		ret &= moveBaseConstrains(nodeInfo, TID.TID_TEXT_SUPPORT_FAIL_BASE_MOVE_IS_MOVING, ref message);
		
		if(ret)
		{
			if (!supportSys.isAtMyBase())
			{
				ret = false;
				message = TextModel.findByNameAndReplaceLbs(TID.TID_ALREADY_HAS_ANOTHER_SUPPORT_MOVEMENT);
			}
		}
		
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Writes msg only when it fails, so the caller's earlier text stays unchanged on success. The
	/// caller supplies the text used when the player's own base is moving. The second branch
	/// rejects a target node whose base is being moved.
	/// </summary>
	private static bool moveBaseConstrains(BigMapNodeInfo nodeInfo, TID tidTextFail, ref string msg)
	{
		bool ret = true;
		MoveBaseSys mSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
		if(!mSys.isAtMyBase())
		{
			msg = TextModel.findByNameAndReplaceLbs(tidTextFail);
			ret = false;
		}
		else if (mSys.isNodeMovingBase(nodeInfo))
		{
			msg = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_OTHER_BASE_IS_MOVING);
			ret = false;
		}
		return ret;
	}

	public static bool checkClaimQuestConstraints(QuestSys questSys, MoveBaseSys moveBaseSys)
	{
		bool ret = true;
		string msg = string.Empty;
		if (!questSys.isThereAnyQuestToClaim())
		{
			msg = TextModel.findByNameAndReplaceLbs(TID.TID_QUEST_MSG_FINISH_TO_CLAIM);
			ret = false;
		}
		// This check runs even when no quest is claimable, so the base-moving text replaces the
		// quest text.
		if (!moveBaseSys.isAtMyBase())
		{
			msg = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
			ret = false;
		}
		if (!ret)
		{
			Singleton<BothGUIManager>.Instance.showMessage(msg, Color.red);
		}
		return ret;
	}
}
