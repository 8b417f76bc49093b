using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using GarnoVik.Replay;
using GarnoVik.Game;

namespace GarnoVik.Replay
{
	/// <summary>
	/// Implementation of IShortReplayLog. This class is suboptimal to keep it in memory when
	/// we have about... 100 replays to show. That's why the short version is better.
	/// </summary>
	public class ReplayLog : IShortReplayLog 
	{
		/// <summary>
		/// Stored in the replay JSON under "s" as its integer value, so these numbers must not
		/// change.
		/// </summary>
		public enum State
		{
			NotSeen = 0,
			Seen = 1,
			Alert = 2,
		}

		private JSONNode replayData;
		private IList<AttackItem> atkItems;

		//Since we need to download replays for fast battle, we need to keep track of this
		//replay to not need to re-download the replay for full visualization.
		private bool isLongLog; 

		/// <summary>
		/// Wraps the JSON record directly. Getters read it on every call and setters write into it,
		/// so changes show up in getReplayData.
		/// </summary>
		public ReplayLog(JSONNode replayData)
		{
			this.replayData = replayData;
			this.atkItems = null;
			this.isLongLog = false;
		}

		/// <summary>
		/// Gets the replay ID.
		/// </summary>
		/// <returns>The replay ID.</returns>
		public string getReplayID()
		{
			return this.replayData["i"].Value;
		}

		/// <summary>
		/// Gets whether this replay is expired or not. They can be expired because after some amount of time
		/// no one can vidion them and they expire to save memory.
		/// </summary>
		/// <returns><c>true</c> if this instance is expired; otherwise, <c>false</c>.</returns>
		public bool isExpired()
		{
			return SingletonEntity<GlobalTimePlanner>.Instance.isComplete(
				this.replayData["ex"].AsDouble);
		}

		/// <summary>
		/// Gets the state of the replay.
		/// </summary>
		/// <returns>The state.</returns>
		public State getState()
		{
			return (State)(this.replayData["s"].AsInt);
		}

		/// <summary>
		/// Sets the state of the repla.
		/// </summary>
		/// <param name="s">S.</param>
		public void setState(State s)
		{
			// Stored as a string and parsed back by AsInt in getState.
			this.replayData["s"] = ((int)s).ToString();
		}

		/// <summary>
		/// Gets the defender player ID.
		/// </summary>
		/// <returns>The defender I.</returns>
		public string getDefenderID()
		{
			return this.replayData["dgs"]["pi"]["pid"].Value;
		}

		/// <summary>
		/// Gets the defender name.
		/// </summary>
		/// <returns>The defender name.</returns>
		public string getDefenderName()
		{
			return this.replayData ["dgs"] ["pi"] ["pn"].Value;
		}

		/// <summary>
		/// Gets the defender node model.
		/// </summary>
		/// <returns>The defender node model.</returns>
		public BigMapNodeModel getDefenderNodeModel()
		{
			// Uses the defender's player level "l" as the node model level, the same value
			// getDefenderLevel returns.
			TID tidTown = (TID)(this.replayData ["dgs"] ["pi"] ["t"].AsInt);
			int level = this.replayData ["dgs"] ["pi"] ["l"].AsInt;

			return BaseModel<BigMapNodeModel>.getByTID (tidTown, level);
		}

		/// <summary>
		/// Gets the defender clan name.
		/// </summary>
		/// <returns>The defender clan name.</returns>
		public string getDefenderClanName()
		{
			return this.replayData ["dgs"] ["pi"] ["cn"].Value;
		}

		/// <summary>
		/// Gets the defender XP.
		/// </summary>
		/// <returns>The defender XP.</returns>
		public int getDefenderXP()
		{
			return this.replayData ["dgs"] ["pi"] ["xp"].AsInt;
		}

		/// <summary>
		/// Gets the defender level.
		/// </summary>
		/// <returns>The defender level.</returns>
		public int getDefenderLevel()
		{
			return this.replayData ["dgs"] ["pi"] ["l"].AsInt;
		}

		/// <summary>
		/// Gets the defender honor.
		/// </summary>
		/// <returns>The defender honor.</returns>
		public int getDefenderHonor()
		{
			return this.replayData ["dgs"] ["pi"] ["h"].AsInt;
		}

		/// <summary>
		/// Gets the defender cell.
		/// </summary>
		/// <returns>The defender cell.</returns>
		public int getDefenderCell()
		{
			return this.replayData ["dgs"]["pi"]["m"].AsInt;
		}

