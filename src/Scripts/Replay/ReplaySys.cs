using System.Collections.Generic;
using GarnoVik.Game;
using GarnoVik.Replay;
using SimpleJSON;
using UnityEngine;

namespace GarnoVik.Replay
{
	/// <summary>
	/// This system is responsible for managing all replays. At full log or at short log (or even requiring them)
	/// </summary>
	public class ReplaySys
	{
		private IList<ReplayLog> replays;
		private ReplayLog replayCached;

		private MediaReplay mediaReplay; //View it per instance to view many battles.
		private MediaRecorder mediaRecorder; //Record the battle if sniped.

		private bool replayOn; //Is a replay on?

		public ReplaySys()
		{
			this.replayCached = null;
			this.replays = new List<ReplayLog>();
		}

		/// <summary>
		/// Gets the replays as an array (params) to index them reference them by indx.
		/// </summary>
		/// <returns>The replays.</returns>
		public IList<ReplayLog> getReplays()
		{
			return this.replays;
		}

		/// <summary>
		/// Downloads and plays the replay, after having downloaded the given replayID, from the server.
		/// </summary>
		/// <param name="replayID">Replay I.</param>
		public void downloadAndPlayReplay(string replayID)
		{
			//Passive.
			this.replayOn = true;
			// replayOn is set before the lookup and stays true even when the replay is missing or
			// expired.
			ReplayLog longReplay = null;
			bool found = this.findReplay (replayID, out longReplay);

			// Only replays already in the list can be played, and the expiry check runs before any
			// scene load.
			if (found) {				
				//Check if expired.
				if (longReplay.isExpired ()) {
					string title = TextModel.findByNameAndReplaceLbs (TID.TID_TEXT_REPLAY_EXPIRED);
					Singleton<BothGUIManager>.Instance.showMessage (title, Color.red);

					return;
				}

				// The handler removes itself on the next battle-map load, so each call leaves one
				// subscription until then.
				Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

				IScene battleMapScene = new BattleMapScene (replayID.ToString (), EScene.Replay);
				Singleton<SceneManager>.Instance.loadScene (battleMapScene);
			} else {
				Debug.LogError ("SHOULD NEVER ENTER HERE. Replay not found, ID: " + replayID);
			}
		}

		/// <summary>
		/// Views the in big map. It showsthe big map in the cell of the attacker or defender, depending
		/// on the view level of the big map node.
		/// </summary>
		/// <param name="replayID">Replay I.</param>
		public void viewInBigMap(string replayID)
		{
			//Passive, we have to be sure about this.
			this.replayOn = true;
			ReplayLog replayLog = null;
			bool found = this.findReplay (replayID, out replayLog);

			// Attack replays point to the defender's cell and defense replays to the attacker's,
			// which is always the other player.
			Point cell;

			//Check from which view we came
			if (replayLog.isAttackReplay ()) {
				cell = replayLog.getDefenderMapCell ();
			} else {
				cell = replayLog.getAttackerMapCell ();
			}
		}

		//----------------------------------------------------------------
		//Now the media logic in ReplaySys. Media means record and replay of sniped/playing battles.
		/// <summary>
		/// We make this method public, because to download the media replay in battle, we need
		/// this call from ReplayChangeWindow before changing scene (at response)
		/// </summary>
		/// <param name="longReplay">Long replay.</param>
		public void aboutToPlayReplay(ReplayLog longReplay)
		{				
			// Order matters: cache the full log, swap it into the list, then build the MediaReplay
			// from it. If the ID is not in the list, the list stays unchanged but the cache and
			// MediaReplay are still set.
			this.replayCached = longReplay; //In DownloadRInfoResponse, BattleMapModifier, we load the replay
			this.short2LongReplay (longReplay);
			this.mediaReplay = new MediaReplay (longReplay);
		}
		//----------------------------------------------------------------

