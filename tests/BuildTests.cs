using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Building in the village: an upgrade started as the upgrade dialog's button starts it (BuildingManager.checkUpgradeEntity).
public class BuildTests
{
    static BuildTests()
    {
        Assert.True(Village.Port > 0);
    }

    [Fact]
    public void UpgradingTheTownHallPaysTakesABuilderAndEndsAtLevelTwo()
    {
        StartRun run = Village.Start();
        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        Building townHall = run.Buildings().First(b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
        int cost = townHall.getCommonModel().getUpgradeCost();
        int gold = rm.getCurrentValue(EResource.GOLD);
        int builders = rm.getCurrentValue(EResource.BUILDER);

        Assert.True(Singleton<BuildingManager>.Instance.checkUpgradeEntity(townHall));

        Assert.True(townHall.getController().isUpgrading());
        Assert.Equal(gold - cost, rm.getCurrentValue(EResource.GOLD));
        Assert.Equal(builders - 1, rm.getCurrentValue(EResource.BUILDER));
        Assert.Equal(1, townHall.getCommonModel().getLevel());

        // Five minutes of game time (level 2's build time), frames of a third of a second.
        Assert.True(Host.RunUntil(() => !townHall.getController().isUpgrading(), 1200, 1f / 3f));

        Assert.Equal(2, townHall.getCommonModel().getLevel());
        Assert.Equal(2, Singleton<BuildingManager>.Instance.getMainBaseLevel());
        Assert.Equal(builders, rm.getCurrentValue(EResource.BUILDER));
        Assert.Equal(gold - cost, rm.getCurrentValue(EResource.GOLD));
    }

    [Fact]
    public void ASecondGoldMinePlacedFromTheShopIsPaidBuiltByABuilderAndLimitedByTheTownHall()
    {
        StartRun run = Village.Start();
        ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        BuildingManager bm = Singleton<BuildingManager>.Instance;
        BuildingModel model = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_GOLD_MINE, 1);
        int count = run.Buildings().Count;
        int food = rm.getCurrentValue(EResource.FOOD);
        int builders = rm.getCurrentValue(EResource.BUILDER);

        // The shop's cell puts the mine at a free cell; the construction HUD's accept pays it and sends a builder.
        clickShopCell("Resource", TID.TID_BUILDING_GOLD_MINE);
        BattleMapGameEntity mine = bm.getCurrentBuilding();
        Assert.True(mine.getController().isPreCreating());
        Assert.True(mine.getController().canBuild());
        GameObject.Find("GUIManager/Construction/ConstructionAcceptSprite").GetComponent<Button>().onClick.Invoke();

        Assert.Equal(count + 1, run.Buildings().Count);
        Assert.Contains(mine, run.Buildings());
        Assert.True(mine.getController().isCreating());
        Assert.Equal(food - model.BuildCost, rm.getCurrentValue(EResource.FOOD));
        Assert.Equal(builders - 1, rm.getCurrentValue(EResource.BUILDER));
        Assert.Equal(2, bm.getAmountBuilt(TID.TID_BUILDING_GOLD_MINE));

        // Its build time (ten seconds), frames of a third of a second.
        Assert.True(Host.RunUntil(() => !mine.getController().isUpgrading(), 90, 1f / 3f));
        Assert.False(mine.getController().isCreating());
        Assert.Equal(1, mine.getCommonModel().getLevel());
        Assert.Equal(2, run.Buildings().Count(b => b.getCommonModel().getTID() == TID.TID_BUILDING_GOLD_MINE));
        Assert.Equal(builders, rm.getCurrentValue(EResource.BUILDER));
        Assert.Equal(food - model.BuildCost, rm.getCurrentValue(EResource.FOOD));

        // Town hall level 1 allows two gold mines: a third is not placed.
        Singleton<GUIManager>.Instance.closeAllGUI();
        clickShopCell("Resource", TID.TID_BUILDING_GOLD_MINE);
        Assert.Null(bm.getCurrentBuilding());
        Assert.Equal(count + 1, run.Buildings().Count);
    }

    // The shop button opens the category; the building's cell is clicked.
    static void clickShopCell(string category, TID tid)
    {
        Singleton<GUIManager>.Instance.showShop(category);
        Host.RunFrames(30, StartRun.FrameTime);
        Transform list = GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").transform;
        list.GetComponentsInChildren<GUIShopElement>().First(e => e.getData().getTID() == tid).click();
        Host.RunFrames(30, StartRun.FrameTime);
    }
}
