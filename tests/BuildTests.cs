using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Building in the village as the player does it: a tap on a building, the buttons over it, the upgrade dialog, the shop,
// the confirmation dialogs; and what the server keeps for the next start.
public class BuildTests
{
    const string Buttons = "BuildingsButtons/Buttons/";
    const string Confirmation = "BothGUIManager/GUIConfirmationDialog";

    static BuildTests()
    {
        Assert.True(Village.Port > 0);
    }

    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    static Building building(StartRun run, TID tid)
    {
        return run.Buildings().First(b => b.getCommonModel().getTID() == tid);
    }

    // The shared label over the selected building (BHUDName, BHUDLevel), or null when none shows.
    static string label(string name)
    {
        GameObject go = GameObject.Find("GUIManager/" + name + "Parent/" + name);
        return go == null ? null : go.GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    // A piece of the building's own HUD (CanUpgradeSignal, UpgradeBar) on screen.
    static bool hudShown(Building b, string name)
    {
        Transform t = b.transform.Find("EntityGUI/" + name);
        return t != null && t.gameObject.activeInHierarchy;
    }

    // The placing cells on screen: one a block of 4x4 grid cells under the building, green where it can stand.
    static SpriteRenderer[] cells()
    {
        return GameObject.Find("BattleMap/BuildingPoolUtils").GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("BuildingCell")).ToArray();
    }

    static void assertCellsShown(BattleMapGameEntity entity)
    {
        Assert.Equal(entity.width / 4 * (entity.height / 4), cells().Length);
        Assert.All(cells(), c => Assert.Equal(new Color(0.3f, 0.7f, 0.3f), c.color));
    }

    [Fact]
    public void UpgradeFromTheBuildingsButtonsIsPaidFinishedNowForGemsAndKept()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Building townHall = building(run, TID.TID_BUILDING_TOWN_HALL);
        int cost = townHall.getCommonModel().getUpgradeCost();
        int gold = resources().getCurrentValue(EResource.GOLD);
        int gems = resources().getCurrentValue(EResource.GEMS);

