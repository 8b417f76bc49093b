/*
 * A counter that starts at zero and stays between 0 and maxCapacity when changed through take and
 * add. setCapacity and setMaxCapacity assign their values without checks.
 */
using System;
 
[Serializable]
public class CapacityResource {
	
	private int capacity;
	
	private int maxCapacity;
	
	public CapacityResource(int maxCapacity) {
		this.maxCapacity = maxCapacity;
	}
	
	public int getCapacity() {
		return capacity;
	}
	public void setCapacity(int cap) {
		this.capacity = cap;
	}
	
	public void clear() {
		capacity = 0;
	}
	
	public int getMaxCapacity() {
		return maxCapacity;
	}
	
	public void setMaxCapacity(int newMaxCapacity) {
		maxCapacity = newMaxCapacity;
	}
	
	
	public bool isFull() {
		return capacity == maxCapacity;
	}
	
	public bool canTake(int capTaken) {
		return capacity >= capTaken;
	}
	
	public void take(int capTaken) {
		this.capacity -= capTaken;
		// Taking more than is held clamps to zero. Example: 5 take 8 leaves 0.
		if (capacity <= 0)
			capacity = 0;
	}
	
 
	public bool canAdd(int capAdded) {
		return capacity + capAdded <= maxCapacity;
	}
	
	public void add(int capAdded) {
		this.capacity += capAdded;
		// Adding past the maximum clamps to it. Example: 90 of 100 plus 20 gives 100.
		if (capacity >= maxCapacity)
			capacity = maxCapacity;
	}
	
	
}
