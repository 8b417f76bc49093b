/*
 * Tracks timed groups, each holding a group total and a per-unit time, in a list addressed by
 * index. createAndAddTimePrototype derives the remaining times from the first unit's completion
 * time via GlobalTimePlanner. addTimeTotal and removeTimeTotal shift the group total and the
 * remaining group time by the same amount, and isTimePrototypeCompletedAt tests both.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimePrototypeHelper
{
	public class TimePrototype
	{
		/// <summary>
		/// Whole seconds for the whole group; changed by addTimeTotal and removeTimeTotal.
		/// </summary>
		public int totalSecGroup;
		public float remainingSecGroup;
		
		public int totalSecPerUnit;
		public float remainingSecPerUnit;
		
		/// <summary>
		/// Completion time of the first unit, passed to GlobalTimePlanner.remainingTimeSec.
		/// </summary>
		public double completeTimeFirstUnit;
	}
	
	public IList<TimePrototype> timePrototypes;
	
	public TimePrototypeHelper()
	{
		timePrototypes = new List<TimePrototype>(1);
	}	
	
	public void createAndAddTimePrototype(int totalTime, int totalSecPerUnit, float firstUnitSecLeft, 
	                                      double completeTimeFirstUnit)
	{
		TimePrototype newPrototype = new TimePrototype();
		newPrototype.totalSecGroup = totalTime;
		newPrototype.totalSecPerUnit = totalSecPerUnit;
		// Remaining time of the first unit is clamped at 0, so a completion time already past
		// gives 0 rather than a negative value.
		newPrototype.remainingSecPerUnit = Mathf.Max(0f, (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit));
		newPrototype.completeTimeFirstUnit = completeTimeFirstUnit;
		// Subtracts the time already spent on the first unit. For example, totalTime 60,
		// totalSecPerUnit 20 and firstUnitSecLeft 5 give 60 - (20 - 5) = 45.
		newPrototype.remainingSecGroup = totalTime - (totalSecPerUnit - firstUnitSecLeft);
		
		timePrototypes.Add(newPrototype);
	}
	
	public void addTimeTotal(int indx, int extraTime)
	{
		timePrototypes[indx].totalSecGroup += extraTime;
		timePrototypes[indx].remainingSecGroup += extraTime;
	}
	
	public void removeTimeTotal(int indx, int extraTime)
	{
		timePrototypes[indx].totalSecGroup -= extraTime;
		timePrototypes[indx].remainingSecGroup -= extraTime;
	}
	
	public void removeAt(int indx)
	{
		timePrototypes.RemoveAt(indx);
	}
	
	public TimePrototype getPrototypeAt(int indx)
	{
		return timePrototypes[indx];
	}
	
	public IList<TimePrototype> getTimePrototypes()
	{
		return timePrototypes;
	}
	
	public bool isTimePrototypeCompletedAt(int indx)
	{
		// Both conditions are needed: the remaining time must be used up and the total must have
		// been taken down to exactly 0.
		return timePrototypes[indx].remainingSecGroup <= 0f && timePrototypes[indx].totalSecGroup == 0;
	}
}