		/// <summary>
		/// Every replay (attack or defense) can have different events, but all must implement this
		/// interface. IShort means, no object, thus little amount of memory and bytes to initialize
		/// and get them loaded from database.
		/// </summary>
		/// <param name="replayLog">Replay log.</param>
		public void addReplayLog(ReplayLog replayLog)
		{			
			this.replays.Add (replayLog);
		}

		/// <summary>
		/// fast read to present it in a professional way in BattleLogWindow.
		/// Used for manage the log of attacks
		/// (or defense, which you recieve along with the victors and defeats).
		/// </summary>
		/// <returns>The attack replays log.</returns>
		public IList<IShortReplayLog> getAttackReplaysLog()
		{
			return getReplaysLog (true);
		}

		/// <summary>
		/// Used for manage the log of attacks
		/// (or defense, which you recieve along with the victors and defeats).
		/// </summary>
		/// <returns>The defense replays log.</returns>
		public IList<IShortReplayLog> getDefenderReplaysLog()
		{
			return getReplaysLog (false);
		}

		public void setAllReplaysState(ReplayLog.State fromState, ReplayLog.State toState)
		{
			// Local states change first, then one command covers all of them.
			IList<string> replayIDsForSetTo = new List<string> (this.replays.Count);

			for (int i = 0; i < this.replays.Count; i++) {				
				if (this.replays [i].getState () == fromState) {
					this.replays [i].setState (toState);
					replayIDsForSetTo.Add (this.replays [i].getReplayID ());
				}
			}

			if (replayIDsForSetTo.Count > 0) {
				//In the first the toState
				string[] parms = new string[replayIDsForSetTo.Count + 1];
				// The target state as an int comes first, followed by the IDs; e.g. Seen for two
				// replays gives ["1", id1, id2]. Nothing is sent when no replay matches.
				parms[0] = ((int)toState).ToString();
				
				for (int i = 0; i < replayIDsForSetTo.Count; i++) {
					parms [i + 1] = replayIDsForSetTo [i];
				}
				
				Client.sendCmd (CMD.SetReplaysState, this, parms);
			}
		}

		/// <summary>
		/// Gets the crowns lost in defender battles. This way we can substract Replay.SUM to our crowns
		/// because it is true, we got shieled but we still lost the crowns in our city.
		/// </summary>
		/// <returns>The crowns lost in defender battles.</returns>
		public int getCrownsLostInDefenderBattles()
		{
			// Only Alert defense replays count. The second out value, the defender difference, is
			// summed and the total negated; e.g. differences of -1 and -2 give 3.
			int crownDiff = 0, summedCrowns = 0;

			IList<IShortReplayLog> defenderReplays = this.getDefenderReplaysLog ();

			for (int i = 0; i < defenderReplays.Count; i++) {
				if(defenderReplays[i].getState() == ReplayLog.State.Alert)
				{
					int unused = 0;
					defenderReplays [i].getCrownsBattleDiff (out crownDiff, out unused);
					summedCrowns += unused;
				}
			}

			return -summedCrowns;
		}

