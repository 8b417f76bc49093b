/// <summary>
/// Holds the state of one countdown in public fields that GlobalTimePlanner.Update mutates: id,
/// total, remaining seconds, completion time, time to the next one-second tick, a removal flag and
/// completion callbacks. The constructor derives remaining seconds from GlobalTimePlanner's current
/// time, narrowed to float precision.
/// </summary>
public class TimePlanner {
	public interface ITimePlannerComplete {
		void onTimeComplete();
	}

	public delegate void TimeChanged(double reamining);

	public ITimePlannerComplete timePlannerComplete;
	public TimeChanged onTimeChanged;
	public TimeChanged onTimeCompleted;

	public int id;
	public double totalTimeSec;
	public double remainingTotalTimeSec;
	public float oneSecElapsedSec;
	public double completeTimeSec;
	public bool removeNextFrame;


	public TimePlanner (int id, double completeTimeSec, double totalTimeSec, ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1) {
		this.remainingTotalTimeSec = (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec);
		this.totalTimeSec = totalTimeSec;
		this.timePlannerComplete = timePlannerComplete;
		this.oneSecElapsedSec = oneSecElapsedSec;
		this.id = id;
		this.completeTimeSec = completeTimeSec;
	}

	public void setId(int newId) {
		this.id = newId;
	}
}
