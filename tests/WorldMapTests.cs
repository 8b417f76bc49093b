using System;
using UnityEngine;
using Xunit;

// The world map, opened from the village with the GUI's map button and left with its home button.
public class WorldMapTests
{
    [Fact]
    public void MapButtonShowsThePlayersNodeAndHomeButtonReturnsToTheVillage()
    {
        // Touching Village.Port starts the shared server stand-in.
        Assert.True(Village.Port > 0);
        StartRun run = Village.Start();
        GUIManager gui = Singleton<GUIManager>.Instance;
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Player.PlayerInfo info = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        Point cell = info.getMapCell();
        Func<BigMapGraphNode> playersNode = () => Singleton<BigMap>.Instance.getGraph().getNode(cell);

        gui.clickInMapButton();
        Host.PaceInRealTime = true;
        bool shown = Host.RunUntil(() => scenes.isBigMapScene() && playersNode() != null, 900, StartRun.FrameTime);
        Host.PaceInRealTime = false;

        Assert.True(shown, string.Join("\n", run.Lines));
        Assert.False(scenes.isVillage());
        Assert.True(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.Equal(info.getPlayerID(), playersNode().getBigMapNodeInfo().ID);

        gui.clickInHomekbutton();
        Assert.True(Host.RunUntil(() => scenes.isVillage() && !scenes.isLoadingScene(), 600, StartRun.FrameTime));
        Assert.False(scenes.isBigMapScene());
        Assert.False(Singleton<BigMap>.Instance.bigMapOpen);
        Assert.Null(playersNode());
        Assert.Contains(run.Buildings(), b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
    }
}
