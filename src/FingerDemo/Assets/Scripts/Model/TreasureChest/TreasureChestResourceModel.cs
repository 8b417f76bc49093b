/*
 * Serializable loot resource row: export names, resource name, probability, and small, medium, big
 * and adjusted big amounts.
 */
using System;
 
[Serializable]
public class TreasureChestResourceModel : BaseModel<TreasureChestResourceModel>
{
    public String Name;
    public String ExportName;
    public String ExportNameBase;
    public String ExportNameBaseNpc;
    public String Resource;
    public int ResourceProbability;
    public int SmallLootAmount;
    public int MediumLootAmount;
    public int BigLootAmount;
    public int BigAdjustedLootAmount;
}
