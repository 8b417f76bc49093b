/*
 * Plays back a recorded command list by advancing a replay clock each frame and issuing each
 * command's item selection and spawn once the clock reaches its timestamp. Playback speed is a
 * time scale shared with GlobalTimePlanner: fast-forward cycles it, pause sets it to 0, and battle
 * end resets it to 1 and stops further updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace GarnoVik.Replay {
	public class MediaReplay {

		public const bool DEBUG_REPLAY_ON = false;

		public const bool USE_DT_REPLAY_ON = false;

		public const int MAX_PLAY_FOWARD = 4;

		public const int SEC_BEFORE_FIRST_SPAWN = 5;

		static public StringBuilder sb = new StringBuilder();

		ReplayMemoryStream memStream;

		IList<BattleCMD> battleCMDs;

		ReplayLog replayLog;

		int timeScale;

		int timeScaleOnPaused;

		int cmdIndx;

		IDictionary<TID, int> atkItemToIndx;

		BattleMap battleMap;

		double elapsed;

		bool firstFrame;

		bool endBattle;

		public MediaReplay(ReplayLog replay) {
			this.battleCMDs = replay.getBattleCMDSeq();
			// Starting the clock at the first command's timestamp makes that command fire on the
			// first update; an empty list starts the clock at 0.
			this.elapsed = battleCMDs.Count > 0 ? battleCMDs[0].timeStamp : 0;
			this.replayLog = replay;
			this.timeScale = 1;
			this.battleMap = Singleton<BattleMap>.Instance;
			this.firstFrame = true;
			SingletonEntity<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
			Singleton<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle += onEndBattle;
		}

		private void initAtkItemsToIndx() {
			atkItemToIndx = new Dictionary<TID, int>();
			IList<AttackItem> atkItems = battleMap.getAttackManager().getAttackItems().getItems();
			for (int i = 0; i < atkItems.Count; ++i) {
				atkItemToIndx.Add(atkItems[i].getTID(), i);
			}
		}

		public void update(ref float dt) {
			if (endBattle)
				return;
			float oldDt = dt;
			updateCMDs(ref dt);
			// dt is compared after scaling; at scale 1 it is unchanged and the planner is not
			// notified.
			if (oldDt != dt) {
				SingletonEntity<GlobalTimePlanner>.Instance.battleDtChanged(oldDt, dt);
			}
		}

		public void updateCMDs(ref float dt) {
			// The scaled dt is written back to the caller: at scale 2 a 0.02 frame becomes 0.04,
			// and at scale 0 the clock stops.
			dt = dt * timeScale;
			elapsed += dt;
			// A loop rather than a single check, so every command that falls due within one frame
			// fires in order, which matters at higher scales.
			while (cmdIndx < battleCMDs.Count && elapsed >= battleCMDs[cmdIndx].timeStamp) {
				AttackItems atkItems = battleMap.getAttackManager().getAttackItems();
				int atkItemIndx = battleCMDs[cmdIndx].atkItemIndx;
				if (atkItemIndx < atkItems.getNumItems()) { 
					atkItems.performAction(battleCMDs[cmdIndx].atkItemIndx);
					switch (atkItems.getItemSelected().getAttackItemTID()) {
						case TID.TID_ATTACK_ITEM_UNIT:
						case TID.TID_ATTACK_ITEM_SQUAD:
							battleMap.tryToSpawnUnit(battleCMDs[cmdIndx].cell);
							break;

						case TID.TID_ATTACK_ITEM_SPELL:
							battleMap.tryToSpawnSpell(battleCMDs[cmdIndx].cell);
									break;
					}
				}
				cmdIndx++;
			}
		}

		private void onEndBattle() {
			endBattle = true;
			Singleton<BattleMap>.Instance.getAttackManager().getBattleMode().getBattleCntrl().OnEndBattle -= onEndBattle;
			stopReplay();
		}

		public void stopReplay() {
			timeScale = 1;
			SingletonEntity<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
		}

		public void playAgain() {
			ReplaySys repSys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
			repSys.downloadAndPlayReplay(replayLog.getReplayID());
		}

		public float playFoward() {
			// Doubles up to MAX_PLAY_FOWARD and then wraps, giving the sequence 1, 2, 4, then back
			// to 1.
			timeScale = (timeScale * 2 <= MAX_PLAY_FOWARD ? timeScale * 2 : 1);
			SingletonEntity<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
			return timeScale;
		}

		public void pause(bool pause) {
			if (pause) {
				timeScaleOnPaused = timeScale;
				timeScale = 0;
			} else {
				timeScale = timeScaleOnPaused;
			}
			SingletonEntity<GlobalTimePlanner>.Instance.setBattleTimeScale(timeScale);
		}

		public ReplayLog getReplayLog() {
			return replayLog;
		}
	}
}
