/*
 * Serializable data row with no methods: a time multiplier, two resource and cost pairs, an
 * experience value, and a build time split into day and hour fields.
 */
using UnityEngine;
using System;

[Serializable]
public class ResearchesMiscModel : BaseModel<ResearchesMiscModel> {
	
	public string 	Name;
	public float 	TimeMultiplier;
	public string 	ResearchResource;
	public int 		ResearchCost;
	public string	ResearchResource2;
	public int 		ResearchCost2;
	public int    	Experience;
	public int 		BuildTimeD;
	public int 		BuildTimeH;
}
