using System;
using CoL.Entities;
using System.Linq;
using UnityEngine;
using Xunit;

// A battle as the player fights it: from the village the map button, a tap on another player's node, its attack button, the march
// that arrives and its battle button; the deploy bar, taps that deploy troops or are refused, the end-battle button, the end dialog and
// its button home; the loot kept by the server for the attacker and taken from the defender. And at a PVE base, entered by the game's test
// attack, two troop kinds and a spell against its defences, its trap and its guardians.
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

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    // Troops queued in the barrack (as its dialog's createUnit does) and trained into the army.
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

    // The spell house bought from the shop and built where the shop puts it, and the heal spell taken to battle (as in ArmyTests).
    static void takeHealToBattle()
    {
        Village.PressShopCell("Army", TID.TID_BUILDING_SPELL_HOUSE);
        var spellHouse = (Building)Singleton<BuildingManager>.Instance.getCurrentBuilding();
        Village.Press("GUIManager/Construction/ConstructionAcceptSprite");
        Assert.True(Host.RunUntil(() => !spellHouse.getController().isCreating(), 15 * 30, StartRun.FrameTime));
        mainPlayer().getSpellEquipped().equipSpell(TID.TID_SPELL_HEAL, 0);
    }

    [Fact]
    public void AtAPveBaseTwoTroopKindsAndASpellMeetDefencesATrapAndDefendersTillNoneIsLeft()
    {
        StartRun run = Village.Start();
        takeHealToBattle();
        Village.Warnings.Clear();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Func<BigMapNodeInfo> pve = () => Singleton<BigMap>.Instance.getGraph().getNodesInfos().FirstOrDefault(n => n.model.isPVE());
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && pve() != null, 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        // The game's test attack (GUIDebugMenu) on the nearest PVE base, with footmen, archers and five mana.
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(pve());
        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 6);
        army.addUnits(TID.TID_ARCHER, 1, 4);
        new BattleMapScenesFlow().goTo(pve().ID, mainPlayer().getPlayerInfo().getPlayerID(), army, 5);
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isAttack() && !scenes.isLoadingScene(), 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Host.RunFrames(60, StartRun.FrameTime);

        // The deploy bar: the footmen, the archers and the heal spell at its mana cost.
        SpawnButton[] bar = GameObject.Find("AttackGUIManager/UnitsButtonsManager").GetComponentsInChildren<SpawnButton>();
        Assert.Equal(new[] { "6", "4", "1" }, bar.Select(b => b.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text));
        Assert.Equal("5/5", text("AttackGUIManager/HUD/ManaCounter/Text"));
        BattleMap map = Singleton<BattleMap>.Instance;
        Trap trap = map.getAllTraps().Single();
        Assert.True(trap.isAlive());
        Assert.Equal(3, map.getDefenderTeam().getUnits().Count);

        // The footmen that walk past the mine set it off and lose its damage.
        for (int i = 0; i < 6; i++)
        {
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(54, 84 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.True(trap.isTriggered());
        int health = BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1).Hitpoints;
        Assert.Contains(map.getAttackerTeam().getUnits(), u => u.getHealth() == health - trap.trapModel.Damage);

        // The archers chosen on the bar and deployed; the heal chosen and cast on the troops for one mana.
        bar[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        for (int i = 0; i < 4; i++)
        {
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(50, 84 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        Assert.Equal(new[] { 6, 4 }, map.getAttackManager().getAttackItems().getItems().Take(2).Select(item => item.getSpawnCount()));
        bar[2].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Village.TapAt(GridExtensions.gridSpaceToWorldSpace(60, 88, Constants.BATTLE_MAP_GRID_SPACE));
        Assert.Equal("4/5", text("AttackGUIManager/HUD/ManaCounter/Text"));

        // The archer tower, the mortar and the guardians bring every troop down (the loot numbers rising and fading on the way); the battle ends.
        BattleController battle = map.getAttackManager().getBattleController();
        Assert.True(Host.RunUntil(() => battle.isBattleEnded(), 90 * 30, StartRun.FrameTime), log(run));
        Assert.True(map.getAttackerTeam().getUnits().All(u => u.getHealth() <= 0));
        Host.RunFrames(90, StartRun.FrameTime);
        Assert.Empty(GameObject.Find("BattleMap/SwapActive/Pools/FloatingElementPool").GetComponentsInChildren<FloatingElement>());
        Assert.Empty(Village.Warnings);
    }

    [Fact]
    public void AttackFromTheWorldMapDeploysTroopsEndsAndBringsTheLootHome()
    {
        // A defender whose village stands beside the attacker's.
        string defenderData = Village.StartNeighbour();
        string defenderID = mainPlayer().getPlayerInfo().getPlayerID();
        int defenderGold = mainPlayer().getResourceM().getCurrentValue(EResource.GOLD);
        double defenderOnline = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + GarnoVik.Game.GameClientStatus.ONLINE_TIME_REFRESH;
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        SceneManager scenes = Singleton<SceneManager>.Instance;
        train(run, TID.TID_FOOTMAN, 5);
        // The defender's start marked his node online for two minutes (UpdateNodeProps), while no one may attack him.
        Host.RunUntil(() => SingletonEntity<GlobalTimePlanner>.Instance.nowSec() > defenderOnline, 400, 1f / 3f);
        Village.Warnings.Clear();

        Village.Press("GUIManager/HUD/Buttons/MapButton");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene()
            && Singleton<BigMap>.Instance.getGraph().getNode(defenderID) != null, 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
        Host.RunFrames(90, StartRun.FrameTime);
        BigMapGraphNode node = Singleton<BigMap>.Instance.getGraph().getNode(defenderID);
        Village.TapAt(node.getPos());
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
        Host.RunFrames(60, StartRun.FrameTime);

        BattleMap map = Singleton<BattleMap>.Instance;
        SpawnButton[] bar = GameObject.Find("AttackGUIManager/UnitsButtonsManager").GetComponentsInChildren<SpawnButton>();
        Assert.True(bar.Length > 0, log(run));
        Assert.Equal("5", bar[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        // Before the battle, its countdown; the loot taken (none yet) under its caption, what is left to loot under the other.
        Assert.Matches("^[1-9][0-9]?s$", text("AttackGUIManager/PreBattle/PreBattleTime/Text"));
        const string counters = "AttackGUIManager/HUD/Counters/";
        Assert.Equal(("Stolen loot", "Available loot"), (text(counters + "LeftGroup/CaptureText"), text(counters + "RightGroup/CaptureText")));
        int total = map.getAttackManager().getBattleController().getBattleInfo().getTotalResourceReward(EResource.GOLD);
        Assert.Equal(("0", total.ToString()), (text(counters + "LeftGroup/GoldCounter/Text"), text(counters + "RightGroup/GoldCounterEnemy/Text")));
        for (int i = 0; i < 3; i++)
        {
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(58, 70 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        // The first troop starts the battle: the countdown goes.
        Assert.False(Village.Shown("AttackGUIManager/PreBattle"));
        Assert.Equal(3, map.getAttackManager().getAttackItems().getItems()[0].getSpawnCount());
        Assert.Equal("2", bar[0].transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        // A tap on the town hall, and one beside the gold storage (the protected ring around a building), are refused with the game's message.
        Village.TapAt(GridExtensions.gridSpaceToWorldSpace(94, 94, Constants.BATTLE_MAP_GRID_SPACE));
        Host.RunFrames(40, StartRun.FrameTime);
        Village.TapAt(GridExtensions.gridSpaceToWorldSpace(65, 74, Constants.BATTLE_MAP_GRID_SPACE));
        Assert.Equal(3, map.getAttackManager().getAttackItems().getItems()[0].getSpawnCount());
        Assert.Equal(2, Village.Messages().Count(m => m == TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT)));
        Host.RunFrames(600, StartRun.FrameTime);
        // The gold taken shows on the left as it leaves the right.
        int taken = map.getAttackManager().getBattleController().getBattleInfo().getCurResourceReward(EResource.GOLD);
        Assert.True(taken > 0, log(run));
        Assert.Equal((taken.ToString(), (total - taken).ToString()), (text(counters + "LeftGroup/GoldCounter/Text"), text(counters + "RightGroup/GoldCounterEnemy/Text")));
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
        // The two footmen not deployed march home and join the army again.
        Assert.True(Host.RunUntil(() => mainPlayer().getAttackSys().getUnitsCount() == 2, 30 * 30, StartRun.FrameTime), log(run));
        Assert.False(Village.ChecksFailed(), log(run));
        Assert.Empty(Village.Warnings);

        Village.Start(data);
        Assert.Equal(myGold + gold, mainPlayer().getResourceM().getCurrentValue(EResource.GOLD));
        Assert.Equal(2, mainPlayer().getAttackSys().getUnitsCount());
        Village.Start(defenderData);
        Assert.Equal(defenderGold - (gold - fromMines), mainPlayer().getResourceM().getCurrentValue(EResource.GOLD));
    }
}
