/*
 * Counts down to an absolute completion time. Each update asks the shared GlobalTimePlanner how
 * many seconds are left and calls the finish callback when that reaches zero. totalSec is used
 * only to turn the remaining time into a completed fraction for a progress bar.
 */
using System;


public class BarHelper {

	
	protected double remainingSec;
	protected double totalSec;
	private Action onFinish;
	protected bool _finished;
	
	private double completeTimeSec;

	
	protected bool _creating;
	
	public BarHelper(Action onFinish, double completeTimeSec, int totalS) {
		globalTimeP = SingletonEntity<GlobalTimePlanner>.Instance;
		this.onFinish = onFinish;
		
		this.completeTimeSec = completeTimeSec;
		this.totalSec = totalS;
		remainingSec = globalTimeP.remainingTimeSec(completeTimeSec);
	}

	//returns [0,1]
	public float getPertentageCompletedInversed() {
		// Example: totalSec 100 with 25 seconds left gives 1 - 25/100 = 0.75.
		return (float) (1 - remainingSec / totalSec);
	}

	private GlobalTimePlanner globalTimeP;
	
	public void update(float dt) {

		// Once _finished is set, update returns here and cannot call onFinish again.
		if(_finished)
			return;

		remainingSec = globalTimeP.remainingTimeSec(completeTimeSec);

		if (remainingSec <= 0) {
			updateFinish();
			_finished = true;
		}
	}
	
	virtual protected void updateFinish() {
		 
		if(onFinish!=null){
			onFinish();
		}
	}
	
	
	virtual public void finishNow() {
		
		remainingSec = 0;
	}
	
	public bool isFinished() {
		return _finished;
	}
	
	public float getRemainingTime() {
		return (float)remainingSec;
	}
	
	public double getCompletedTimeSec() {
		return completeTimeSec;
	}
	
	public bool getCreating() {
		return _creating;
	}
	
	public void setCreating(bool creating) {
		_creating = creating;
	}
	
	public void setCompleteTimeSec(double completeTimeSec) {
		this.remainingSec = globalTimeP.remainingTimeSec(completeTimeSec);
		this.completeTimeSec = completeTimeSec;
	}
	
	public void setTotalSec(double totalS) {
		this.totalSec = totalS;
	}
	
}
