using System;
using UnityEngine;
using UnityEngine.UI;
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
        GUIManager gui = buildGUIManager();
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

    // The village's GUI manager as the scene holds it, with the pools' prefabs and the shared building GUI its Awake sets up.
    static GUIManager buildGUIManager()
    {
        GameObject both = new GameObject("BothGUIManager");
        new GameObject("PoolsContainer").transform.SetParent(both.transform, false);
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject go = new GameObject("GUIManager");
        go.SetActive(false);
        GUIManager gui = go.AddComponent<GUIManager>();
        gui._prefabInventoryItem = child("InventoryItem", prefabs);
        gui._prefabInventoryItemActive = child("InventoryItemActive", prefabs);
        gui._prefabRouletteInventoryItem = child("RouletteInventoryItem", prefabs);
        gui._prefabChatMessage = child("ChatMessage", prefabs);
        gui._prefabShopBuildingElemnt = child("ShopBuilding", prefabs).AddComponent<GUIShopBuildingElement>();
        gui._prefabShopResourceElemnt = child("ShopResource", prefabs).AddComponent<GUIShopResourceElement>();
        gui._prefabShopBillingElemnt = child("ShopBilling", prefabs).AddComponent<GUIShopBillingElement>();
        gui._prefabShopShieldElemnt = child("ShopShield", prefabs).AddComponent<GUIShopShieldElement>();
        gui._prefabChatPositionButtonElement = child("ChatPositionButton", prefabs).AddComponent<GUIChatPositionButton>();
        gui._sharedBuildingArrow = child("MoveArrow", go).AddComponent<MoveArrowParent>();
        gui._sharedBuildingArrow.fourArrows = new BHUDMoveArrow[0];
        GameObject construction = child("Construction", go);
        child("ConstructionAcceptSprite", construction).AddComponent<Button>();
        child("ConstructionDeclineSprite", construction).AddComponent<Button>();
        gui._sharedConstructionButtons = construction.AddComponent<BHUDConstruction>();
        gui._sharedUpgradeBar = new BHUDUpgradeBarParent[0];
        gui._sharedRemoveBar = new BHUDRemoveBarParent[0];
        gui._sharedBHUDNameText = new BHUDNameParent[0];
        gui._sharedBHUDLevelText = new BHUDLevelParent[0];
        go.SetActive(true);
        return gui;
    }

    static GameObject child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
