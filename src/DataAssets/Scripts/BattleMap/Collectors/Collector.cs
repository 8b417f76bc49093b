/*
 * Serializable counter of a stored amount bounded by a maximum capacity. add clamps the amount at
 * the maximum and take clamps it at zero, while setAmount and setMaxCapacity store their values
 * without any check.
 */
using UnityEngine;

[System.Serializable]
public class Collector {
	
	private int _currentAmount; // stored
	private int _maxCapacity;   // max capacity

	public Collector(int maxCapacity)
	{
		_maxCapacity = maxCapacity;
		_currentAmount = 0;
	}

	public int getAmount()
	{
		return _currentAmount;
	}

	public int getRemaining()
	{
		return _maxCapacity - _currentAmount;
	}

	public void setAmount( int newAmount )
	{
		_currentAmount = newAmount;
	}

	public void clear()
	{
		_currentAmount = 0;
	}

	public int getMaxCapacity()
	{
		return _maxCapacity;
	}

	public void setMaxCapacity( int newMaxCapacity )
	{
		_maxCapacity = newMaxCapacity;
	}

	public bool isFull()
	{
		// Full only when the amount equals the maximum exactly.
		return _currentAmount == _maxCapacity;
	}

	public bool canTake(int amount)
	{
		// With a current amount of 5, canTake(5) is true and canTake(6) is false.
		return (_currentAmount - amount) >= 0;
	}

	public bool canAdd(int amount)
	{
		return (_currentAmount + amount) <= getMaxCapacity();
	}

	public void take( int amount)
	{
		_currentAmount -= amount;
		
		if( _currentAmount <= 0 )
		{
			_currentAmount = 0;
		}
	}

	public int takeAll()
	{
		// FloorToInt of an int gives the same value, so the whole amount is returned and the
		// stored amount drops to 0.
		int a = Mathf.FloorToInt(_currentAmount);
		_currentAmount -= a;
		return a;
	}

	public void add( int amount )
	{
		_currentAmount += amount;
		
		if( _currentAmount >= _maxCapacity )
		{
			_currentAmount = _maxCapacity;
		}
	}
}
