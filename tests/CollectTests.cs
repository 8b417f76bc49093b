using System.Linq;
using UnityEngine;
using Xunit;

// Production of the village's collectors over the game's time, and collecting by a tap on the collector, as the player does it.
public class CollectTests : System.IDisposable
{
    // Unity's longest frame (1/3 s) at 15 times the speed, as the game's debug TimeScale sets it: five game seconds a frame,
    // so the collectors make under one unit a frame (200 an hour), as BuildingResource.update counts them.
    const float Frame = 1f / 3f;
    const float Speed = 15f;
    const int FramesPerHour = 3600 / 5;

    // Village.Port starts the server stand-in (a static field: read it before Village.Start).
    static StartRun start(string data)
    {
        Assert.True(Village.Port > 0);
        StartRun run = Village.Start(data);
        Time.timeScale = Speed;
        return run;
    }

    public void Dispose()
    {
        Time.timeScale = 1f;
    }

    static BuildingResource collector(StartRun run, TID tid)
    {
        return (BuildingResource)run.Buildings().Single(b => b.getCommonModel().getTID() == tid);
    }

    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    [Fact]
    public void AGoldMineTappedAfterAnHourGivesItsGoldToThePlayerAndTheServerKeepsIt()
    {
        string data = Village.TempDataDir();
        StartRun run = start(data);
        BuildingResource mine = collector(run, TID.TID_BUILDING_GOLD_MINE);
        int before = mine.getCollector().getAmount();

        Village.RunFrames(FramesPerHour, Frame);

        int produced = mine.getCollector().getAmount();
        Assert.InRange(produced - before, 195, 200);
        int gold = resources().getCurrentValue(EResource.GOLD);
        Village.Tap(mine);

        Assert.Equal(gold + produced, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(0, mine.getCollector().getAmount());

        start(data);
        Assert.InRange(resources().getCurrentValue(EResource.GOLD), gold + produced - 1, gold + produced + 1);
    }

    [Fact]
    public void AFullStorageLeavesTheRestInTheCollectorAndTellsThePlayer()
    {
        StartRun run = start(null);
        BuildingResource farm = collector(run, TID.TID_BUILDING_FOOD_COLLECTOR);
        int max = resources().getMaxValue(EResource.FOOD);

        Village.RunFrames(FramesPerHour * 5 / 4, Frame);
        Village.Tap(farm);
        int food = resources().getCurrentValue(EResource.FOOD);
        Assert.True(food < max);

        Village.RunFrames(FramesPerHour * 3, Frame);
        Assert.True(farm.getCollector().isFull());
        int produced = farm.getCollector().getAmount();
        Assert.True(food + produced > max);

        Village.Tap(farm);
        Assert.Equal(max, resources().getCurrentValue(EResource.FOOD));
        int rest = produced - (max - food);
        Assert.Equal(rest, farm.getCollector().getAmount());

        Village.Tap(farm);
        Assert.Contains("Your storage is full", Village.Messages());
        Assert.Equal(rest, farm.getCollector().getAmount());
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));
    }
}
