/*
 * Base for timed building jobs. It holds the building ID, total and remaining seconds, a pause
 * flag and a per-frame produce flag. Subclasses raise that flag in update and callers clear it
 * with setNeedToProduce. Time changes go through paired helpers, so the total and remaining counts
 * move together.
 */
namespace Productions
{
	public abstract class Production
	{
		public const int IN_PROGRESS = 0;

		public double pausedSec;
		public int buildingID;
		protected bool paused;
		public int totalSec;
		public float remainingSec;
		protected bool produceThisFrame;
		protected bool isUnitProd;

		public abstract void update (float dt);

		public abstract bool isCompleted ();

		public void setPaused (bool paused)
		{
			if (paused) {
				// The pause time is taken from GlobalTimePlanner and is kept after resuming.
				pausedSec = SingletonEntity<GlobalTimePlanner>.Instance.nowSec ();
			}
			this.paused = paused;
		}

		public bool isPaused ()
		{
			return paused;
		}

		public bool needToProduce ()
		{
			return produceThisFrame;
		}

		public void setNeedToProduce (bool needToProduce)
		{
			produceThisFrame = needToProduce;
		}

		public bool isUnitProdution ()
		{
			return isUnitProd;
		}

		protected void addProductionTime (int time)
		{
			addProductionTotalTime (time);
			addProductionRemainingTime (time);
		}

		protected void takeProductionTime (float time)
		{
			// The total is an int, so the fraction is dropped there but kept in the remaining
			// count: 2.7 takes 2 from the total and 2.7 from remaining.
			takeProductionTotalTime ((int)time);
			takeProductionRemainingTime (time);
		}

		protected void addProductionTotalTime (int time)
		{
			totalSec += time;
		}

		protected void addProductionRemainingTime (float time)
		{
			remainingSec += time;
		}

		public void takeProductionTotalTime (int time)
		{
			totalSec -= time;
		}

		protected void takeProductionRemainingTime (float time)
		{
			remainingSec -= time;
		}
	}
}