		/// <summary>
		/// Gets the defender map cell.
		/// </summary>
		/// <returns>The defender map cell.</returns>
		public Point getDefenderMapCell()
		{
			return new Point (this.replayData ["dgs"]["pi"]["m"]["x"].AsInt,
			                 this.replayData ["dgs"]["pi"]["m"]["y"].AsInt);
		}
			

		/// <summary>
		/// Gets the attacker ID.
		/// </summary>
		/// <returns>The attacker I.</returns>
		public string getAttackerID()
		{
			return this.replayData["ai"]["pi"]["pid"].Value;
		}

		/// <summary>
		/// Gets the attacker name.
		/// </summary>
		/// <returns>The attacker name.</returns>
		public string getAttackerName()
		{
			return this.replayData["ai"]["pi"]["pn"].Value;
		}

		/// <summary>
		/// Gets the attacker level.
		/// </summary>
		/// <returns>The attacker level.</returns>
		public int getAttackerLevel()
		{
			return this.replayData["ai"]["pi"]["l"].AsInt;
		}

		/// <summary>
		/// Gets the attacker XP.
		/// </summary>
		/// <returns>The attacker XP.</returns>
		public int getAttackerXP()
		{
			return this.replayData["ai"]["pi"]["xp"].AsInt;
		}

		/// <summary>
		/// Gets the attacker mana.
		/// </summary>
		/// <returns>The attacker mana.</returns>
		public int getAttackerMana()
		{
			return this.replayData["ai"]["pi"]["ma"].AsInt;
		}

		/// <summary>
		/// Gets the attacker honor.
		/// </summary>
		/// <returns>The attacker honor.</returns>
		public int getAttackerHonor()
		{
			return this.replayData["ai"]["pi"]["h"].AsInt;
		}

		/// <summary>
		/// Gets the attacker map cell.
		/// </summary>
		/// <returns>The attacker map cell.</returns>
		public Point getAttackerMapCell()
		{
			JSONNode tempNode =  this.replayData["ai"]["pi"]["m"];

			return new Point (tempNode["x"].AsInt, tempNode["y"].AsInt);
		}

		//------------------------------------------------------------------
		/// <summary>
		/// Gets the defender crowns.
		/// </summary>
		/// <returns>The defender crowns.</returns>
		public int getDefenderCrowns()
		{
			return this.replayData ["dgs"] ["pi"] ["cr"].AsInt;
		}

		/// <summary>
		/// Gets the attacker crowns.
		/// </summary>
		/// <returns>The attacker crowns.</returns>
		public int getAttackerCrowns()
		{
			return this.replayData ["ai"]["pi"]["cr"].AsInt;
		}
			
		//------------------------------------------------------------------


