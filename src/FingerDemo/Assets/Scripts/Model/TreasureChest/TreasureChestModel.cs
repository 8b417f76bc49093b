/*
 * Serializable chest row with TID, export names, size and resource, item and consumable
 * probabilities, repeated for close calls, and an associated item TID.
 */
using System;
 
[Serializable]
public class TreasureChestModel : BaseModel<TreasureChestModel>
{
    public String Name;
    public TID TID;
    public String ExportName;
    public String ExportNameBase;
    public String ExportNameBaseNpc;
    public String ChestSize;
    public int ResourceProb;
    public int ItemProb;
    public int ConsumableProb;
    // CLOSE CALL
    public int CloseCallResourceProb;
    public int CloseCallItemProb;
    public int CloseCallConsumableProb;
    public TID ItemAssociated;
}
