using System;
using CoL.Entities;
using System.Linq;
using UnityEngine;
using Xunit;

// A battle as the player fights it: from the village the map button, a tap on another player's node, its attack button, the march
// that arrives and its battle button; the deploy bar, taps that deploy troops or are refused, the end-battle button, the end dialog and
// its button home; the loot kept by the server for the attacker and taken from the defender.
public class BattleTests
{
    static BattleTests()
    {
        Assert.True(Village.Port > 0);
    }

    static Player mainPlayer()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static string log(StartRun run)
    {
        return string.Join("\n", Village.Warnings.Take(20).Concat(run.Lines.TakeLast(5)));
    }

    // A finger down and up on a world point, as TouchController reads the touches.
    static void tapAt(Vector2 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches();
        Host.RunFrames(5, StartRun.FrameTime);
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    static void train(StartRun run, TID tid, int count)
    {
        Barrack barrack = run.Buildings().OfType<Barrack>().First();
        UnitModel model = BaseModel<UnitModel>.getByTID(tid, 1);
        for (int i = 0; i < count; i++)
        {
            barrack.addUnitToProduction(model);
        }
        Assert.True(Host.RunUntil(() => mainPlayer().getAttackSys().getUnitsCount() >= count, (model.TrainingTime * count + 5) * 30, StartRun.FrameTime), log(run));
    }

    [Fact]
    public void DefencesAndATrapOfAPveBaseDownTheTroopsAndTheBattleEnds()
    {
        StartRun run = Village.Start();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Func<BigMapNodeInfo> pve = () => Singleton<BigMap>.Instance.getGraph().getNodesInfos().FirstOrDefault(n => n.model.isPVE());
        Village.Press("GUIManager/HUD/MapButton");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && pve() != null, 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        // The game's test attack (GUIDebugMenu) on the nearest PVE base, with an army of footmen.
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(pve());
        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 6);
        new BattleMapScenesFlow().goTo(pve().ID, mainPlayer().getPlayerInfo().getPlayerID(), army, 0);
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isAttack() && !scenes.isLoadingScene(), 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Host.RunFrames(60, StartRun.FrameTime);
        Village.Warnings.Clear();

        BattleMap map = Singleton<BattleMap>.Instance;
        Trap trap = map.getAllTraps().Single();
        Assert.True(trap.isAlive());
        for (int i = 0; i < 6; i++)
        {
            tapAt(GridExtensions.gridSpaceToWorldSpace(54, 84 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        // The troops that walk past the mine set it off and lose its damage; the archer tower's arrows finish them; none left, the battle ends.
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.True(trap.isTriggered());
        int health = BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1).Hitpoints;
        Assert.Contains(map.getAttackerTeam().getUnits(), u => u.getHealth() == health - trap.trapModel.Damage);
        BattleController battle = map.getAttackManager().getBattleController();
        Assert.True(Host.RunUntil(() => battle.isBattleEnded(), 60 * 30, StartRun.FrameTime), log(run));
        Assert.True(map.getAttackerTeam().getUnits().All(u => u.getHealth() <= 0));
        Assert.True(map.getDefenderTeam().getBuildings().Any(b => b.buildingModel.TID == TID.TID_BUILDING_ARCHER_TOWER && b.isAlive()));
        Assert.Empty(Village.Warnings);
    }

    [Fact]
    public void AttackFromTheWorldMapDeploysTroopsEndsAndBringsTheLootHome()
    {
        string defenderData = Village.TempDataDir();
        Village.Start(defenderData);
        string defenderID = mainPlayer().getPlayerInfo().getPlayerID();
        int defenderGold = mainPlayer().getResourceM().getCurrentValue(EResource.GOLD);
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        SceneManager scenes = Singleton<SceneManager>.Instance;
        train(run, TID.TID_FOOTMAN, 5);

        Village.Press("GUIManager/HUD/MapButton");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene()
            && Singleton<BigMap>.Instance.getGraph().getNode(defenderID) != null, 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Host.RunFrames(90, StartRun.FrameTime);
        BigMapGraphNode node = Singleton<BigMap>.Instance.getGraph().getNode(defenderID);
        tapAt(node.getPos());
        Village.Press("WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/ATTACK");
        Assert.True(Village.Shown("WorldGUI/PVEMovableItemSelectedGUI/Buttons/FINISH_NOW"), log(run));
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => Village.Shown("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE"), 2000, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Village.Press("WorldGUI/PVEMovableItemSelectedGUI/Buttons/BATTLE");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isAttack() && !scenes.isLoadingScene(), 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Assert.Equal(defenderID, Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());
        Village.Warnings.Clear();
        Host.RunFrames(60, StartRun.FrameTime);

        BattleMap map = Singleton<BattleMap>.Instance;
        SpawnButton[] bar = GameObject.Find("AttackGUIManager/UnitsButtonsManager").GetComponentsInChildren<SpawnButton>();
        Assert.True(bar.Length > 0, log(run));
        Assert.Equal("5", bar[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        for (int i = 0; i < 3; i++)
        {
            tapAt(GridExtensions.gridSpaceToWorldSpace(58, 70 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        Assert.Equal(3, map.getAttackManager().getAttackItems().getItems()[0].getSpawnCount());
        Assert.Equal("2", bar[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        // A tap on the town hall, and one beside the gold storage (the protected ring around a building), are refused with the game's message.
        tapAt(GridExtensions.gridSpaceToWorldSpace(94, 94, Constants.BATTLE_MAP_GRID_SPACE));
        Host.RunFrames(40, StartRun.FrameTime);
        tapAt(GridExtensions.gridSpaceToWorldSpace(65, 74, Constants.BATTLE_MAP_GRID_SPACE));
        Assert.Equal(3, map.getAttackManager().getAttackItems().getItems()[0].getSpawnCount());
        Assert.Equal(2, Village.Messages().Count(m => m == TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT)));
        Host.RunFrames(600, StartRun.FrameTime);
        Village.Press("AttackGUIManager/HUD/EndBattleButton");
        Village.Press("AttackGUIManager/HUD/EndBattleButton");
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 300, StartRun.FrameTime), log(run));
        BattleInfo info = map.getAttackManager().getBattleController().getBattleInfo();
        int gold = info.getCurResourceReward(EResource.GOLD), food = info.getCurResourceReward(EResource.FOOD);
        string dialog = "AttackGUIManager/EndDialog/Dialog/";
        Assert.Equal(info.getCurStars() > 0 ? "Victory" : "Defeat", text(dialog + "Header/Text"));
        Assert.Equal((info.getCurPercentageDestroyed() * 100).ToString("00.") + " % DAMAGE", text(dialog + "Content/StarCounter/Text/Text"));
        Assert.Equal(gold.ToString(), text(dialog + "Content/Loot/List/GoldCounter/Text"));
        Assert.Equal(food.ToString(), text(dialog + "Content/Loot/List/FoodCounter/Text"));
        int fromMines = map.getAllBuidingsByType(TID.TID_BUILDING_GOLD_MINE).Sum(b => ((BuildingResource)b).getLootyStolen());
        ResourceManager rm = mainPlayer().getResourceM();
        int myGold = rm.getCurrentValue(EResource.GOLD), myFood = rm.getCurrentValue(EResource.FOOD);
        Village.Press(dialog + "Footer/Exit");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene(), 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Assert.Equal(myGold + gold, mainPlayer().getResourceM().getCurrentValue(EResource.GOLD));
        Assert.False(Village.ChecksFailed(), log(run));
        Assert.Empty(Village.Warnings);

        Village.Start(data);
        Assert.Equal(myGold + gold, mainPlayer().getResourceM().getCurrentValue(EResource.GOLD));
        Village.Start(defenderData);
        Assert.Equal(defenderGold - (gold - fromMines), mainPlayer().getResourceM().getCurrentValue(EResource.GOLD));
    }
}
