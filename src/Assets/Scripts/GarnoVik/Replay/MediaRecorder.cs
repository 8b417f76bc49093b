/*
 * Records a battle as a list of timestamped commands and writes them, with rewards, destruction
 * and start and end times, into a ReplayLog. The constructor subscribes to item spawns and to
 * battle start and end on the BattleMap singleton. Each spawn appends a command, and battle end
 * appends a closing command and then fills the log. createReplayLog must have run before the
 * battle ends, and clear removes the subscriptions when the recorder is discarded. getShortReplay
 * gives a trimmed copy without the command sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace GarnoVik.Replay {
	public struct SpawnInfo {

		public TID spawnTID;

		public Point spawnCell;

		public SpawnInfo(TID t, Point c) {
			spawnTID = t;
			spawnCell = c;
		}
	}

	public class MediaRecorder {

		int endBattleBtnCode = -1;

		IList<BattleCMD> battleCmds;

		ReplayLog replayLog;

		ReplayMemoryStream memStream;

		IList<SpawnInfo> spawnInfos;

		bool recording;

		double startTS;

		double endTS;

		int prevSpawnCount;

		public MediaRecorder() {
			battleCmds = new List<BattleCMD>(200);
			replayLog = null;

			AttackItems atkItems = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
			atkItems.OnItemSpawn += handleOnItemSpawn;
			// One past the highest item index, so the closing command recorded at battle end never
			// matches an item. MediaReplay skips any index not below getNumItems, so this command
			// only moves playback past it.
			endBattleBtnCode = atkItems.getNumItems() + 1;

			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += onEndBattle;
			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle += onStartBattle;
		}

		private void onStartBattle() {
			recording = true;
			startTS = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		}


		public void recordFrame(float dt) {
			if (!recording)
				return;
		}

		private void onEndBattle() {
			recording = false;
			endTS = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
			handleOnItemSpawn(endBattleBtnCode, new Point(0,0));

			completeReplay();
		}

		private void handleOnItemSpawn(int selected, Point cell) {
			BattleCMD cmd = new BattleCMD();
			cmd.atkItemIndx = selected;
			cmd.cell = cell;
			cmd.timeStamp = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
			battleCmds.Add(cmd);
		}

		public void createReplayLog(JSONNode replayN) {
			replayLog = new ReplayLog(replayN);
		}

		private void completeReplay() {
			BattleController bc = Singleton<BattleMap>.Instance.getAttackManager().getBattleController();
			BattleInfo bi = bc.getBattleInfo();
			int gold = bi.getCurResourceReward(EResource.GOLD);
			int food = bi.getCurResourceReward(EResource.FOOD);

			replayLog.saveAttackItems();
			replayLog.saveBattleCmdsSeq(battleCmds);
            replayLog.saveReward(gold, food);
			replayLog.savePercentageDestroyed(bi.getCurPercentageDestroyed());

            // If the start event never fired, startTS is still 0; using endTS instead gives a
            // zero-length battle with st equal to ct.
            if (startTS == 0) {
                startTS = endTS;
            }
			double dt = endTS - startTS;
			// Timestamps are truncated to whole seconds and stored as strings.
			replayLog.getReplayData()["bi"]["ts"]["st"] = ((int)startTS).ToString();
			replayLog.getReplayData()["bi"]["ts"]["ct"] = ((int)endTS).ToString();
		}

		public void clear() {
			Singleton<BattleMap>.Instance.getAttackManager().getAttackItems().OnItemSpawn -= handleOnItemSpawn;
			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle -= onEndBattle;
			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnStartBattle -= onStartBattle;
		}

		public JSONNode getLongReplay() {
			return replayLog.getReplayData();
		}

		public JSONNode getShortReplay() {
			// Round-tripping through a string gives an independent copy, so removing sq below
			// leaves the long replay's command sequence intact.
			JSONNode n = JSONNode.Parse(replayLog.getReplayData().ToString());
			JSONNode c = new JSONClass();
			c["i"] = n["i"].Value;
			c["s"] = ((int)ReplayType.DefenseReplay).ToString();
			c["ex"] = n["ex"].Value;
			c["ai"]["pi"] = n["ai"]["pi"];
			c["dgs"]["pi"] = n["dgs"]["pi"];

            if (n["ai"]["clan"] != null) {
                c["ai"]["clan"] = n["ai"]["clan"];
            }
            
            if (n["dgs"]["clan"] != null) {
                c["dgs"]["clan"] = n["dgs"]["clan"];
            }

			c["bi"] = n["bi"];
			c["bi"].Remove("sq");
			return c;
		}
        

    }
}
