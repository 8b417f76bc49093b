using System.Linq;
using UnityEngine;
using Xunit;

// Production of the village's collectors over the game's time, and collecting by a tap on the collector's signal.
public class CollectTests : System.IDisposable
{
    // Unity's longest frame (1/3 s) at 15 times the speed, as the game's debug TimeScale sets it: five game seconds a frame,
    // so the collectors make under one unit a frame (200 an hour), as BuildingResource.update counts them.
    const float Frame = 1f / 3f;
    const float Speed = 15f;
    const int FramesPerHour = 3600 / 5;

    // Village.Port starts the server stand-in (a static field: read it before Village.Start).
    static StartRun start()
    {
        Assert.True(Village.Port > 0);
        StartRun run = Village.Start();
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

    // The player taps the signal over the collector: shown and clickable, it runs its click (BuildingFactory's listener selects the building).
    // The click is the button's onClick: UIButton's double-click guard keeps a static server time, which the sped clock would leave hours ahead for later tests.
    static void tapSignal(BuildingResource building)
    {
        UIButton signal = building.transform.Search("CollectorSignalSprite").GetComponent<UIButton>();
        Assert.True(signal.IsActive() && signal.IsInteractable(), "the collector's signal is not shown");
        signal.onClick.Invoke();
        Time.timeScale = 1f;
        Host.PaceInRealTime = true;
        Host.RunFrames(10, StartRun.FrameTime);
        Host.PaceInRealTime = false;
        Time.timeScale = Speed;
    }

    [Fact]
    public void GoldMineProducesAndTappingItsSignalMovesTheGoldToThePlayer()
    {
        StartRun run = start();
        BuildingResource mine = collector(run, TID.TID_BUILDING_GOLD_MINE);
        int before = mine.getCollector().getAmount();

        Host.RunFrames(FramesPerHour, Frame);

        int produced = mine.getCollector().getAmount();
        Assert.InRange(produced - before, 195, 200);
        int gold = resources().getCurrentValue(EResource.GOLD);
        Assert.True(gold + produced <= resources().getMaxValue(EResource.GOLD));

        tapSignal(mine);

        Assert.Equal(gold + produced, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(0, mine.getCollector().getAmount());
    }

    [Fact]
    public void CollectingIntoAFullStorageLeavesTheRestInTheCollector()
    {
        StartRun run = start();
        BuildingResource farm = collector(run, TID.TID_BUILDING_FOOD_COLLECTOR);
        int max = resources().getMaxValue(EResource.FOOD);

        Host.RunFrames(FramesPerHour * 5 / 4, Frame);
        tapSignal(farm);
        int food = resources().getCurrentValue(EResource.FOOD);
        Assert.True(food < max);

        Host.RunFrames(FramesPerHour * 3, Frame);
        Assert.True(farm.getCollector().isFull());
        int produced = farm.getCollector().getAmount();
        Assert.True(food + produced > max);

        tapSignal(farm);

        Assert.Equal(max, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(produced - (max - food), farm.getCollector().getAmount());
    }
}
