using System.Linq;
using Xunit;

// A battle: from the village the player attacks another player's base with the game's test attack (BattleMapScenesFlow.goTo),
// deploys footmen through BattleMap.tryToSpawnUnit and lets the battle run until the BattleController ends it:
// buildings are destroyed, the destroyed share is above zero and the stars follow it by the game's rule.
public class BattleTests
{
    static BattleTests()
    {
        port = Village.Port;
    }

    static readonly int port;

    readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

    string Log
    {
        get { return string.Join("\n", errors.Take(20)); }
    }

    [Fact]
    public void AttackDestroysTheDefendersBuildingsAndScoresStarsByTheRule()
    {
        UnityEngine.Application.logMessageReceived += (m, st, t) =>
        {
            if (t != UnityEngine.LogType.Log && !m.StartsWith("CSV table not found"))
            {
                errors.Add(t + ": " + m + " " + string.Join(" | ", (st ?? "").Split('\n').Take(4)));
            }
        };
        Village.Start();
        string defenderID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Village.Start();
        string attackerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        errors.Clear();

        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 20);
        // The world map opened (the GUI's map button) and the defender's node chosen on it, as PVEBigMapNodeSelected does.
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(Singleton<BigMap>.Instance.getNodeCellToGoTo());
        scenes.loadBigMapScene();
        UnityEngine.Host.PaceInRealTime = true;
        Assert.True(UnityEngine.Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene()
            && Singleton<BigMap>.Instance.getGraph().getNodeInfo(defenderID) != null, 900, StartRun.FrameTime), Log);
        UnityEngine.Host.PaceInRealTime = false;
        BigMapNodeInfo node = Singleton<BigMap>.Instance.getGraph().getNodeInfo(defenderID);
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(node);
        errors.Clear();
        new BattleMapScenesFlow().goTo(defenderID, attackerID, army, 0);
        UnityEngine.Host.PaceInRealTime = true;
        Assert.True(UnityEngine.Host.RunUntil(() => scenes.isAttack() && !scenes.isLoadingScene(), 900, StartRun.FrameTime), Log);
        UnityEngine.Host.PaceInRealTime = false;

        BattleMap map = Singleton<BattleMap>.Instance;
        string shown = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
        Assert.True(shown == defenderID, "shown " + shown + "\n" + Log);
        int buildings = map.getDefenderTeam().getBuildings().Count;
        Assert.True(buildings > 0);

        AttackItems items = map.getAttackManager().getAttackItems();
        items.performAction(0);
        for (int i = 0; i < 20; i++)
        {
            Assert.True(map.tryToSpawnUnit(new Point(70 + i, 45)), Log);
        }
        Assert.Equal(20, map.getAttackerTeam().getUnits().Count);
        BattleController battle = map.getAttackManager().getBattleController();
        Assert.True(battle.isBattleStarted(), Log);

        Assert.True(UnityEngine.Host.RunUntil(() => battle.isBattleEnded(), 30 * 240, StartRun.FrameTime), Log);
        // The footmen walk to the buildings (building detection, path, steering) and their swords bring them down.
        var defenders = map.getDefenderTeam().getBuildings();
        Assert.True(defenders.Count(b => b.getHitPoints() == 0) > 0, Log);
        BattleInfo info = battle.getBattleInfo();
        Assert.True(info.getCurPercentageDestroyed() > 0, Log);
        Assert.Equal(BattleUtils.pertentageDestroyedToStars(info.getCurPercentageDestroyed()), info.getCurStars());
        Assert.True(errors.Count == 0, Log);
    }
}
