/*
 * Gives, per town hall level, how many of each building may be built, plus the donation housing
 * for a level.
 */
using System;
using System.Collections.Generic;
 
[Serializable]
public class TownHallLevelModel : BaseModel<TownHallLevelModel>
{
    public String Name;
    public int DonationHousing;
    public int DefenseArmy;
    public int ArmyCamp;
    public int FoodStorage;
    public int GoldStorage;
    public int FoodCollector;
    public int GoldMine;
    public int Barrack;
    public int Wall;
    public int ArcherTower;
    public int Mortar;
    public int SpellHouse;
    public int ManaStorage;
    public int ResearchLab;
    public int WaveTower;
    public int ChickenTrap;
    public int BallistaTower;
    public int MineTrap;
    public int SupportArmy;
    public int StoneStorage;

    /// <summary>
    /// Turns the model's name into a column name by removing spaces, so "Archer Tower" reads the
    /// ArcherTower column; level 1 reads element 0. Returns 0 when no column has that name.
    /// </summary>
    public static int getMaxBuildingPerTHLevel(ICommonModel commonModel, int level)
    {
        DebugUtils.Assert((level >= 0), "level must be greather than 0");

        string columnName = commonModel.getName().Replace(" ", string.Empty);

        IList<object> column = getPropertyColumn(columnName);
        if (column != null)
        {
            return (int)column[level - 1 /* To match level with array index */];
        }

        return 0;
    }

    public static int getDonationHousing(int townHallLevel)
    {
        // Rows are named by the level's decimal text, so level 3 reads the row named "3".
        return BaseModel<TownHallLevelModel>.FindByName(townHallLevel.ToString()).DonationHousing;
    }
}
