/*
 * Holds the running score of one battle: stars earned against stars available, a seconds
 * countdown, destruction percentage, hero XP, a victory flag, and per-resource and per-chest
 * tallies kept as pairs of current and total dictionaries. Star behaviours and other battle code
 * change it through the inc, add and set methods, and getters give a resource that was never set
 * as 0. Current resource rewards are capped at the matching total, so totals must be recorded
 * before current amounts are added. Level, name and crown values come from players in the
 * DataPersistent singleton, not from fields here.
 */
using System.Collections.Generic;

public class BattleInfo
{
    /// <summary>
    /// Starts at 0 and only rises, one step per incCurStars call.
    /// </summary>
    private int curStars;
    private int totalStars;
    /// <summary>
    /// Seeded from the constructor's pre-battle seconds, not from battleTotalSec; decCurSec counts
    /// it down.
    /// </summary>
    private int curSec;	// Battle seconds
    private int battleTotalSec;
    private float curPercentageDestroyed;
    /// <summary>
    /// The hero XP pair is not set by the constructor, so both stay 0 until their setters run.
    /// </summary>
    private int curHeroXP;
    private int totalHeroXP;

    private bool victory;

    /// <summary>
    /// Collected amounts per resource; addCurResourceReward keeps each at or below the totalReward
    /// entry for the same key.
    /// </summary>
    protected Dictionary<EResource, int> curReward;
    protected Dictionary<EResource, int> totalReward;	// Gold/Oil... reward
    /// <summary>
    /// Star-linked extra loot, added to without any cap.
    /// </summary>
    protected Dictionary<EResource, int> extraLootPerStarsReward;
    /// <summary>
    /// totalChests counts chests registered through addTotalChest; curChests counts those passed to
    /// collectChest.
    /// </summary>
    protected IDictionary<ChestModel, int> totalChests;
    protected IDictionary<ChestModel, int> curChests;
    protected int curTreasures;

    /// <summary>
    /// All dictionaries start empty and curStars starts at 0; battleTotalSec is stored apart from
    /// the countdown and only read back through getTotalSec.
    /// </summary>
    public BattleInfo(int totalStars, int preBattleTotalSec, int battleTotalSec)
    {
        this.curStars = 0;
        this.totalStars = totalStars;
        this.curSec = preBattleTotalSec;
        this.battleTotalSec = battleTotalSec;
        this.curPercentageDestroyed = 0;
        this.curReward = new Dictionary<EResource, int>();
        this.totalReward = new Dictionary<EResource, int>();
        this.extraLootPerStarsReward = new Dictionary<EResource, int>();
        this.curChests = new Dictionary<ChestModel, int>();
        this.totalChests = new Dictionary<ChestModel, int>();

    }

    public int getLevel()
    {
        return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerLevel();
    }

    public string getName()
    {
        return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
    }

    public void incCurStars()
    {
        this.curStars = this.curStars + 1;
    }

    public void incTotalStars()
    {
        this.totalStars = this.totalStars + 1;
    }

    public int getCurStars()
    {
        return this.curStars;
    }

    public int getTotalStars()
    {
        return this.totalStars;
    }

    /// <summary>
    /// TryGetValue leaves rRes at 0 on a miss, so an unset resource reads as 0.
    /// </summary>
    public int getCurResourceReward(EResource res) {
        int rRes = 0;
        curReward.TryGetValue(res, out rRes);
        return rRes;
    }

    public void setCurResourceReward(EResource res, int curRes) {
        curReward[res] = curRes;
    }

    public int getCurExtraLootPerStarReward(EResource res)
    {
        int rRes = 0;
        extraLootPerStarsReward.TryGetValue(res, out rRes);
        return rRes;
    }

    public void setCurExtraLootPerStarReward(EResource res, int resLoot)
    {
        extraLootPerStarsReward[res] = resLoot;
    }

    /// <summary>
    /// A missing entry counts as 0; adding 5 then 3 stores 8.
    /// </summary>
    public void addCurExtraLootPerStarReward(EResource res, int curRes)
    {
        int rRes = 0;
        extraLootPerStarsReward.TryGetValue(res, out rRes);
        rRes += curRes;

        setCurExtraLootPerStarReward(res, rRes);

    }