        // The town hall's sign says it can be upgraded; selected, its name and level show over it.
        Assert.True(hudShown(townHall, "CanUpgradeSignal"));
        Assert.Null(label("BHUDName"));
        Village.Tap(townHall);
        Assert.Equal("Town Hall", label("BHUDName"));
        Assert.Equal("Level 1", label("BHUDLevel"));
        Village.Press(Buttons + "INFO");
        Assert.Equal("Town Hall (Level 1)", GameObject.Find("BuildingDialogs/GUIInfoDataDialog/Dialog/Header/Text/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        // A tap on the open dialog over the gold mine selects nothing beneath it.
        Village.Tap(building(run, TID.TID_BUILDING_GOLD_MINE));
        Assert.Equal("Town Hall", label("BHUDName"));
        Village.Press("BuildingDialogs/GUIInfoDataDialog/Dialog/Header/CloseButton");
        Village.Press(Buttons + "UPGRADE");
        Assert.True(Village.Shown("BuildingDialogs/GUIUpgradeDataDialog"));
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");

        // Being upgraded: the sign goes, the upgrade bar fills with its progress.
        Assert.True(townHall.getController().isUpgrading());
        Assert.False(hudShown(townHall, "CanUpgradeSignal"));
        Assert.True(hudShown(townHall, "UpgradeBar"));
        float fill = townHall.transform.Find("EntityGUI/UpgradeBar").GetComponent<Image>().fillAmount;
        Host.RunFrames(30, 1f);
        Assert.True(townHall.transform.Find("EntityGUI/UpgradeBar").GetComponent<Image>().fillAmount > fill);
        Assert.Equal(gold - cost, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(1, resources().getCurrentValue(EResource.BUILDER));
        int finishCost = townHall.getController().getCostToFinishNow();
        Village.Press(Buttons + "FinishNowButton");
        Assert.Contains(finishCost + " gems", GameObject.Find(Confirmation + "/Dialog/MainText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Village.Press(Confirmation + "/Dialog/AcceptButton");

        Assert.Equal(2, townHall.getCommonModel().getLevel());
        Assert.Equal("Level 2", label("BHUDLevel"));
        Assert.False(hudShown(townHall, "UpgradeBar"));
        Assert.Equal(gems - finishCost, resources().getCurrentValue(EResource.GEMS));
        Assert.Equal(2, resources().getCurrentValue(EResource.BUILDER));

        // The gold mine upgraded twice in a row: its bar fills each time.
        Building mine = building(run, TID.TID_BUILDING_GOLD_MINE);
        for (int level = 2; level <= 3; level++)
        {
            Village.Tap(townHall);
            Village.Tap(mine);
            Village.Press(Buttons + "UPGRADE");
            Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
            Image bar = mine.transform.Find("EntityGUI/UpgradeBar").GetComponent<Image>();
            fill = bar.fillAmount;
            Host.RunFrames(20, 1f);
            Assert.True(bar.fillAmount > fill, "level " + level);
            Assert.True(Host.RunUntil(() => mine.getCommonModel().getLevel() == level, 3600, 1f));
        }
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        Assert.Equal(2, building(run, TID.TID_BUILDING_TOWN_HALL).getCommonModel().getLevel());
        Assert.Equal(gold - cost, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(gems - finishCost, resources().getCurrentValue(EResource.GEMS));
    }

    [Fact]
    public void TwoKindsBuiltFromTheShopBusyBuildersAndMissingGoldAreAnsweredByTheirDialogs()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        int count = run.Buildings().Count;
        int food = resources().getCurrentValue(EResource.FOOD);
        int gold = resources().getCurrentValue(EResource.GOLD);

        // The shop's cell puts the building near the view's centre; where that is taken the player drags it to a free place.
        // The construction HUD's accept pays it and sends a builder.
        foreach (TID tid in new[] { TID.TID_BUILDING_GOLD_MINE, TID.TID_BUILDING_FOOD_COLLECTOR })
        {
            Village.PressShopCell("Resource", tid);
            BattleMapGameEntity placed = Singleton<BuildingManager>.Instance.getCurrentBuilding();
            if (tid == TID.TID_BUILDING_FOOD_COLLECTOR)
            {
                Assert.False(placed.getController().canBuild());
                Village.Drag(placed, new Vector2(-3.6f, 4.3f), () => assertCellsShown(placed));
            }
            Assert.True(placed.getController().canBuild());
            Village.Press("GUIManager/Construction/ConstructionAcceptSprite");
        }
        Assert.Equal(count + 2, run.Buildings().Count);
        Assert.Equal(food - 150, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(gold - 150, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(0, resources().getCurrentValue(EResource.BUILDER));

        // A third job with both builders busy: the builder-busy dialog.
        Village.Tap(building(run, TID.TID_BUILDING_GOLD_STORAGE));
        Village.Press(Buttons + "UPGRADE");
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        Assert.Equal("All builders are busy", GameObject.Find(Confirmation + "/Dialog/Header/Text/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        Village.Press(Confirmation + "/Dialog/CancelButton");

        // The new mine is built in its ten seconds; the town hall's upgrade then wants more gold than there is: buy it or close.
        Host.RunFrames(40, 1f / 3f);
        Assert.Equal(2, run.Buildings().Count(b => b.getCommonModel().getTID() == TID.TID_BUILDING_GOLD_MINE && !b.getController().isCreating()));
        Village.Tap(building(run, TID.TID_BUILDING_TOWN_HALL));
        Village.Press(Buttons + "UPGRADE");
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        Assert.Equal("Not enough GOLD", GameObject.Find(Confirmation + "/Dialog/Header/Text/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        Village.Press(Confirmation + "/Dialog/Header/CloseButton");
        Assert.False(Village.Shown(Confirmation));
        Assert.False(building(run, TID.TID_BUILDING_TOWN_HALL).getController().isUpgrading());
        Assert.Equal(gold - 150, resources().getCurrentValue(EResource.GOLD));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        Assert.Equal(count + 2, run.Buildings().Count);
        Assert.Equal(food - 150, resources().getCurrentValue(EResource.FOOD));
    }

    [Fact]
    public void ABuildingDraggedToAFreeCellAndAnObstacleClearedAreKept()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Building mine = building(run, TID.TID_BUILDING_GOLD_MINE);
        Point from = mine.getCell();

        Village.Tap(mine);
        Village.Drag(mine, new Vector2(-3f, -3f), () => assertCellsShown(mine));
        Point to = mine.getCell();
        Assert.NotEqual(from, to);

        BattleMapGameEntity tree = BattleMapGameEntity.getAllEntities().First(e => e.getCommonModel().getTID() == TID.TID_ENV_TREE_BIG);
        int gold = resources().getCurrentValue(EResource.GOLD);
        Village.Tap(tree);
        Village.Press(Buttons + "REMOVE");
        Assert.True(tree.getController().isRemoving());
        Assert.Equal(gold - 100, resources().getCurrentValue(EResource.GOLD));
        Host.RunFrames(70, 1f / 3f);
        Assert.DoesNotContain(BattleMapGameEntity.getAllEntities(), e => e.getCommonModel().getTID() == TID.TID_ENV_TREE_BIG);
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        Assert.Equal(to, building(run, TID.TID_BUILDING_GOLD_MINE).getCell());
        Assert.DoesNotContain(BattleMapGameEntity.getAllEntities(), e => e.getCommonModel().getTID() == TID.TID_ENV_TREE_BIG);
        Assert.Equal(gold - 100, resources().getCurrentValue(EResource.GOLD));
    }
}
