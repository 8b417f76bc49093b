/*
 * Stores the player's spell-house ID and level and mana counts taken before battle. It also adds
 * one mana to the main player's resources each time the registered spell house produces a mana
 * unit. The constructor subscribes to unit production, so every instance listens from the moment
 * it is created.
 */
using Multiplayer;

public class ManaSys
{
    private bool hasSpellH;

    private int manaUnitsInQueueBeforeBattle;

    private int manaBeforeBattle;

    private int spellHouseID;

    private int spellHouseLvl;

    public ManaSys()
    {
        Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onProduceAUnitHandler;
    }

    public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID)
    {
        // Counts only TID_MANA units from the building whose ID equals spellHouseID. Each one adds
        // exactly 1 mana.
        if (this.spellHouseID == buildingID && tid == TID.TID_MANA)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, 1, null);
        }
    }

    public void setManaUnitsInQueueBeforeBattle(int mana)
    {
        this.manaUnitsInQueueBeforeBattle = mana;
    }

    public int getManaUnitsInQueueBeforeBattle()
    {
        return this.manaUnitsInQueueBeforeBattle;
    }

    public bool hasSpellHouse()
    {
        return this.hasSpellH;
    }

    /// <summary>
    /// Registering sets hasSpellH to true, and nothing in this class clears it.
    /// </summary>
    public void setSpellHouseIDAndLvl(int spellHouseID, int spellHouseLvl)
    {
        this.spellHouseID = spellHouseID;
        this.spellHouseLvl = spellHouseLvl;
        this.hasSpellH = true;
    }

    public int getSpellHouseID()
    {
        return this.spellHouseID;
    }

    public int getSpellHouseLvl()
    {
        return this.spellHouseLvl;
    }

    public int getManaBeforeBattle()
    {
        return this.manaBeforeBattle;
    }

    public void setManaBeforeBattle(int mana)
    {
        this.manaBeforeBattle = mana;
    }
}