    /// <summary>
    /// Clamps the running sum to the total: with total 100 and current 90, adding 20 stores 100. A
    /// totalReward entry for res must exist first, because the indexer throws KeyNotFoundException
    /// when the key is missing.
    /// </summary>
    public void addCurResourceReward(EResource res, int curRes) {
        int rRes = 0;
        curReward.TryGetValue(res, out rRes);
        rRes += curRes;
        if (rRes >= totalReward[res])
            rRes = totalReward[res];
        
        setCurResourceReward(res, rRes);
    }

    public int getTotalResourceReward(EResource res) {
        int rRes = 0;
        totalReward.TryGetValue(res, out rRes);
        return rRes;
    }

    public void setTotalResourceReward(EResource res, int totRes) {
        totalReward[res] = totRes;
    }

    public void addTotalResourceReward(EResource res, int totRes) {
        int rRes = 0;
        totalReward.TryGetValue(res, out rRes);
        rRes += totRes;

        setTotalResourceReward(res, rRes);
    }

    public int getCurSec()
    {
        return this.curSec;
    }

    /// <summary>
    /// Returns the value after decrementing; there is no lower bound, so repeated calls go below 0.
    /// </summary>
    public int decCurSec()
    {
        return curSec -= 1;
    }

    public void setCurSec(int sec)
    {
        curSec = sec;
    }

    public int getTotalSec()
    {
        return this.battleTotalSec;
    }

    public void setTotalSec(int sec)
    {
        this.battleTotalSec = sec;
    }

    public int getCurHeroXP()
    {
        return this.curHeroXP;
    }

    public int getTotalHeroXP()
    {
        return this.totalHeroXP;
    }

    public void setCurHeroXP(int newHeroXP)
    {
        this.curHeroXP = newHeroXP;
    }

    public void setTotalHeroXP(int newHeroXP)
    {
        this.totalHeroXP = newHeroXP;
    }

    public void setVictory(bool vic)
    {
        this.victory = vic;
    }

    public bool isVictory()
    {
        return this.victory;
    }

    public float getCurPercentageDestroyed()
    {
        return this.curPercentageDestroyed;
    }

    public void setCurPercentageDestroyed(float newPercentage)
    {
        this.curPercentageDestroyed = newPercentage;
    }

    /// <summary>
    /// The first call for a model stores 1 and later calls add 1 to the stored count; e.g. three
    /// calls leave 3. The same counting is used by collectChest on curChests.
    /// </summary>
    public virtual void addTotalChest(ChestModel chestModel) {

        int nOfChest = 0;
        if (!totalChests.TryGetValue(chestModel, out nOfChest))
        {
            totalChests.Add(chestModel, 1);
        }
        else
        {    
            nOfChest++;

            totalChests[chestModel] = nOfChest;
        }    
    }
    
    public virtual void collectChest(ChestModel chestModel) {

        int nOfChest = 0;
        if (!curChests.TryGetValue(chestModel, out nOfChest))
        {
            curChests.Add(chestModel, 1);
        }
        else
        {
            nOfChest++;

            curChests[chestModel] = nOfChest;
        }
    }

    /// <summary>
    /// Hands out the live dictionary itself, so changes made by the caller change this battle's
    /// counts.
    /// </summary>
    public virtual IDictionary<ChestModel, int> getCurTreasures()
    {
        return curChests;
    }

    public virtual IDictionary<ChestModel, int> getTotalTreasures()
    {
        return totalChests;
    }

    /// <summary>
    /// Passes the main player's and the battle map owner's crown counts to
    /// BattleUtils.calculateCrowns and keeps only its first out value; the other three outputs go
    /// into one discarded variable.
    /// </summary>
    public int getAtkWinCrownsMax()
    {
        //Player1
        int player1CrownNum = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();

        //Player2
        int player2CrownNum = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getCrowns();

        int crownP1MaxLoss = player1CrownNum;
        int crownP1MaxWin = player2CrownNum;

        int usless;

        BattleUtils.calculateCrowns(player1CrownNum, player2CrownNum, out crownP1MaxWin, out usless, out usless, out usless);

        return crownP1MaxWin;
    }

    /// <summary>
    /// Same call as getAtkWinCrownsMax, but keeps only the second out value.
    /// </summary>
    public int getAtkLoseCrownsMax()
    {
        //Player1
        int player1CrownNum = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();

        //Player2
        int player2CrownNum = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getCrowns();

        int crownP1MaxLoss = player1CrownNum;
        int crownP1MaxWin = player2CrownNum;

        int usless;

        BattleUtils.calculateCrowns(player1CrownNum, player2CrownNum, out usless, out crownP1MaxLoss, out usless, out usless);

        return crownP1MaxLoss;
    }
}
