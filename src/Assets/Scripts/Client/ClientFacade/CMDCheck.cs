/*
 * Checks, after the server accepts a command, that the client's own game state agrees with what
 * the server reports back. A CMDCheck is built from the command and the local object it acted on,
 * and resHandler is the callback that receives the ClientAction. On success, resHandler uses
 * reflection to call the private method whose name matches the command. Each handler casts the
 * stored object to the type its command works on, reads short keys from the JSON response, and
 * hands value pairs to the equal* helpers, which use ComparationUtils.compareAndLog or Unity error
 * logs. Most handlers only compare and log, but BuyBuilding and UseItem also replace local entity
 * IDs with the server's.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using GarnoVik;
using System.Reflection;
using GarnoVik.Replay;

namespace GarnoVik.Game
{
	public class CMDCheck
	{
		/// <summary>
		/// Command whose enum name selects the handler in resHandler; it is also printed in the
		/// not-implemented warnings.
		/// </summary>
		private CMD		cmd;
		/// <summary>
		/// Local subject of the command. Its real type depends on the command: a map entity,
		/// ResearchLab, Item, DefenseArmy, AttackSys, SpellEquipped or ReplaySys. Handlers cast it
		/// without a type test, so an object of the wrong type throws inside Invoke, which surfaces
		/// as a TargetInvocationException. FinishNowClearing expects it to be null, and
		/// CancelConstruction accepts null.
		/// </summary>
		private object	obj;

		public CMDCheck(CMD cmd, object obj)
		{
			this.cmd = cmd;
			this.obj = obj;
		}

		public void resHandler(ClientAction clientAction)
		{
			// Failed actions are skipped entirely, so only commands the server accepted are
			// compared.
			if (clientAction.success())
			{
				// The enum member name must equal a private instance method name exactly,
				// including case. Commands with no such method are skipped silently, so renaming a
				// handler quietly disables its check. Handlers must not be overloaded, because
				// looking up a method by name alone throws AmbiguousMatchException when overloads
				// exist.
				MethodInfo da = this.GetType().GetMethod(cmd.ToString(), BindingFlags.NonPublic | BindingFlags.Instance);
				if (da != null)
				{
					// The response is passed as the only argument, so every handler must declare
					// exactly one JSONNode parameter.
					da.Invoke(this, new object[] { clientAction.getResponse() });
				}
			}
		}

		private bool equalID(JSONNode node, int entityID)
		{
			// The small equal* helpers each read one short key (i id, l level, t TID, ct complete
			// time, v volume, sct shield time) and return compareAndLog's result. Callers use that
			// result to stop early when the ID does not match.
			return ComparationUtils.compareAndLog("id", node["i"].AsInt, entityID, Comparation.equal);
		}

		private bool equalLevel(JSONNode node, int level)
		{
			return ComparationUtils.compareAndLog("level", node["l"].AsInt, level, Comparation.equal);
		}
        
		private bool equalShieldTime(JSONNode node, double completeTime)
		{
			// The local shield time is floored but the server value is not, so a local 1234.7
			// matches a server 1234, while a server value with a fraction never matches.
			return ComparationUtils.compareAndLog("shieldTime", node["sct"].AsDouble, 
					                                                    Math.Floor(completeTime), Comparation.equal);
		}

		private bool equalTID(JSONNode node, TID tid)
		{
			// The enum is compared as its integer value, because the server sends TIDs as numbers.
			return ComparationUtils.compareAndLog("TID", node["t"].AsInt, (int)tid, Comparation.equal);
		}

		private bool equalCompleteTime(JSONNode node, double completeTime)
		{
			// Same flooring rule as the shield time: a local complete time of 99.9 expects a
			// server ct of 99.
			return ComparationUtils.compareAndLog("completeTime", node["ct"].AsDouble, Math.Floor(completeTime), Comparation.equal);
		}

		private bool equalVolume(JSONNode node, int volume)
		{
			return ComparationUtils.compareAndLog("volume", node["v"].AsInt, volume, Comparation.equal);
		}

		private bool equalResources(JSONNode node, ResourceManager resMan)
		{
			// The &= operator evaluates its right side every time, so all five resources are
			// compared and reported even after one fails. A missing key makes that resource count
			// as a mismatch without any comparison being made. No caller in this class uses the
			// returned value.
			bool equal = true;

			equal &= node["g"] != null ? ComparationUtils.compareAndLog("gold", node["g"].AsInt, resMan.getCurrentValue(EResource.GOLD), Comparation.equal) : false;
			equal &= node["f"] != null ? ComparationUtils.compareAndLog("food", node["f"].AsInt, resMan.getCurrentValue(EResource.FOOD), Comparation.equal) : false;
			equal &= node["ge"] != null ? ComparationUtils.compareAndLog("gems", node["ge"].AsInt, resMan.getCurrentValue(EResource.GEMS), Comparation.equal) : false;
			equal &= node["ma"] != null ? ComparationUtils.compareAndLog("Mana", node["ma"].AsInt, resMan.getCurrentValue(EResource.MANA), Comparation.equal) : false;
			equal &= node["b"] != null ? ComparationUtils.compareAndLog("Builders", node["b"].AsInt, resMan.getCurrentValue(EResource.BUILDER), Comparation.equal) : false;

			return equal;
		}

		private void equalArmyQueue(JSONNode response, BattleMapGameEntity entity)
		{
			// Pairs the local unit production for this building with the server's aq entry that
			// has the same i. The production is cast to UnitProduction, so the ID must belong to a
			// unit producer.
			UnitProductionManager		unitPmanager = Singleton<UnitProductionManager>.Instance;
			Productions.UnitProduction	tmpProdO = (Productions.UnitProduction)unitPmanager.getProduction(entity.getID());
			JSONArray         empresaros = response["aq"].AsArray;
			JSONNode					tmpArmyQnode = null;

			for (int i = 0; i < empresaros.Count; i++)
			{
				if (empresaros[i]["i"].AsInt == entity.getID())
				{
					tmpArmyQnode = empresaros[i];
					break;
				}
			}

			// If neither side has a queue, the two sides agree and nothing more is checked.
			if (tmpProdO == null && tmpArmyQnode == null)
			{
				return;
			}

			// If only one side has a queue, it is logged once and the timing checks are skipped,
			// because they need both objects.
			if ((tmpProdO != null && tmpArmyQnode == null) || (tmpProdO == null && tmpArmyQnode != null))
			{
				UnityEngine.Debug.LogError("equalArmyQueue::Building army queues mismatch for building ID:" + entity.getID());
				return;
			}

			UnitProfiles	serverProfiles = tmpProdO.getUnitProfiles();
			int		firstUnitTimeLeftSec = tmpArmyQnode["tl"].AsInt;
			// Only the first time prototype is checked, and reading index 0 requires at least one
			// to exist.
			equalCompleteTime(tmpArmyQnode, tmpProdO.timePrototypeHelper.timePrototypes[0].completeTimeFirstUnit);
			// This check uses lessOrEqual rather than equality, with the local remaining seconds
			// per unit as the first operand and the server's tl as the second.
			ComparationUtils.compareAndLog("unit first sec left", tmpProdO.timePrototypeHelper.timePrototypes[0].remainingSecPerUnit, firstUnitTimeLeftSec, Comparation.lessOrEqual);

			// The unit list is read from q at the top level of the response, not from the
			// per-building aq entry.
			JSONArray	unitQarray = response["q"].AsArray;
			if (unitQarray.Count != serverProfiles.getUnitCount())
			{
				UnityEngine.Debug.LogError("equalArmyQueue::Production, different number of units in queue");
			}
		}

		private void equalResourceQueue(JSONNode response, BattleMapGameEntity entity)
		{
			UnitProductionManager		unitPmanager = Singleton<UnitProductionManager>.Instance;
			// Same shape as equalArmyQueue, but it uses the rq array and casts the production to
			// ResourceProduction.
			Productions.ResourceProduction		tmpProdR = (Productions.ResourceProduction)unitPmanager.getProduction(entity.getID());
			JSONArray         empresaros = response["rq"].AsArray;
			JSONNode					tmpResourceQnode = null;

			for (int i = 0; i < empresaros.Count; i++)
			{
				if (empresaros[i]["i"].AsInt == entity.getID())
				{
					tmpResourceQnode = empresaros[i];
					break;
				}
			}

			if (tmpProdR == null && tmpResourceQnode == null)
			{
				return;
			}
			if ((tmpProdR != null && tmpResourceQnode == null) || (tmpProdR == null && tmpResourceQnode != null))
			{
				UnityEngine.Debug.LogError("equalResourceQueue::Building resource queues mismatch for building ID:" + entity.getID());
				return;
			}

			int		firstUnitTimeLeftSec = tmpResourceQnode["tl"].AsInt;
			int		resourceUnitLeft = tmpResourceQnode["n"].AsInt;

			equalCompleteTime(tmpResourceQnode, tmpProdR.completeTime);
			ComparationUtils.compareAndLog("resourceUnit first sec left", tmpProdR.remainingSecPerUnit, firstUnitTimeLeftSec, Comparation.lessOrEqual);
			// The n key carries the number of resource units still queued and must equal the local
			// count exactly.
			ComparationUtils.compareAndLog("resource queue units left", resourceUnitLeft, tmpProdR.nResourceUnits, Comparation.equal);
		}

		private void equalResearchQueue (JSONNode response, ResearchLab entity, bool buildingStartedToUpgrade)
		{
			//compare with the current research on going
			bool		exist = response["rq"] != null;
			JSONArray	array = response["rq"].AsArray;

			if (!exist && array == null)
			{
				return;
			}
			// Whether the server sent rq must agree with whether the lab has something to
			// research; a disagreement ends the check.
			if ((!entity.hasSomethingToResearch() && exist) || (entity.hasSomethingToResearch() && !exist))
			{
				UnityEngine.Debug.LogError("equalUpradeResearchQueue::Research lab reserching inconsistence: " + entity.getID());
				return;
			}

			JSONNode		researchNode = null;
			// Scans rq for the entry whose i equals the lab's ID and stops there.
			for (int i=0; i<array.Count; i++)
			{
				researchNode = array[i];
				if (researchNode["i"].AsInt == entity.getID())
				{
					break;
				}
			}

			if (researchNode == null)
			{
				UnityEngine.Debug.LogError("equalResearchQueue::Research lab is researching but server didnt attach the research node..: " + entity.getID());
				return;
			}

			equalTID(researchNode, entity.getElementResearching().getTID());
			if (buildingStartedToUpgrade)
			{
				double		serverComplete = researchNode["ct"].AsDouble;
				// Worked example: if the paused planner ends at 500 and the next level's upgrade
				// takes 3600 seconds, the server ct must be exactly 4100. This is a direct double
				// comparison with no flooring.
				double		localComplete = entity.getTimePlannerOnPaused().completeTimeSec;
				localComplete += entity.buildingModel.getTotalUpgradeInSec(entity.buildingModel.Level + 1);
				if (serverComplete != localComplete)
				{
					UnityEngine.Debug.LogError("equalResearchQueue::Research lab 'Research' have different finish complete time: " + entity.getID());
					return;
				}
			}
			else
			{
				// When the lab is not upgrading, the running research is expected to have a global
				// time planner keyed by the lab's ID.
				TimePlanner globalTimePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(entity.getID());
				if (globalTimePlanner == null)
				{
					UnityEngine.Debug.LogError("equalResearchQueue::Should have a timeplanner checking reserching time: " + entity.getID());
					return;
				}
				equalCompleteTime(researchNode, globalTimePlanner.completeTimeSec);
			}
			// The level compared is the level of the element being researched, not the lab's own
			// level.
			equalLevel(researchNode, entity.getElementResearching().getLevel());
		}

		private void equalResearchInfo(JSONNode response)
		{
			// Compares every research level in ri against the player's research info. Only TIDs
			// the server sent are checked.
			ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
			JSONArray	array = response["ri"].AsArray;

			for (int i=0; i<array.Count; i++)
			{
				TID tid = (TID)array[i]["t"].AsInt;
				int	level = array[i]["l"].AsInt;
				if (researchInfo.getLevel(tid) != level)
				{
					UnityEngine.Debug.LogError("equalResearchInfo::Tid researched " + tid + " mismatch with the level " + level);
					// Stops at the first mismatch, so at most one research error is logged per
					// response.
					break;
				}
			}
		}

		private void equalAttackUnits(JSONNode response, AttackSys attackUnitsSys)
		{
			// Only the number of attack units is compared; the unit types and levels in au are
			// not.
			UnitProfiles	localProfiles = attackUnitsSys.getUnitProfiles();
			JSONArray		serverUnitsArray = response["au"].AsArray;

			if (localProfiles.getUnitCount() != serverUnitsArray.Count)
			{
				UnityEngine.Debug.LogError("equalAttackUnits::Number of attack units mismatch");
				return;
			}
		}

		private void equalSpells(JSONNode response, SpellEquipped spellsEq)
		{
			// The se array holds bare TID integers in slot order. The count is checked first, then
			// each slot in turn: a server [A, B] against a local [B, A] passes the count check but
			// fails at slot 0.
			JSONArray spells = response["se"].AsArray;

			if (spellsEq.getSpells().Count != spells.Count)
			{
				UnityEngine.Debug.LogError("equalSpells::the NUMBER of spells equiped mismatch from server");
				return;
			}

			for (int i=0; i<(spells.Count); i++)
			{
				TID spellTID = (TID)spells[i].AsInt;
				if (spellsEq.getSpellByPos(i) != spellTID)
				{
					UnityEngine.Debug.LogError("equalSpells::the ORDER of spells equiped mismatch from server");
					return;
				}
			}
		}

		private void equalItem(JSONNode itemN, Item item)
		{
			equalID(itemN, item.getID());
			equalTID(itemN, item._model.TID);
			equalLevel(itemN, item.getlevel());

			// A ct above 0 or equal to -1 means the item is in use; 0 or any other negative value
			// means it is not. For example, ct = -1 is in use without a timer check, and ct = 1500
			// is in use and also requires the item's behaviour to have a time planner.
			double completeT = itemN["ct"].AsDouble;
			bool inUse = completeT > 0 || completeT == -1;

			if ((inUse && !item.isInUse()) || (!inUse && item.isInUse()))
			{
				UnityEngine.Debug.LogError("equalItem::One item is in use an the other is not: " + item.getID());
				return;
			}

			if (completeT > 0)
			{
				TimePlanner	timeP = item.getBehavior().getTimePlanner();
				if (timeP == null)
				{
					UnityEngine.Debug.LogError("equalItem::Should have a timeplanner checking reserching time: " + item.getID());
					return;
				}
				equalCompleteTime(itemN, completeT);
			}

			// The presence of a c sub-node marks the item as a chest or box. Its t and l must
			// match the model of the item it contains.
			bool isBox = itemN["c"] != null;
			if ((isBox && !item._model.isChestOrBox()) || (!isBox && item._model.isChestOrBox()))
			{
				UnityEngine.Debug.LogError("equalItem::One item is in box an the other is not: " + item.getID());
				return;
			}
			if (isBox)
			{
				TID itemBoxContains = (TID)itemN["c"]["t"].AsInt;
				int itemBoxContainsLvl = itemN["c"]["l"].AsInt;

				ComparationUtils.compareAndLog("item box contains item TID", (int)itemBoxContains, (int) item.getContainsItemModel().TID, Comparation.equal);
				ComparationUtils.compareAndLog("item box contains item level", itemBoxContainsLvl, item.getContainsItemModel().Level, Comparation.equal);
			}
		}

		private void equalUnitsForDefense(JSONNode response, BattleMapGameEntity entity)
		{
			// In this helper du is a single object, whereas ChangeDefenseArmyTid reads du as an
			// array.
			JSONNode defenseNode = response["du"];
			// A wrong ID or TID stops the check before the unit counts are compared.
			if (!equalID(defenseNode, entity.getID()))
			{
				return;
			}

			DefenseArmy defenseArmy = (DefenseArmy)entity;
			TID tid = defenseArmy.getUnitModel().TID;
			if (!equalTID(defenseNode, tid))
			{
				return;
			}

			// The server lists the defense units in the is array; only its length is compared.
			JSONArray	serverUnitsArray = defenseNode["is"].AsArray;
			int			localUnitCount = defenseArmy.getUnitCount();
			int			serverUnitCount = serverUnitsArray.Count;

			if (serverUnitCount != localUnitCount)
			{
				UnityEngine.Debug.LogError("equalUnitsForDefense::DefenseArmy have different number of units");
			}
		}

		private void BuyBuilding(JSONNode response)
		{
			// The client entity still carries a local ID. The old value is captured before setID
			// so EntityManager can move its registration from the old key to the new one.
			// Reversing these steps would lose the old key.
			BattleMapGameEntity		entity = (BattleMapGameEntity)obj;
			int id = response["b"]["i"].AsInt;
			int		oldID = entity.getID();

			entity.setID(id);
			Singleton<EntityManager>.Instance.replaceEntityID(oldID, id);

			// Walls have no construction time, so a wall that is not creating is accepted
			// silently. Any other building must be creating, and only then is the server's b.ct
			// compared with its bar timer.
			if (!entity.getController().isCreating())
			{
				if (entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
				{
				}
				else
				{
					UnityEngine.Debug.LogError("ERROR: " + entity.getCommonModel().getTID() + " should have creating time");
				}
			}
			else
			{
				equalCompleteTime(response["b"], entity.getController().getBarHelper().getCompletedTimeSec());
			}

			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			// A newly bought defense army must also report the same unit type and count as the
			// server.
			if (entity.getCommonModel().getTID() == TID.TID_BUILDING_DEFENSE_ARMY)
			{
				equalUnitsForDefense(response, entity);
			}
		}

		private void MoveBuilding(JSONNode response)
		{
			BattleMapGameEntity		entity = (BattleMapGameEntity)obj;

			// Coordinates are checked only when the b node names this entity.
			if (!equalID(response["b"], entity.getID()))
			{
				return;
			}

			ComparationUtils.compareAndLog("x", response["b"]["x"].AsInt, entity.cell.x, Comparation.equal);
			ComparationUtils.compareAndLog("y", response["b"]["y"].AsInt, entity.cell.y, Comparation.equal);
		}

		private void UpgradeBuilding(JSONNode response)
		{
			BattleMapGameEntity		entity = (BattleMapGameEntity)obj;

			if (!equalID(response["b"], entity.getID()))
			{
				return;
			}

			// As in BuyBuilding, walls are exempt from having a timer; any other building must be
			// upgrading.
			if (!entity.getController().isUpgrading())
			{
				if (entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
				{
					UnityEngine.Debug.Log("Safe: walls are create instantantly!");
				}
				else
				{
					UnityEngine.Debug.LogError("ERROR: " + entity.getCommonModel().getTID() + " should have creating time");
				}
			}
			else
			{
				equalCompleteTime(response["b"], entity.getController().getBarHelper().getCompletedTimeSec());
			}

			TimePlanner globalTimePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(entity.getID());

			// When a global planner exists for the building, it is also compared with the
			// response's top-level ct, not the ct inside b.
			if (globalTimePlanner != null)
			{
				equalCompleteTime(response, globalTimePlanner.completeTimeSec);
			}

			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			// The extra queue checks depend on the building type. The research lab passes true, so
			// its research finish is expected to move back by the upgrade duration.
			if (entity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
			{
				equalArmyQueue(response, entity);
			}
			else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researLab = (ResearchLab)entity;
				equalResearchQueue(response, researLab, true);
			}
			else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_DEFENSE_ARMY)
			{
				equalUnitsForDefense(response, entity);
			}
		}

		private void SellBuilding(JSONNode response)
		{
			// Has a handler only so resHandler finds it; it logs a warning and compares nothing.
			UnityEngine.Debug.LogWarning(string.Format("CMDCheck: cmd function not implemented for command '{0}'", cmd));
		}

		private void CancelConstruction(JSONNode response)
		{
			// The server's b.l tells whether the cancel removed the building: 0 means deleted, and
			// then the local object should be null. There are four cases: deleted with an object,
			// kept without an object, deleted without an object (nothing more to check), and kept
			// with an object (detailed checks follow).
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			BattleMapGameEntity		entity = (BattleMapGameEntity)obj;
			int				level = response["b"]["l"].AsInt;
			bool			buildingDeleted = level == 0;

			if (buildingDeleted && entity != null)
			{
				UnityEngine.Debug.LogError("CancelConstruction::Building should be deleted: " + entity.getID());
				return;
			}
			if (!buildingDeleted && entity == null)
			{
				UnityEngine.Debug.LogError("CancelConstruction::Building should be upgrating not deleted!: ");
				return;
			}
			if (buildingDeleted && entity == null)
			{
				return;
			}
			if (!equalID(response["b"], entity.getID()))
			{
				return;
			}


			equalTID(response["b"], entity.getCommonModel().getTID());
			equalLevel(response["b"], entity.getCommonModel().getLevel());

			if (entity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
			{
				equalArmyQueue(response, entity);
			}
			else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researLab = (ResearchLab)entity;
				equalResearchQueue(response, researLab, false);
			}
			else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_DEFENSE_ARMY)
			{
				equalUnitsForDefense(response, entity);
			}
		}

		private void CancelClearing(JSONNode response)
		{
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			// The cleared obstacle's data is under e. After cancelling, its progress bar helper
			// must already be gone.
			if (!equalID(response["e"], entity.getID()))
			{
				return;
			}

			if (entity.getController().getBarHelper() != null)
			{
				UnityEngine.Debug.LogError("CancelClearing::BarHelper should be null: " + entity.getID());
			}
		}

		private void CollectResources(JSONNode response)
		{
			// Resources and the ID are read from the response top level, but the collected volume
			// comes from b.v.
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BuildingResource		entity = (BuildingResource)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}

			// A building that is being created or upgraded should not have been able to collect,
			// so its volume is not compared in that case.
			if (entity.getController().isCreating() || entity.getController().isUpgrading())
			{
				UnityEngine.Debug.LogError("CollectResources::Building should not be creating or upgrating: " + entity.getID());
			}
			else
			{
				equalVolume(response["b"], entity.getCollector().getAmount());
			}
		}

		private void ClearObstacle(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			// Clearing must still be in progress, so the bar helper has to exist before e.ct is
			// compared with its timer.
			if (entity.getController().getBarHelper() == null)
			{
				UnityEngine.Debug.LogError("CancelClearing::BarHelper should not be null: " + entity.getID());
				return;
			}

			equalCompleteTime(response["e"], entity.getController().getBarHelper().getCompletedTimeSec());
		}

		private void TrainUnit(JSONNode response)
		{
			// Resources come from the r sub-node here, while the building ID is read from the top
			// level.
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			equalArmyQueue(response, entity);
		}

		private void CancelUnitProduction(JSONNode response)
		{
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			equalArmyQueue(response, entity);
		}

		private void UpgradeUnit(JSONNode response)
		{
			// The final false argument means the expected finish time comes from the global
			// planner, not from a paused planner.
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			ResearchLab researchLab = (ResearchLab)obj;
			if (!equalID(response, researchLab.getID()))
			{
				return;
			}
			equalResearchQueue(response, researchLab, false);
		}

		private void BuyResources(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
		}

		private void UnlockBuilding(JSONNode response)
		{
			UnityEngine.Debug.LogWarning(string.Format("CMDCheck: cmd function not implemented for command '{0}'", cmd));
		}

		private void FreeWorker(JSONNode response)
		{
			UnityEngine.Debug.LogWarning(string.Format("CMDCheck: cmd function not implemented for command '{0}'", cmd));
		}

		private void BoostBuilding(JSONNode response)
		{
			UnityEngine.Debug.LogWarning(string.Format("CMDCheck: cmd function not implemented for command '{0}'", cmd));
		}

		private void CollectCaravan(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			// Each caravan in c is matched by ID through a linear search of the local list, and
			// its status is compared as an integer.
			CaravanManager		caravMan = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
			List<Caravan>		caravans = caravMan.getCaravans();
			JSONNode				caravsArray = response["c"].AsArray;

			foreach (JSONNode caravNode in caravsArray)
			{
				bool		caravFound = false;
				int			caravID = caravNode["i"].AsInt;
				foreach (Caravan caravan in caravans)
				{
					if (caravan.getID() == caravID)
					{
						caravFound = true;
						ComparationUtils.compareAndLog("caravan status", caravNode["s"].AsInt, (int)caravan.getStatus(), Comparation.equal);
						break;
					}
				}
				if (!caravFound)
				{
					UnityEngine.Debug.LogError("CollectCaravan::Cant find id caravan:" + caravID);
				}
			}

			// Each cc entry names an inventory item by i, and an ID of 0 is skipped. When the item
			// is missing, the whole inventory is dumped to the log to help trace the mismatch.
			// Otherwise, the item is compared with the server's o node.
			JSONNode	cacheChestArray = response["cc"].AsArray;

			foreach (JSONNode chestNode in cacheChestArray)
			{
				Item item = null;
				int itemID = chestNode["i"].AsInt;
				int index = 0;
				List<Item> invItems = null;
				if (itemID != 0)
				{
					ItemInventory itemInventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
					invItems = itemInventory.getItems();
					foreach (Item itemp in invItems)
					{
						index++;
						if (itemp.getID() == itemID)
						{
						 	item = itemp;
							break;
						}
					}
					if (item == null)
					{
						UnityEngine.Debug.LogError("CollectCaravan::Chest id not found in inventory with response:"+itemID);
						UnityEngine.Debug.LogError("CollectCaravan::Inventory:");
						foreach (Item itemp in invItems)
						{
							UnityEngine.Debug.Log(itemp.debugItemBasicInfo());
						}
					}
					else
					{
						equalItem(chestNode["o"], item);
					}
				}
			}
		}

		private void TrainMana(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			equalResourceQueue(response, entity);
		}

		private void CancelManaProduction(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			equalResourceQueue(response, entity);
		}

		private void FinishNowTrainUnit(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			// Finishing training at once only affects totals here, so just the resources and the
			// attack unit count are compared.
			equalAttackUnits(response, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys());
		}

		private void FinishNowTrainMana(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
		}

		private void FinishNowClearing(JSONNode response)
		{
			// This command expects no local object; passing one is reported and stops the check.
			if (obj != null)
			{
				UnityEngine.Debug.LogError("FinishNowClearing::Envirorment entity should be null");
				return;
			}
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
		}

		private void FinishNowBuilding(JSONNode response)
		{
			BattleMapGameEntity entity = (BattleMapGameEntity)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());

			// A finished building must no longer have a bar helper, and the server must report ct
			// as 0.
			if (entity.getController().getBarHelper() != null)
			{
				UnityEngine.Debug.LogError("FinishNowBuilding::BarHelper should be null");
				return;
			}

			equalTID(response, entity.getCommonModel().getTID());
			equalLevel(response, entity.getCommonModel().getLevel());
			equalCompleteTime(response, 0);

			if (entity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
			{
				equalArmyQueue(response, entity);
			}
			if (entity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
			{
				ResearchLab researLab = (ResearchLab)entity;
				// This repeats the presence check from equalResearchQueue. It also requires the
				// research to be switched back on and timed by a global planner keyed by the lab's
				// ID.
				bool exist = response["rq"] != null;
				JSONArray array = response["rq"].AsArray;
				if ((!researLab.hasSomethingToResearch() && exist) || (researLab.hasSomethingToResearch() && !exist))
				{
					UnityEngine.Debug.LogError("FinishNowBuilding::Research lab reserching inconsistence: " + entity.getID());
					return;
				}
				if (!researLab.isResearchingOn())
				{
					UnityEngine.Debug.LogError("FinishNowBuilding::Research lab 'research' should be ON: " + entity.getID());
					return;
				}

				JSONNode researchNode = null;
				for (int i = 0; i < array.Count; i++)
				{
					researchNode = array[i];
					if (researchNode["i"].AsInt == researLab.getID())
					{
						break;
					}
				}

				if (researchNode == null)
				{
					UnityEngine.Debug.LogError("FinishNowBuilding::Research lab is researching but server didnt attach the research node..: " + entity.getID());
					return;
				}

				equalTID(researchNode, researLab.getElementResearching().getTID());

				TimePlanner globalTimePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(researLab.getID());
				if (globalTimePlanner == null)
				{
					UnityEngine.Debug.LogError("FinishNowBuilding::Should have a timeplanner checking reserching time: " + entity.getID());
					return;
				}
				equalCompleteTime(researchNode, globalTimePlanner.completeTimeSec);
			}
		}

		private void UpgradeSpell(JSONNode response)
		{
			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			ResearchLab researchLab = (ResearchLab)obj;
			if (!equalID(response, researchLab.getID()))
			{
				return;
			}
			equalResearchQueue(response, researchLab, false);
		}

		private void FinishNowUpgradeUnit(JSONNode response)
		{
			ResearchLab entity = (ResearchLab)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			// After finishing at once, the lab should no longer be researching. The new levels are
			// then checked through the ri array.
			if (entity.isResearchingOn())
			{
				UnityEngine.Debug.LogError("FinishNowUpgradeUnit::Research lab is still reasearching");
			}

			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			equalResearchInfo(response);
		}

		private void FinishNowUpgradeSpell(JSONNode response)
		{
			ResearchLab entity = (ResearchLab)obj;
			if (!equalID(response, entity.getID()))
			{
				return;
			}
			if (entity.isResearchingOn())
			{
				UnityEngine.Debug.LogError("FinishNowUpgradeUnit::Research lab is still reasearching");
			}

			equalResources(response, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
			equalResearchInfo(response);
		}

		private void OpenItem(JSONNode response)
		{
			Item openedItem = (Item)obj;
			// The server describes the opened item under i, using the same format equalItem reads
			// for chests.
			equalItem(response["i"], openedItem);
		}

		private void UseItem(JSONNode response)
		{
			Item			item = (Item)obj;
			IItemBehavior	behavior = item.getBehavior();
			IList<int>		enti = behavior.getAffectedEntitiesID();

			// For spawn items, only the number of unit IDs in i.ei is compared with the affected
			// entities.
			if (behavior is ItemBehaviorSpawnUnit)
			{
				JSONArray	unitIDs = response["i"]["ei"].AsArray;
				if (unitIDs.Count != enti.Count)
				{
					UnityEngine.Debug.LogError("UseItem::ItemBehaviorSpawnUnit num of units mismatch");
					return;
				}

				AttackSys		attackUnitsSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
				UnitProfiles	localProfiles = attackUnitsSys.getUnitProfiles();
				UnityEngine.Debug.Log("Out of date");
            }
			else if (behavior is ItemBehaviorCreateBuilding)
			{
				// Reading index 0 requires the behaviour to report at least one affected entity.
				// The entity, its EntityManager registration and its time planner are all moved to
				// the server ID before the TID and complete time are compared.
				int entID = enti[0];
				Building local = (Building)Singleton<EntityManager>.Instance.getEntityFromID(enti[0]);
				JSONNode remote = response["b"];
				int remoteID = remote["i"].AsInt;
				TimePlanner timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(entID);
				if (timePlanner == null)
				{
					UnityEngine.Debug.LogError("UseItem::Should have a timeplanner checking reserching time: " + local.getID());
					return;
				}
				local.setID(remoteID);
				Singleton<EntityManager>.Instance.replaceEntityID(entID, remoteID);
				timePlanner.id = remoteID;
				equalTID(remote, local.buildingModel.TID);
				equalCompleteTime(remote, timePlanner.completeTimeSec);
			}
		}

		/// <summary>
		/// Matches its command name but performs no checks.
		/// </summary>
		private void UpgradeMultipleBuildings(JSONNode response)
		{
		}

		private void GetPlayerGameState(JSONNode response)
		{
		}

		private void ChangeDefenseArmyTid(JSONNode response)
		{
			DefenseArmy defenseArmy = (DefenseArmy)obj;
			if (!equalID(response, defenseArmy.getID()))
			{
				return;
			}

			// Here du is an array of defense armies, and the entry whose i matches this army's ID
			// is the one checked.
			JSONArray	jsonDefenseArmy = response["du"].AsArray;
			JSONNode	defenseArmyNode = null;

			for (int i = 0; i < jsonDefenseArmy.Count; i++)
			{
				defenseArmyNode = jsonDefenseArmy[i];
				int id = defenseArmyNode["i"].AsInt;

				if (id == defenseArmy.getID())
				{
					break;
				}
			}

			if (defenseArmyNode == null)
			{
				UnityEngine.Debug.LogError("ChangeDefenseArmyTid::Defense army not found with ID: " + defenseArmy.getID());
				return;
			}

			TID tid = (TID)defenseArmyNode["t"].AsInt;
			if (tid != defenseArmy.getUnitModel().TID)
			{
				UnityEngine.Debug.LogError("ChangeDefenseArmyTid::Defense army TID mismatch, def army ID: " + defenseArmy.getID());
			}
		}

		private void RemoveUnit(JSONNode response)
		{
			equalAttackUnits(response, (AttackSys)obj);
		}

		private void EquipSpell(JSONNode response)
		{
			equalSpells(response, (SpellEquipped)obj);
		}

		private void UnEquipSpell(JSONNode response)
		{
			equalSpells(response, (SpellEquipped)obj);
		}

		private void BuyShield(JSONNode response)
		{
			// BuyShield and RemoveShield both compare the player's shield complete time with the
			// server's sct.
			equalShieldTime(response, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT());
		}

		private void RemoveShield(JSONNode response)
		{
			equalShieldTime(response, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT());
		}

		private void AddResource(JSONNode response)
		{
			equalResources(response["r"], Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM());
		}

		private void CollectHonor(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();

			equalResources(response["r"], player.getResourceM());

			Honor	playerHonor = player.getHonor();
			// A missing h node counts as a mismatch for both honor values, and the combined result
			// is not used.
			JSONNode	honorNode = response["h"];

			bool equal = honorNode != null ? ComparationUtils.compareAndLog("points", honorNode["p"].AsInt, playerHonor.getPoints(), Comparation.equal) : false;
			equal &= honorNode != null ? ComparationUtils.compareAndLog("honor collectables", honorNode["c"].AsInt, playerHonor.getCollectables(), Comparation.equal) : false;

		}

		private void FinishNowMoveBaseColdDownTime(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
			equalResources(response["r"], player.getResourceM());
		}

		private void BuyBuilder(JSONNode response)
		{
			Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
			equalResources(response["r"], player.getResourceM());
		}

		private void SetReplaysState(JSONNode response)
		{
			ReplaySys replaySys = (ReplaySys)obj;
			// Replay IDs are strings, read with Value, and each state integer is cast to
			// ReplayLog.State. A replay the server lists but the client lacks is logged as not
			// found.
			JSONArray array = response["ry"].AsArray;
			foreach (JSONNode node in array)
			{
				string replayID = node["i"].Value;
				ReplayLog.State state = (ReplayLog.State)node["s"].AsInt;

				ReplayLog replay;
				if (replaySys.findReplay(replayID, out replay))
				{
					if (replay.getState() != state)
					{
						UnityEngine.Debug.LogError("ReplayId " + replayID +  " doesnt match the state: " + state);
					}
				}
				else
				{
					UnityEngine.Debug.LogError("ReplayId " + replayID + " not found in the game state");
				}
			}
		}
	}
}
