/*
 * Holds per-level unit counts as one int field per unit kind, read by unit name through
 * reflection.
 */
using UnityEngine;
using System;
using System.Reflection;

[System.Serializable]
public class DefenseArmyLevelModel : BaseModel<DefenseArmyLevelModel> {
	public string Name;
	public int Guardian;
	public int Bomber;
	public int DarkPriest;
	public int IceMage;
	public int Assasin;
	public int BanditGuardian;
	public int BanditBomber;
	public int BanditBoss;
	public int Footman;
    public int BanditGuardianTut;

	public DefenseArmyLevelModel(){}

	public int getMaxUnits(string name){
		// Spaces are removed, so a name like "Bandit Boss" finds the BanditBoss field. A name with
		// no matching public field makes GetField return null, and this line then throws.
		return (int)this.GetType().GetField(name.Replace(" ", "")).GetValue(this);
	}
}
