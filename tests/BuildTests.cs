using System.Linq;
using UnityEngine;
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
}
