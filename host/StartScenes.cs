// Stand-in for the Unity scenes of the game (Z.LogoScene, LoadingScene, StartScene, BattleMapScene, BigMapScene, VillageScene): their root objects in plainest form.
using System;
using GarnoVik.Game;
using GarnoVik.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class StartScenes
{
    public const string FirstScene = "Z.LogoScene";

    public static readonly string[] Names = { FirstScene, "LoadingScene", "StartScene", "BattleMapScene", "BigMapScene", "VillageScene", "TutorialScene", "QuestGuyScene" };

    public static void Build(string scene)
    {
        switch (scene)
        {
            case FirstScene:
                buildLogoScene();
                break;
            case "LoadingScene":
                obj("LoadingScreen", null);
                break;
            case "StartScene":
                obj("StartObjects", null);
                VillageGUI.BuildShared();
                break;
            case "BattleMapScene":
                buildBattleMapScene();
                break;
            case "BigMapScene":
                buildBigMapScene();
                break;
            case "VillageScene":
                buildVillageScene();
                break;
            default:
                obj(scene + "Objects", null);
                break;
        }
        VillageGUI.BuildFeatures(scene);
    }

    static void buildLogoScene()
    {
        CamLimit limits = obj("Limits", null, typeof(CamLimit)).GetComponent<CamLimit>();
        limits._limitBotLeft = new Vector2(-30f, -10f);
        limits._limitTopRight = new Vector2(30f, 40f);
        GameObject touch = obj("TouchController", null, typeof(TouchController));
        touchDelegate(obj("TouchOnGUI", touch, typeof(TouchOnGUI)), TouchController.Priority.GUI);
        touchDelegate(obj("TouchOnBattleMapEntity", touch, typeof(TouchOnBattleMapEntity)), TouchController.Priority.BUILDING);
        touchDelegate(obj("TouchOnBigMap", touch, typeof(TouchOnBigMap)), TouchController.Priority.MAP);
        obj("Pools", null);
        GameObject camera = obj("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        // The camera's inspector values: orthographic sizes between which the player zooms (village, world map), and how far a finger moves before the view pans.
        TouchCameraInertiaTest cameraTouch = camera.AddComponent<TouchCameraInertiaTest>();
        touchDelegate(camera, TouchController.Priority.CAMERA);
        cameraTouch._minZoomVillage = 12f;
        cameraTouch._minZoomBigMap = 12f;
        cameraTouch._maxZoom = 4f;
        cameraTouch._zoomMod = 1f;
        cameraTouch._sensibilityMovement = 0.05f;
        cameraTouch._timeToDetectTouchInVillage = cameraTouch._timeToDetectTouchInBattle = 0.1f;
        cameraTouch._distanceToDetechTouchInVillage = cameraTouch._distanceToDetechTouchInBattle = 0.3f;
        touch.GetComponent<TouchController>()._cameraObject = cameraTouch;
        GameObject eventSystem = obj("EventSystem", null, typeof(EventSystem));

        obj("GarnoVikGameClientStatus", null, typeof(GameClientStatus));
        obj("GarnoVikGameClient", null, typeof(GameClient));
        obj("GarnoVikGameSocketIOClient", null, typeof(GameClientSocket));

        obj("Managers", null, typeof(GlobalTimePlanner), typeof(EntityManager), typeof(MessageDispatcher), typeof(DataPersistent),
            typeof(SceneManager), typeof(GameInfo), typeof(GoogleSDKManager), typeof(Cocos2D.CCActionManager), typeof(BattleBatchUpdate),
            typeof(AudioManager), typeof(DebugConstants), typeof(JSONManager), typeof(Requirements), typeof(BuildingManager),
            typeof(UnitProductionManager), typeof(LoadPoolsAsync), typeof(GameApplication));

        CloudsController clouds = obj("CloudsController", null, typeof(CloudsController)).GetComponent<CloudsController>();
        clouds._left = obj("Left", clouds.gameObject).transform;
        clouds._right = obj("Right", clouds.gameObject).transform;
        clouds._timeToRemove = 1f;
        clouds._limitX = 10f;
        GameObject transition = obj("SceneTransition", null, typeof(ScenesTransition));
        obj("LoadingImage", transition, typeof(LoadingImg));

        buildModalPanel();

        GameObject flowGo = obj("StartGameFlow", null);
        StartGameFlow flow = flowGo.AddComponent<StartGameFlow>();
        flow.eventSystemGo = eventSystem;
        flow.logoAndLoadingScreenCamera = obj("LogoAndLoadingScreenCamera", null, typeof(Camera));
    }

    static void buildModalPanel()
    {
        GameObject canvas = obj("ModalCanvas", null, typeof(Canvas));
        ModalPanel panel = canvas.AddComponent<ModalPanel>();
        panel.modalPanelObject = obj("ModalPanel", canvas);
        panel.titleText = obj("Title", panel.modalPanelObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        panel.bodyText = obj("Body", panel.modalPanelObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        GameObject yes = obj("YesButton", panel.modalPanelObject, typeof(Button));
        panel.yesButton = yes.GetComponent<Button>();
        panel.yesText = obj("Text", yes, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        GameObject no = obj("NoButton", panel.modalPanelObject, typeof(Button));
        panel.noButton = no.GetComponent<Button>();
        panel.noText = obj("Text", no, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        panel.modalPanelObject.SetActive(false);
    }

    static void buildBattleMapScene()
    {
        GameObject root = obj("BattleMap", null);
        obj("BuildingTargetCrossPool", root);
        obj("BuildingPoolUtils", root);
        obj("SpawnProtectionArea", root, typeof(SpawnProtectionArea));
        GameObject pools = obj("Pools", obj("SwapActive", root));
        foreach (string pool in new[] { "UnitsPool", "EnvPool", "SpellsPool", "TrapsPool", "ProjectilesPool", "BuildingsPool", "FloatingElementPool" })
        {
            obj(pool, pools);
        }
        BattleMap map = root.AddComponent<BattleMap>();
        map.grids = new[]
        {
            obj("Grid1", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(),
            obj("Grid2", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()
        };
    }

    static void buildBigMapScene()
    {
        GameObject root = obj("BigMap", null, typeof(BigMap));
        obj("BigMapGraphics", root);
        obj("MovableItemsContainer", obj("WorldGUI", null));
        GameObject nodes = obj("BigMapNodes", root);
        for (int i = 0; i < 4; i++)
        {
            // BigMapNodeFactory spreads the nodes over these children.
            obj("Nodes" + i, nodes);
        }
    }

    static void buildVillageScene()
    {
        obj("VillageObjects", null);
        VillageGUI.Build();
        GameObject marchButtons = obj("GUIMarchButtonsDispatcher", null, typeof(GUIMarchButtonsDispatcher));
        obj("BtnsContainer", marchButtons);
        obj("BottomLeft", marchButtons);
        obj("TopRight", marchButtons);
    }

    static void touchDelegate(GameObject go, TouchController.Priority priority)
    {
        TouchDelegate touch = go.GetComponent<TouchDelegate>();
        touch._always = true;
        touch._priority = priority;
    }

    // A GameObject with the given components, under parent (or at the scene's root).
    internal static GameObject obj(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }
}
