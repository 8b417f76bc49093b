using System.Linq;
using Xunit;

// A battle: from the village the player attacks another player's base with the game's test attack (BattleMapScenesFlow.goTo),
// deploys footmen through BattleMap.tryToSpawnUnit and lets the battle run until the BattleController ends it.
public class BattleTests
{
    static BattleTests()
    {
        port = Village.Port;
    }

    static readonly int port;

    [Fact(Skip = "stops in goTo: MoveController.createAndRegisterUnitMove -> MovableItemFactory.createMovableItem(34): the "
        + "items/big_map/BigMapMovableItem prefab has no MovableItemGUI (ringSR, readyBtn, nameText, timeText); the attack scene is never requested")]
    public void AttackDestroysTheDefendersBuildingsAndScoresStarsByTheRule()
    {
        Village.Start();
        string defenderID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Village.Start();
        string attackerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 20);
        new BattleMapScenesFlow().goTo(defenderID, attackerID, army, 0);
        UnityEngine.Host.PaceInRealTime = true;
        Assert.True(UnityEngine.Host.RunUntil(() => Singleton<SceneManager>.Instance.isAttack(), 900, StartRun.FrameTime));
        UnityEngine.Host.PaceInRealTime = false;

        BattleMap map = Singleton<BattleMap>.Instance;
        Assert.Equal(defenderID, Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());
        int buildings = map.getDefenderTeam().getBuildings().Count;
        Assert.True(buildings > 0);

        AttackItems items = map.getAttackManager().getAttackItems();
        items.performAction(0);
        for (int i = 0; i < 20; i++)
        {
            Assert.True(map.tryToSpawnUnit(new Point(10 + i, 10)));
        }
        BattleController battle = map.getAttackManager().getBattleController();
        Assert.True(battle.isBattleStarted());

        Assert.True(UnityEngine.Host.RunUntil(() => battle.isBattleEnded(), 30 * 240, StartRun.FrameTime));
        BattleInfo info = battle.getBattleInfo();
        Assert.True(map.getDefenderTeam().getBuildings().Count(b => b.isDestroyed()) > 0);
        Assert.True(info.getCurPercentageDestroyed() > 0f);
        Assert.Equal(BattleUtils.pertentageDestroyedToStars(info.getCurPercentageDestroyed()), info.getCurStars());
    }
}
