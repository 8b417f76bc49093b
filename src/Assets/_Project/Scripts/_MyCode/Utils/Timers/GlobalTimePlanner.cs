/*
 * Keeps a clock in seconds since the Unix epoch, held as an offset plus Unity's Time.time. It
 * counts registered TimePlanners down in one-second ticks and fires their completions, and it
 * accumulates a battle clock from frame deltas. startWithServerTimeSec resets the offset. Planners
 * are unregistered only by a flag and are dropped from the list in the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalTimePlanner : SingletonEntity<GlobalTimePlanner> {
	
	public delegate void TimeSetup(double serverTime);

	public event TimeSetup OnTimeSetup;
	
	private IList<TimePlanner> timePlanners;
	
	private double serverTimeSec;
	private double serverTimeOnStart;

	private float prevTime;

	public float battleDtAccumulated;
	public float battleDt;

	private float battleTimeScale;
	public double battleTimeSec;

	private float elapsedSinceStartup;

	private void Awake() {
		// Seeds the clock from the device's UTC time. onGameClose reruns this, which also replaces
		// the planner list and so drops every planner.
		startWithServerTimeSec(System.DateTime.UtcNow.ToUniversalTime().Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds);
		timePlanners = new List<TimePlanner>();

		battleTimeScale = 1;
	}

	public void startWithServerTimeSec(double serverTimeSec) {
		float currentTime = Time.time;
		// Example: serverTimeSec 1000 at Time.time 12.5 gives offset 987.5, so at Time.time 14.5
		// Update reports 1002.
		serverTimeOnStart = serverTimeSec - currentTime;
		this.serverTimeSec = serverTimeOnStart + currentTime;
		if(OnTimeSetup != null) {
			OnTimeSetup(serverTimeSec);
		}
	}

	/// <summary>
	/// Takes total before complete but passes them to TimePlanner in its order, with complete
	/// first. oneSecElapsedSec is the delay before the first tick.
	/// </summary>
	public TimePlanner createAndRegisterTimePlanner(int id, double totalTimeSec, double completeTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1) {
		TimePlanner timePlanner = new TimePlanner(id, completeTimeSec, totalTimeSec, timePlannerComplete, oneSecElapsedSec);
		this.timePlanners.Add(timePlanner);
		return timePlanner;
	}

	public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1) {
		// Completion falls totalTimeSec after the current clock.
		return createAndRegisterTimePlanner(id, totalTimeSec, nowSec() + totalTimeSec, timePlannerComplete, oneSecElapsedSec);
	}

	// Callers hand a plain method or lambda; it is wrapped as the planner's completion.
	public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, Battle timePlannerComplete, float oneSecElapsedSec = 1) {
		return createAndRegisterTimePlanerNow(id, totalTimeSec, new InvokeTimeFinish(timePlannerComplete), oneSecElapsedSec);
	}

	public TimePlanner findTimePlanner(int id) {
		TimePlanner result = null;
		for (int i = 0; i < this.timePlanners.Count; ++i) {
			if (this.timePlanners[i].id == id) {
				result = this.timePlanners[i];
				break;
			}
		}
		return result;
	}

	public bool unRegisterPlanner(TimePlanner planner) {
		// Returns true even for a planner not in the list.
		planner.removeNextFrame = true;
		return true;
	}

	public bool unRegisterPlanner(int id) {
		if (this.timePlanners == null) {
			// With no list, reports success.
			return true;
		}
		for (int i = 0; i < this.timePlanners.Count; ++i) {
			if (this.timePlanners[i].id == id) {
				this.timePlanners[i].removeNextFrame = true;
				return true;
			}
		}

		return false;
	}

	public void Update() {
		float currentTime = Time.time;
		// prevTime starts at 0, so the first frame's dt is the whole of Time.time.
		float dt = currentTime - prevTime;
		this.prevTime = currentTime;
		serverTimeSec = serverTimeOnStart + currentTime;
		int i = this.timePlanners.Count;

		battleDt = dt;
		battleDtAccumulated += battleDt;
		battleTimeSec = battleDtAccumulated;

		// Walks backward so RemoveAt never shifts a planner not yet visited. Planners added by
		// callbacks during the walk wait for the next frame.
		while (i-- > 0) {
			var currentTimePlanner = this.timePlanners[i];
			if (!currentTimePlanner.removeNextFrame) {
				currentTimePlanner.oneSecElapsedSec -= dt;
				if (currentTimePlanner.oneSecElapsedSec <= 0) {
					// One tick removes a second plus the overshoot. Example: oneSecElapsedSec 0.2
					// and dt 0.5 leave -0.3, so remaining falls by 1.3 and the next tick is a full
					// second away.
					float dtLeft = 1 - currentTimePlanner.oneSecElapsedSec;
					currentTimePlanner.remainingTotalTimeSec -= dtLeft;
					currentTimePlanner.oneSecElapsedSec = 1;
					if (currentTimePlanner.onTimeChanged != null) {
						currentTimePlanner.onTimeChanged(currentTimePlanner.remainingTotalTimeSec);
					}

					if (currentTimePlanner.remainingTotalTimeSec <= 0) {
						if (currentTimePlanner.timePlannerComplete != null) {
							currentTimePlanner.timePlannerComplete.onTimeComplete();
						}
						if (currentTimePlanner.onTimeCompleted != null) {
							currentTimePlanner.onTimeCompleted(currentTimePlanner.remainingTotalTimeSec);
						}
						// Marked so that it is removed below in this same pass.
						currentTimePlanner.removeNextFrame = true;
					}

				}
			}

			if (currentTimePlanner.removeNextFrame) {
				this.timePlanners.RemoveAt(i);
			}
		}
	}


	public bool isComplete(double completeTimeSec) {
		// Strictly after; equal times aren't complete.
		return nowSec() > completeTimeSec;
	}

	public int remainingTimeSec(int completeTimeSec) {
		// Works on the clock truncated to whole seconds.
		return completeTimeSec - nowSecAsInt();
	}

	public double remainingTimeSec(double completeTimeSec) {
		return completeTimeSec - nowSec();
	}

	public double nowSec() {
		return serverTimeSec;
	}

	public int nowSecAsInt() {
		return (int)serverTimeSec;
	}

	public double battleNowSec() {
		return battleTimeSec;
	}

	public void setBattleTimeScale(float newTimeScale) {
		battleTimeScale = newTimeScale;
	}

	public void resetBattleTime() {
		battleTimeSec = 0;
		battleDtAccumulated = 0;
	}

	public void battleDtChanged(float prevDt, float afterDt) {
		// Swaps last frame's contribution for the new delta; e.g. prev 0.02 and after 0.04 add
		// 0.02 to the battle clock.
		battleDtAccumulated -= prevDt;
		battleDtAccumulated += afterDt;

		battleDt = afterDt;
		battleTimeSec = battleDtAccumulated;
	}

	public void onGameClose() {
		Awake();
	}

	// Callers name the top-level InvokeTimeFinish through this class.
	public class InvokeTimeFinish : global::InvokeTimeFinish {
		public InvokeTimeFinish(Battle functionToCall) : base(functionToCall) {}
	}
}
