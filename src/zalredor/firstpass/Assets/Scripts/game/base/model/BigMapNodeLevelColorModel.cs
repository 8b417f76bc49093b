/*
 * Maps ranges of level difference to badge colors: rows load through BaseModel, and
 * getLevelBadgeColor scans them all for the range that holds the difference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BigMapNodeLevelColorModel : BaseModel<BigMapNodeLevelColorModel> {

	#region PUBLIC DATA MEMBERS
	
	public const string TID_CLAN_MEMBERS_COLOR_HEX = "B77AC9FF";
	
	public string 	Name;
	public int 		FromLevelIncluded;
	public int 		ToLevelIncluded;
	
	public float 	RedColor;
	public float 	GreenColor;
	public float 	BlueColor;

	#endregion //PUBLIC DATA MEMBERS
	
	
	#region METHODS

	public static Color getLevelBadgeColor(int playerLevel, int nodeLevel)
	{
		// A node at level 12 against a player at level 10 gives 2; a node below the player gives a
		// negative value.
		int dLevel = nodeLevel - playerLevel;
		return getLevelBadgeColor(dLevel);
	}
	
	public static Color getLevelBadgeColor(int dLevel)
	{
		IList<BigMapNodeLevelColorModel> cs = BigMapNodeLevelColorModel.getAllExcelRows();
		for(int i= 0; i < cs.Count; i++)
		{
			BigMapNodeLevelColorModel c = cs[i];
			if (c.FromLevelIncluded <= dLevel && dLevel <= c.ToLevelIncluded)
			{
				return c.getColor();
			}
		}
		
		// Reached only when no row's inclusive range holds dLevel.
		throw new UnityException("No color found for this dlevel "+dLevel);
	}
	
	public Color getColor()
	{
		// Alpha is left at Unity's default of 1.
		return new Color(RedColor,GreenColor,BlueColor);
	}
	#endregion //METHODS
}