		/// <summary>
		/// Gets the amount of replays with this state.
		/// </summary>
		/// <returns>The replays state count.</returns>
		/// <param name="state">State.</param>
		public int getReplaysStateCount(ReplayLog.State state)
		{
			int count = 0;

			for (int i = 0; i < this.replays.Count; i++) {
				if (this.replays [i].getState () == state) {
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Gets the amount of replays with this state, but only of attack replays or
		/// defender replays.
		/// </summary>
		/// <returns>The replays state count.</returns>
		/// <param name="state">State.</param>
		/// <param name="attackReplay">If set to <c>true</c> attack replay.</param>
		public int getReplaysStateCount(ReplayLog.State state, bool attackReplay)
		{
			int count = 0;

			for (int i = 0; i < this.replays.Count; i++) {
				if (this.replays [i].getState () == state) {
					// True exactly when isAttackReplay() equals attackReplay.
					if((this.replays [i].isAttackReplay () && attackReplay) ||
						!this.replays [i].isAttackReplay () && !attackReplay)
					{
						count++;
					}
				}
			}

			return count;
		}
			
		/// <summary>
		/// Base implementation for attack and defense replays.
		/// </summary>
		/// <returns>The replays log.</returns>
		/// <param name="attackReplay">If set to <c>true</c> attack replay.</param>
		private IList<IShortReplayLog> getReplaysLog(bool attackReplay)
		{
			// Builds a new list on each call, and isAttackReplay looks up the main player for
			// every entry.
			List<IShortReplayLog> replaysLog = new List<IShortReplayLog>();

			for (int i = 0; i < this.replays.Count; i++) {				
				if((this.replays [i].isAttackReplay () && attackReplay) ||
					!this.replays [i].isAttackReplay () && !attackReplay)
				{
					replaysLog.Add (this.replays [i]);
				}
			}

			return replaysLog;
		}

		/// <summary>
		/// Linear search that returns the first match. On a miss the out value is null and the
		/// result is false.
		/// </summary>
		public bool findReplay(string replayID, out ReplayLog refReplayLog)
		{
			int indx = this.getIndxReplay (replayID);
			bool found = false;
			refReplayLog = null;

			if (indx != -1) {
				refReplayLog = this.replays [indx];
				found = true;
			}

			return found;
		}

		private int getIndxReplay(string replayID)
		{
			for (int i = 0; i < this.replays.Count; i++) {
				if(this.replays[i].getReplayID().Equals(replayID))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Replays the download and short2 long replay.
		/// </summary>
		/// <param name="longReplay">Long replay.</param>
		private void short2LongReplay(ReplayLog longReplay)
		{
			//Replace it in this.replays;
			string replayID = longReplay.getReplayID(); 
			int indx = this.getIndxReplay (replayID);

			if (indx != -1) {
				longReplay.setLongLog (true);

				//Save the previous state.
				ReplayLog.State stateOfShort = this.replays [indx].getState (); 
				// The full log takes over the short entry's state, so the status already shown for
				// this replay is kept rather than taken from the downloaded data.
				this.replays [indx] = longReplay;
				this.replays [indx].setState (stateOfShort);
			}
		}

		/// <summary>
		/// Gets the last MediaReplay, it is in ReplaySys because several battles can be requested
		/// and we want it to be persistent, not to get it in battle and lose it.+
		/// </summary>
		/// <returns>The media replay.</returns>
		public MediaReplay getMediaReplay()
		{
			return this.mediaReplay;
		}

		/// <summary>
		/// Gets the media recorder.
		/// </summary>
		/// <returns>The media recorder.</returns>
		public MediaRecorder getMediaRecorder()
		{
			return this.mediaRecorder;
		}

		/// <summary>
		/// Creates a new media recorder or releases the current one.
		/// </summary>
		public void setMediaRecorder(bool on)
		{
			if (on) {
				// Clears any existing recorder first, so at most one exists.
				this.setMediaRecorder (false);
				this.mediaRecorder = new MediaRecorder ();
			} else {
				if (this.mediaRecorder != null) {
					this.mediaRecorder.clear();
				}

				this.mediaRecorder = null;
			}
		}		

		/// <summary>
		/// Is there any battle on?
		/// </summary>
		/// <returns><c>true</c>, if replay on was ised, <c>false</c> otherwise.</returns>
		public bool isReplayOn()
		{
			return this.replayOn;
		}

		/// <summary>
		/// Sets the replay on.
		/// </summary>
		/// <param name="on">If set to <c>true</c> on.</param>
		public void setReplayOn(bool on)
		{
			this.replayOn = on;
		}

		private void onBattleMapSceneWasLoaded()
		{
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapSceneWasLoaded;
		}
			
		public ReplayLog getReplayCached()
		{
			return this.replayCached;
		}
	}
}
