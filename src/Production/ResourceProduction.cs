/*
 * Times a building's resource output one unit at a time. The total time is the unit count times
 * the building model's ManaTrainingTime. update raises the produce flag each time the current
 * unit's completeTime passes and schedules the next unit secPerUnit seconds later. Callers lower
 * the count through produceResourceUnit, and the job counts as complete when it reaches zero.
 */
namespace Productions
{
	public class ResourceProduction : Production
	{
		public int nResourceUnits;
		public   TID resourceTID;
		public   TID buildingTID;
		public  int buildingLvl;
		public int secPerUnit;
		public  float remainingSecPerUnit;
		public  double completeTime;
		public ResourceProduction (int buildingID, int buildingLvl,TID buildingTID,TID resourceTID,int nResourceUnits,double completeTimeFirstUnit,float remainingSecFirstUnit)
		{
			isUnitProd = false;
			this.buildingID = buildingID;
			this.buildingTID = buildingTID;
			this.buildingLvl = buildingLvl;
			this.resourceTID = resourceTID;
			this.nResourceUnits = nResourceUnits;
			this.completeTime = completeTimeFirstUnit;
			// Derived from the first unit's absolute completion time, so a restored job resumes
			// partway through that unit.
			remainingSecPerUnit = (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit);
			createAndAddResourceAndTime (buildingTID,buildingLvl,nResourceUnits);
		}

		public override void update (float dt)
		{
			// These countdowns only track display time; whether a unit is done is decided by the
			// wall-clock check below.
			remainingSecPerUnit -= dt;
			takeProductionRemainingTime (dt);

			if (SingletonEntity<GlobalTimePlanner>.Instance.isComplete(completeTime)) {
				produceThisFrame = true;
				// Example: secPerUnit 30 at now = 1000 sets the next completeTime to 1030.
				remainingSecPerUnit = secPerUnit;
				completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec () + secPerUnit;
			} 
		}

		public override bool isCompleted()
		{
			return nResourceUnits == 0;
		}

		private void createAndAddResourceAndTime(TID buildingTID, int buildingLvl, int nResourceUnits)
		{
			int time = calculateTime (buildingTID, buildingLvl, nResourceUnits);
			// The per-unit duration is the same calculation with a count of 1.
			secPerUnit = calculateTime (buildingTID, buildingLvl, 1);
			addProductionTime (time);
		}

		private int calculateTime (TID buildingTID, int buildingLvl, int numResourceUnits)
		{
			int TRAINING_TIME =  BaseModel<BuildingModel>.getByTID(buildingTID,buildingLvl).ManaTrainingTime;
			return (numResourceUnits * TRAINING_TIME);
		}			

		public void addResourceUnits(int numResourceUnits)
		{
			nResourceUnits += numResourceUnits;
			int time = calculateTime (buildingTID, buildingLvl, numResourceUnits);
			addProductionTime(time);
		}

		/// <summary>
		/// Takes numResourceUnits × ManaTrainingTime off both the total and remaining seconds.
		/// </summary>
		public void removeResourceUnits(int numResourceUnits)
		{
			int time = calculateTime (buildingTID, buildingLvl, numResourceUnits);
			nResourceUnits -= numResourceUnits;
			takeProductionTime (time);
		}

		public void produceResourceUnit(int numResourceUnits)
		{
			nResourceUnits -= numResourceUnits;
		}
	}
}
