// Game class (battle rules): stars from the share of the base destroyed, and the crowns a PVP battle moves between the players.
using System;

public static class BattleUtils
{
    // Most crowns one battle can move; how many depends on the gap between the two players' crowns (Elo-like).
    public const int MAX_CROWNS_AT_STAKE = 40;
    private const float CROWNS_SCALE = 400f;
    private const int MAX_STARS = 3;

    // percentage: share of the base destroyed, 0..1.
    public static int pertentageDestroyedToStars(float percentage)
    {
        if (percentage >= 1.0f)
        {
            return 3;
        }
        if (percentage >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).FloatValue)
        {
            return 2;
        }
        if (percentage >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue)
        {
            return 1;
        }
        return 0;
    }

    // Player 1 attacks player 2. atkWin: crowns player 1 takes from player 2 with a full win;
    // atkLoss: crowns player 1 gives player 2 when he wins no star. defWin / defLoss: the same seen from player 2.
    public static void calculateCrowns(int p1Crowns, int p2Crowns, out int atkWin, out int atkLoss, out int defWin, out int defLoss)
    {
        double expectedP1 = 1.0 / (1.0 + Math.Pow(10.0, (p2Crowns - p1Crowns) / CROWNS_SCALE));
        atkWin = Math.Max(1, (int)Math.Round(MAX_CROWNS_AT_STAKE * (1.0 - expectedP1)));
        atkLoss = Math.Max(1, (int)Math.Round(MAX_CROWNS_AT_STAKE * expectedP1));
        atkLoss = Math.Min(atkLoss, p1Crowns);
        defWin = atkLoss;
        defLoss = Math.Min(atkWin, p2Crowns);
    }

    // Only PVP battles move crowns; the winner's share grows with the stars (a third of the stake per star).
    public static void calculateCrownsAfterBattle(BigMapNodeModel defenderNode, int atkCrowns, int defCrowns, int stars,
        out int newAtkCrowns, out int newDefCrowns)
    {
        newAtkCrowns = atkCrowns;
        newDefCrowns = defCrowns;
        if (defenderNode == null || !defenderNode.isPVP())
        {
            return;
        }

        int atkWin, atkLoss, defWin, defLoss;
        calculateCrowns(atkCrowns, defCrowns, out atkWin, out atkLoss, out defWin, out defLoss);
        if (stars <= 0)
        {
            newAtkCrowns = atkCrowns - atkLoss;
            newDefCrowns = defCrowns + defWin;
            return;
        }

        int won = Math.Max(1, (int)Math.Round(atkWin * Math.Min(stars, MAX_STARS) / (double)MAX_STARS));
        newAtkCrowns = atkCrowns + won;
        newDefCrowns = defCrowns - Math.Min(won, defLoss);
    }
}
