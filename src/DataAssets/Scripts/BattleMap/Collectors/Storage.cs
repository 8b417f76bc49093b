/*
 * Holds a stored value and a maximum as plain ints, and nothing clamps one against the other.
 */
using UnityEngine;

public class Storage {
	
	private int _capacity; // stored
	
	private int _maxCapacity;   // max capacity

	/// <summary>
	/// Only the maximum is set here, so the stored value starts at 0.
	/// </summary>
	public Storage( int maxCapacity  )
	{
		_maxCapacity = maxCapacity;
	}

	public int getCapacity()
	{
		return _capacity;
	}

	public void setCapacity( int newCapacity )
	{
		_capacity = newCapacity;
	}
	
	public int getMaxCapacity()
	{
		return _maxCapacity;
	}

	public void setMaxCapacity( int newCapacity )
	{
		_maxCapacity = newCapacity;
	}
}