		/// <summary>
		/// Gets whether is an attack replay or a defense replay. For ex. in attack replays,
		/// one can not show a "counter-attack" because obviously yourself are the attacker.
		/// </summary>
		/// <returns><c>true</c>, if attack replay, <c>false</c> otherwise.</returns>
		public bool isAttackReplay()
		{
			// A replay is an attack replay only when the stored attacker ID equals the main
			// player's ID as an exact string. Every other replay counts as a defense.
			return this.getAttackerID ().Equals (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
		}
			
		/// <summary>
		/// Gets whether it was a victory of defeat
		/// </summary>
		/// <returns><c>true</c>, if victory was, <c>false</c> otherwise.</returns>
		public bool isVictory()
		{
			// Victory is judged from the attacker's side, then flipped for defense replays so the
			// result is from the main player's side. Example: with a threshold of 50 and 60
			// destroyed, an attack replay is a victory and a defense replay a defeat.
			bool victory = this.getBattlePercentage () >= BaseModel<GlobalsModel>.FindByName (
				"MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue;
			if (isAttackReplay()) {
				return victory;
			} else {
				return !victory;
			}
		}

		/// <summary>
		/// Gets the battle complete time.
		/// </summary>
		/// <returns>The battle complete time.</returns>
		public double getBattleCompleteTime()
		{
			return this.replayData ["bi"] ["ts"] ["ct"].AsDouble;
		}

		/// <summary>
		/// Gets the battle start time.
		/// </summary>
		/// <returns>The battle start time.</returns>
		public double getBattleStartTime()
		{
			return this.replayData ["bi"] ["ts"] ["st"].AsDouble;
		}

		/// <summary>
		/// Gets the battle time until present. Used for displaying "x hours ago", "x days ago".
		/// </summary>
		/// <returns>The battle time ago.</returns>
		public double getBattleTimeAgo()
		{
			// Assumes "ct" uses the same unit as nowSec; e.g. now 1000 and completion 400 give
			// 600.
			return SingletonEntity<GlobalTimePlanner>.Instance.nowSec () - getBattleCompleteTime ();
		}

		/// <summary>
		/// Gets the gold obtained in this battle.
		/// </summary>
		/// <returns>The gold.</returns>
		public int getGold()
		{
			return this.replayData ["bi"] ["r"] ["g"].AsInt;
		}

		/// <summary>
		/// Gets the food absolutely obtained or lost in this battle. Don't confuse with the provisions
		/// percentage, which is a ratio.
		/// </summary>
		/// <returns>The food.</returns>
		public int getFood()
		{
			return this.replayData ["bi"] ["r"] ["f"].AsInt;
		}

		/// <summary>
		/// Gets the stones absolutely obtained or lost in this battle. Don't confuse with the provisions
		/// percentage, which is a ratio.
		/// </summary>
		/// <returns>The stones.</returns>
		public int getStones()
		{
			return this.replayData ["bi"] ["r"] ["s"].AsInt;
		}

		/// <summary>
		/// Gets the battle percentage destroyed. The battle percentage is a ratio, where 0 means
		/// that the attacker has no provisions at all in his provision wagons and 100 means that
		/// the attacker conquered all, so the provision wagons were 100% full.
		/// </summary>
		/// <returns>The battle percentage.</returns>
		public float getBattlePercentage()
		{
			return this.replayData ["bi"]["d"].AsFloat;
		}

		/// <summary>
		/// Gets the record of the attacker clan to avoid having to query the database to obtain
		/// the image or the name.
		/// </summary>
		/// <returns>The atk clan record.</returns>
		public ClanInfo getAtkClanInfo()
		{
			return GameStateVP400.getGameStateClanInfo (this.replayData ["ai"] ["clan"]);
		}

		/// <summary>
		/// Gets the record of the defender clan to avoid having to query the database to obtain
		/// the image or the name.
		/// </summary>
		/// <returns>The def clan record.</returns>
		public ClanInfo getDefClanInfo()
		{
			return GameStateVP400.getGameStateClanInfo (this.replayData ["dgs"] ["clan"]);
		}
			
		/// <summary>
		/// Gets the crowns after the battle if the battle already happend and it is a replay.
		/// If it is not a replay, they will be calculated (important attacks, clans,...) with the
		/// actual battle.
		/// </summary>
		/// <param name="newAtkCrowns">New atk crowns.</param>
		/// <param name="newDefCrowns">New def crowns.</param>
		public void getCrownsAfterBattle(out int newAtkCrowns, out int newDefCrowns)
		{
			// Recomputed from the stored crowns and percentage on each call; no after-battle value
			// is read from the JSON.
			int stars = BattleUtils.pertentageDestroyedToStars (this.getBattlePercentage ());
			int atkCrowns = this.getAttackerCrowns ();
			int defCrowns = this.getDefenderCrowns ();
			BigMapNodeModel defendernodeModel = this.getDefenderNodeModel ();

			BattleUtils.calculateCrownsAfterBattle (defendernodeModel, atkCrowns, defCrowns, stars, out newAtkCrowns, out newDefCrowns);
		}
			
		/// <summary>
		/// Gets the crowns difference after battle.
		/// </summary>
		/// <param name="atkCrownsDiff">Atk crowns diff.</param>
		/// <param name="defCrownsDiff">Def crowns diff.</param>
		public void getCrownsBattleDiff(out int atkCrownsDiff, out int defCrownsDiff)
		{
			int prevAtkCrowns = 0;
			int prevDefCrowns = 0;
			int afterDefCrowns = this.getDefenderCrowns ();
			int afterAtkCrowns = this.getAttackerCrowns ();

			// These receive the recomputed crowns, so each difference is recomputed minus stored;
			// e.g. 9 recomputed and 10 stored give -1.
			this.getCrownsAfterBattle (out prevAtkCrowns, out prevDefCrowns);

			//IMPORTANT: these are differences (they can be negative, too. -1 for example means
			//that attackr lost a crown)
			atkCrownsDiff = prevAtkCrowns - afterAtkCrowns;
			defCrownsDiff = prevDefCrowns - afterDefCrowns;
		}

		/// <summary>
		/// Gets the attack items (units, spells and squads)
		/// </summary>
		/// <returns>The attack items.</returns>
		public IList<AttackItem> getAttackItems()
		{
			// Built once and then cached. After the first call, later changes to "bi"/"ai",
			// including saveAttackItems, are not picked up.
			if (this.atkItems != null) { return this.atkItems; }

			// Each entry has a type "t" and a flat array "c" written by saveAttackItems. Units and
			// spells hold four values (TID, level, spawn count, start count); squads hold four per
			// member unit.
			JSONArray tempItemsData = this.replayData ["bi"]["ai"].AsArray;

			this.atkItems = new List<AttackItem>(tempItemsData.Count);

			//Paint the components of the items.
			for (int i = 0; i < tempItemsData.Count; i++) {
				JSONNode tempItemData = tempItemsData [i];
				TID tempTID = (TID)(tempItemData ["t"].AsInt);
				JSONArray tempItemComps = tempItemData ["c"].AsArray;

				// Entries of any other type are skipped and add nothing to the list.
				switch (tempTID) {
				case TID.TID_ATTACK_ITEM_UNIT:
					TID unitTID = (TID)(tempItemComps[0].AsInt);
					int unitLevel = tempItemComps [1].AsInt;
					int unitSpawnCount = tempItemComps [2].AsInt;
					int unitStartCount = tempItemComps [3].AsInt;

					// The constructor takes the start count before the spawn count, the reverse of
					// the JSON order.
					UnitItem unit = new UnitItem (unitStartCount, unitSpawnCount, 
						BaseModel<UnitModel>.getByTID (unitTID, unitLevel));
					unit.setSpawn(unitSpawnCount > 0);

					this.atkItems.Add (unit);

					break;
				case TID.TID_ATTACK_ITEM_SPELL:
					TID spellTID = (TID)(tempItemComps[0].AsInt);
					int spellLevel = tempItemComps [1].AsInt;
					int spellSpawnCount = tempItemComps [2].AsInt;
					int spellStartCount = tempItemComps [3].AsInt;

					SpellItem spell = new SpellItem (spellStartCount, spellSpawnCount, 
						BaseModel<SpellModel>.getByTID (spellTID, spellLevel));
					spell.setSpawn(spellSpawnCount > 0);

					this.atkItems.Add (spell);

					break;
				case TID.TID_ATTACK_ITEM_SQUAD:
					IList<UnitItem> unitItems = new List<UnitItem>(tempItemComps.Count);
					bool spawned = false;

					// Steps by four, so eight values give two units. The squad counts as spawned
					// if any member had a spawn count above zero.
					for (int k = 0; k < tempItemComps.Count; k += 4) {
						TID squadUnitTID = (TID)tempItemComps [k].AsInt;
						int squadUnitLevel = tempItemComps [k + 1].AsInt;
						int squadSpawnCount = tempItemComps [k + 2].AsInt;
						int squadStartCount = tempItemComps [k + 3].AsInt;

						unitItems.Add (new UnitItem (squadStartCount, squadSpawnCount,
							BaseModel<UnitModel>.getByTID (squadUnitTID, squadUnitLevel)));

						spawned |= squadSpawnCount > 0;
					}

					SquadItem squad = new SquadItem (unitItems, 1);
					squad.setSpawn (spawned);

					this.atkItems.Add (squad);

					break;
				}
			}

			return this.atkItems;
		}

		/// <summary>
		/// Saves the attack items. This method is used by the attacker to save his attack items
		/// from the current battle into the replay data.
		/// </summary>
		public void saveAttackItems()
		{
			//Our inner array
			JSONNode tempItemsData = new JSONArray();

			//Pass the attackItems to the array
			AttackItems attackItems = Singleton<BattleMap>.Instance.getAttackManager ().getAttackItems ();

			// The whole "bi"/"ai" array is replaced at the end, not merged, and the getAttackItems
			// cache is not reset.
			IList<AttackItem> items = attackItems.getItems ();

			//Save the items of the attack here, eg. 5 archers, 6 barbarians, 1 battleaxe
			for (int i = 0; i < items.Count; i++) {
				//Save it to our JSONObject
				JSONNode tempItemData = new JSONClass ();
				JSONNode tempItemComps = new JSONArray();
				AttackItem tempItem = items [i];

				// This layout must stay in step with getAttackItems. Numbers are stored as strings
				// and read back with AsInt.
				tempItemData["t"] = TIDExtensions.ToStringAsInt(tempItem.getAttackItemTID ());

				switch (tempItem.getAttackItemTID()) {
				case TID.TID_ATTACK_ITEM_SPELL:
				// Spells and units share the same four-value layout.
				case TID.TID_ATTACK_ITEM_UNIT:
					tempItemComps.Add (TIDExtensions.ToStringAsInt(tempItem.getTID())); //unit TID
					tempItemComps.Add (tempItem.getLevel().ToString()); //unit level
					tempItemComps.Add (tempItem.getSpawnCount().ToString()); //unit spawn count
					tempItemComps.Add (tempItem.getStartCount().ToString()); //unit start count

					break;
				// The cast assumes every item with the squad type is a SquadItem.
				case TID.TID_ATTACK_ITEM_SQUAD:
					SquadItem squad = (SquadItem)tempItem;
					IList<UnitItem> squadUnits = squad.getUnitItems ();

					for (int j = 0; j < squadUnits.Count; j++) {
						tempItemComps.Add (TIDExtensions.ToStringAsInt(squadUnits[j].getTID())); //unit TID inside squad
						tempItemComps.Add (squadUnits[j].getLevel().ToString()); //unit level inside squad
						tempItemComps.Add (squadUnits[j].getSpawnCount().ToString()); //unit spawn count inside squad
						tempItemComps.Add (squadUnits[j].getStartCount().ToString()); //unit start count
					}

					break;
				}

				tempItemData["c"] = tempItemComps;

				tempItemsData.Add (tempItemData);
			}

			//And finally add it to the replayData
			this.replayData ["bi"]["ai"] = tempItemsData;
		}

		/// <summary>
		/// Flattens each command into four strings in order: attack item index, x, y, timestamp.
		/// Two commands give eight entries.
		/// </summary>
		public void saveBattleCmdsSeq(IList<BattleCMD> battleCmds)
		{
			JSONArray battleCMDArray = new JSONArray ();

			for (int i = 0; i < battleCmds.Count; i++) {
				BattleCMD cmd = battleCmds [i];

				string cmdAtkItemIndex = cmd.atkItemIndx.ToString ();
				string cmdX = cmd.cell.x.ToString ();
				string cmdY = cmd.cell.y.ToString ();
				string cmdTimestamp = cmd.timeStamp.ToString ();

				battleCMDArray.Add (cmdAtkItemIndex);
				battleCMDArray.Add (cmdX);
				battleCMDArray.Add (cmdY);
				battleCMDArray.Add (cmdTimestamp);
			}

			this.replayData ["bi"] ["sq"] = battleCMDArray;
		}

		public IList<BattleCMD> getBattleCMDSeq()
		{
			JSONArray battleCMDArray = this.replayData ["bi"] ["sq"].AsArray;
			IList<BattleCMD> battleCmds = new List<BattleCMD> (battleCMDArray.Count / 5);

			// Reads four values per command to match saveBattleCmdsSeq, so the array length must
			// be a multiple of four.
			for (int i = 0, l = battleCMDArray.Count; i < l; i += 4) {
				BattleCMD cmd;
				cmd = new BattleCMD ();
				cmd.atkItemIndx = battleCMDArray [i].AsInt;
				cmd.cell = new Point (battleCMDArray [i + 1].AsInt, battleCMDArray [i + 2].AsInt);
				cmd.timeStamp = battleCMDArray [i + 3].AsDouble;

				battleCmds.Add (cmd);
			}

			return battleCmds;
		}
				
		/// <summary>
		/// Only gold and food are written; stones under "s" are left as they were.
		/// </summary>
		public void saveReward(int gold, int food)
		{
			this.replayData ["bi"] ["r"] ["g"] = gold.ToString ();
			this.replayData ["bi"] ["r"] ["f"] = food.ToString ();
		}

		public void savePercentageDestroyed(float percentage)
		{
			// Two decimals with the invariant culture keep a dot as the separator on any device
			// locale; e.g. 45.678 is stored as "45.68".
			this.replayData ["bi"] ["d"] = percentage.ToString ("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}

		public JSONNode getReplayData()
		{
			return this.replayData;
		}

		/// <summary>
		/// Set by ReplaySys when the full log replaces the short one in its list.
		/// </summary>
		public void setLongLog(bool loong)
		{
			this.isLongLog = loong;
		}

		public bool isLongReplay()
		{
			return this.isLongLog;
		}
	}
}
