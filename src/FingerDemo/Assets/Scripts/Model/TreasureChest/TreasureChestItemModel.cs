/*
 * Serializable chest-size row with normal, rare, epic and legendary item probabilities and a hero
 * level range, plus a second close-call set of the same six values.
 */
using System;
 
[Serializable]
public class TreasureChestItemModel : BaseModel<TreasureChestItemModel>
{
    public String Name;
    public String ChestSize;
    public int NormalItemProb;
    public int RareItemProb;
    public int EpicItemProb;
    public int LegendaryItemProb;
    public int MinHeroLevelReq;
    public int MaxHeroLevelReq;
    
    // CLOSE CALL
    public int CloseCallNormalItemProb;
    public int CloseCallRareItemProb;
    public int CloseCallEpicItemProb;
    public int CloseCallLegendaryItemProb;
    public int CloseCallMinHeroLevelReq;
    public int CloseCallMaxHeroLevelReq;
}
