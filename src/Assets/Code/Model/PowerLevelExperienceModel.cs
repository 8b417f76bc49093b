/*
 * Converts between player level and experience, using one row per level whose MaxExp is the XP
 * spent to pass that level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PowerLevelExperienceModel : BaseModel<PowerLevelExperienceModel>
{
	
	public string Name;
	public int MaxExp;
	public int AttackItemCapacity;
	public int DefenseItemCapacity;
	public int BuffItemCapacity;
	public int DonateHS;		// Amount of highspells donated to castle troops
	
	public static int getAcumXP(int level)
	{
		int xp = 0;
		// Sums MaxExp for the rows named "1" through level; a level of 0 or less yields 0.
		for (int i = 1; i <= level; i++)
		{
			xp += findByProperty("Name", i.ToString()).MaxExp;
		}
		return xp;
	}
	
	
	public static int getMaxXP(int level)
	{
		PowerLevelExperienceModel model = PowerLevelExperienceModel.findByProperty("Name", level.ToString());
		return model.MaxExp;
	}

	public static void getLevelAndRemainingXP(int totalXP, out int level, out int xp)
	{
		level = 1;
		xp = totalXP;
		
		List<PowerLevelExperienceModel> lst = getAllExcelRows();
		
		bool go = false;
		
		// Walks the rows in stored order and subtracts each MaxExp while it fits; with MaxExp 10,
		// 20 and 30 and a totalXP of 35, it ends at level 3 with 5 XP left.
		for (int i = 0; i < lst.Count && !go; i++)
		{
			if (lst[i].MaxExp <= xp)
			{
				xp = xp - lst[i].MaxExp;
				level = level + 1;
			}else
			{
				go = true;
			}
				
		}
		
		
	}
	
}
