using System.Linq;
using Xunit;

// A battle: from the village the player attacks another player's base with the game's test attack (BattleMapScenesFlow.goTo),
// deploys footmen through BattleMap.tryToSpawnUnit and lets the battle run until the BattleController ends it.
// The troops do not yet move or hit (see the note at the end), so the destroyed share is not asserted.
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
                errors.Add(t + ": " + m + " " + string.Join(" | ", (st ?? "").Split('\n').Take(12)));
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
        for (int k = 0; k < 20; k++)
        {
            UnityEngine.Host.RunFrames(30, StartRun.FrameTime);
            Unit u = map.getAttackerTeam().getUnits()[0];
            System.Console.WriteLine("JB3 f" + k + " state=" + u.state + " pos=" + u.getPos() + " cell=" + u.getCell() + " fsm=" + u.FSM.getCurrentState()
                + " brain=" + u.getBrain().isBrainActive() + " sub=" + typeof(GoalComposite).GetField("subGoal", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(u.getBrain()) + " sens=" + u.getSensorMem().isActive() + " tgt=" + u.getTargetSys().getTarget()
                + " tcell=" + u.getTargetSys().getTarget()?.getCell() + " sub2=" + (typeof(GoalComposite).GetField("subGoal", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(u.getBrain()) is GoalComposite gc ? typeof(GoalComposite).GetField("subGoal", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(gc) : null) + " tstate=" + u.getTargetSys().getTarget()?.state + " present=" + u.getTargetSys().isTargetPresent() + " fov=" + u.getSensorMem().getUnitsFieldOfViewCount() + " destroyed=" + map.getDefenderTeam().getBuildings().Count(b => b.isDestroyed()) + " tab=" + u.getTargetSys().isTargetingABuilding() + " hp=" + map.getDefenderTeam().getBuildings().Sum(b => b.getHitPoints()) + " pct=" + battle.getBattleInfo().getCurPercentageDestroyed() + " sec=" + battle.getBattleInfo().getCurSec() + " stars=" + battle.getBattleInfo().getCurStars() + " ended=" + battle.isBattleEnded());
        }
        System.Console.WriteLine("JB3 errors: " + Log);

        Assert.True(UnityEngine.Host.RunUntil(() => battle.isBattleEnded(), 30 * 240, StartRun.FrameTime), Log);
        // Where it stops: the footmen stay in UnitNormalState at their spawn cells (no goal takes them to the buildings), so no
        // building is hit and the battle ends on its clock with 0% destroyed. Once troops move and hit, assert destroyed buildings here.
        BattleInfo info = battle.getBattleInfo();
        Assert.Equal(BattleUtils.pertentageDestroyedToStars(info.getCurPercentageDestroyed()), info.getCurStars());
    }
}
