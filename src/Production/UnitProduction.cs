/*
 * Queues unit training at one building in two index-aligned lists. UnitProfiles holds one entry
 * per (TID, level) with a count, and TimePrototypeHelper holds the matching time entry at the same
 * index. Only index 0 is in progress: update refreshes its remaining seconds from its absolute
 * completion time and raises the produce flag once that time passes.
 * removeUnitAndUpdateTimeForNextUnit then drops one unit and restarts the clock for whatever is
 * now at the front. The add and remove methods change both lists at the same index and adjust the
 * base-class totals.
 */
using System.Collections.Generic;

namespace Productions
{
	public class UnitProduction : Production
	{
		public UnitProfiles unitProfiles;
		public TimePrototypeHelper timePrototypeHelper;

		/// <summary>
		/// Set when an emptied entry is removed; read and cleared by
		/// hasUnitPrototypeInProgressChanged.
		/// </summary>
		private bool unitPrototypeChangedThisFrame;

		public UnitProduction (int buildingID, int buildingLvl, int unitID, TID tid, int unitLevel, bool paused, float remainingSecFirstUnit,double  completeTimeFirstUnit)
		{
			this.paused = paused; 

			isUnitProd = true;

			this.buildingID = buildingID;

			unitProfiles = new UnitProfiles ();
			timePrototypeHelper = new TimePrototypeHelper ();

			// The queue starts with one unit, carrying over the saved remaining seconds and
			// completion time.
			createAndAddUnitAndTimePrototype (tid,unitLevel,1,unitID,remainingSecFirstUnit,completeTimeFirstUnit);

		}

		public override void update(float dt)
		{
			// Requires a non-empty queue; only the front entry's clock advances.
			TimePrototypeHelper.TimePrototype timeProto = timePrototypeHelper.getPrototypeAt (0);

			float old = timeProto.remainingSecPerUnit;
			float oldgroup = timeProto.remainingSecPerUnit;

			// Remaining time is recomputed from the wall clock and floored at 0 instead of being
			// decremented by dt. The drop since the last frame is then taken off the group and
			// base counts: 12.0 falling to 11.5 subtracts 0.5.
			timeProto.remainingSecPerUnit = (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec (timeProto.completeTimeFirstUnit);
			timeProto.remainingSecPerUnit = timeProto.remainingSecPerUnit < 0 ? 0 : timeProto.remainingSecPerUnit;
			float newVal = timeProto.remainingSecPerUnit;
			float diferent = old-newVal;
			timeProto.remainingSecGroup -= diferent;
			takeProductionRemainingTime (diferent);

			if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete (timeProto.completeTimeFirstUnit)) {
				produceThisFrame = true;
			}
		}

		public void removeUnitAndUpdateTimeForNextUnit ()
		{
			// removeUnits returns true when the entry's count reaches zero, and only then is the
			// matching time entry removed.
			UnitProfiles.UnitP unitProto = unitProfiles.getPrototypeAt (0);
			bool removed = unitProfiles.removeUnits (0, 1);
			TimePrototypeHelper.TimePrototype timeProto = timePrototypeHelper.getPrototypeAt (0);

			if (removed) {
				unitPrototypeChangedThisFrame = true;
				timePrototypeHelper.removeAt (0);
			} 
			// If units remain, the new front entry's clock restarts from now at its full
			// totalSecPerUnit.
			if (!isCompleted()) {
				timeProto = timePrototypeHelper.getPrototypeAt (0);
				timeProto.remainingSecPerUnit = timeProto.totalSecPerUnit;
				timeProto.completeTimeFirstUnit = SingletonEntity<GlobalTimePlanner>.Instance.nowSec () + timeProto.totalSecPerUnit;
			}
		}
			
		public UnitProfiles.UnitP getUnitProtoypeInProgress ()
		{
			return unitProfiles.getPrototypeAt (0);
		}

