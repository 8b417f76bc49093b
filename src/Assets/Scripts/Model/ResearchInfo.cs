/*
 * Stores a research level per TID, reading 1 for anything unknown.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResearchInfo
{
	private Dictionary<TID, int> tidLevel;

	public ResearchInfo()
	{
		tidLevel = new Dictionary<TID, int>();
	}

	public Dictionary<TID, int> getAllResearch()
	{
		return tidLevel;
	}

	public int getLevel(TID tid)
	{
        int r = 1;		
		// TryGetValue sets r to 0 when the TID is missing, so Max brings it back to 1; stored
		// values below 1 also read as 1.
		this.tidLevel.TryGetValue(tid, out r);
		return Mathf.Max(r,1);
	}

	public void setLevel(TID tid, int level)
	{
		if(this.tidLevel.ContainsKey(tid))
		{
			this.tidLevel[tid] = level;
		}
		else
		{
			this.tidLevel.Add(tid, level);
		}
	}
}