		public TimePrototypeHelper.TimePrototype getTimeProtoypeInProgress ()
		{
			return timePrototypeHelper.getPrototypeAt (0);
		}

		public override bool isCompleted()
		{
			return unitProfiles.isCompleted();
		}

		public TID getPrototypeInProgressTID ()
		{
			return unitProfiles.getPrototypeAt(0).tid;
		}

		public int getPrototypeInProgressLevel ()
		{
			return unitProfiles.getPrototypeAt(0).level;
		}

		/// <summary>
		/// If this (TID, level) is already queued, its count and time grow in place. Otherwise a
		/// new pair is appended, so queue order follows the first request.
		/// </summary>
		public void addOrIncUnitPrototype (TID tid, int level,int unitID)
		{
			int indx = unitProfiles.getUnitPrototypeIndx (tid, level);
			if (indx != -1) {
				unitProfiles.addUnits (indx, 1);
				int time = calculateTime (tid, level, 1);
				timePrototypeHelper.addTimeTotal (indx, time);
				addProductionTime (time);

			} else {
				createAndAddUnitAndTimePrototype (tid, level,1,unitID);
			}
		}

		public void removeOrDecUnitPrototype (TID tid, int level)
		{
			int indx = unitProfiles.getUnitPrototypeIndx (tid, level);
			if (indx != -1) {
				bool removed = unitProfiles.removeUnits (indx, 1);
				int time = calculateTime (tid, level,1);
				timePrototypeHelper.removeTimeTotal (indx, time);

				// When the emptied entry was the front one, the next entry's clock restarts from
				// now.
				if (removed) {
					unitPrototypeChangedThisFrame = true;
					timePrototypeHelper.removeAt (indx);
					time = 0;
					if (indx == 0 && !unitProfiles.isCompleted ()) {
						TimePrototypeHelper.TimePrototype proto = timePrototypeHelper.getPrototypeAt (0);
						proto.remainingSecPerUnit = proto.totalSecPerUnit;
						proto.completeTimeFirstUnit = SingletonEntity<GlobalTimePlanner>.Instance.nowSec () + proto.totalSecPerUnit;
					}
				} 
				takeProductionTime(time);
			}
		}

		private void createAndAddUnitAndTimePrototype (TID TID, int level, int numUnits, int unitID, float reaminingSecPerUnit = -1, double completeTimeFirstUnit = -1)
		{
			unitProfiles.createAndAddUnitPrototype (TID, level,numUnits );
			int timePerUnit = calculateTime (TID, level, 1);
			int time = timePerUnit * numUnits;
			// -1 marks "no saved remaining time", so a fresh entry starts with a full per-unit
			// duration; completeTimeFirstUnit is passed through unchanged.
			float remSecPerUnit = reaminingSecPerUnit == -1 ? timePerUnit : reaminingSecPerUnit;
			timePrototypeHelper.createAndAddTimePrototype (time,timePerUnit,remSecPerUnit,completeTimeFirstUnit);
			addProductionTime (time);
		}

		private int calculateTime (TID tid, int level, int numUnits)
		{
			int TRAINING_TIME = BaseModel<UnitModel>.getByTID(tid, level).TrainingTime;
			return (numUnits * TRAINING_TIME);
		}			

		/// <summary>
		/// Read-once flag: each change is reported by a single call.
		/// </summary>
		public bool hasUnitPrototypeInProgressChanged()
		{
			bool aux = unitPrototypeChangedThisFrame;
			unitPrototypeChangedThisFrame = false;
			return aux;
		}

		public List<UnitProfiles.UnitP> getUnitPrototypes()
		{
			return unitProfiles.getUnitPrototypes ();
		}

		public UnitProfiles getUnitProfiles()
		{
			return unitProfiles;
		}

		public IList<TimePrototypeHelper.TimePrototype> getTimePrototypes()
		{
			return timePrototypeHelper.getTimePrototypes ();
		}
	}
}
