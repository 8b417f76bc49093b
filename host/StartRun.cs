// Stand-in for the Unity player running the game's start: data folder, scenes, player loop, and what the player sees.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarnoVik.Loading;
using UnityEngine;

public class StartRun
{
    public const float FrameTime = 1f / 30f;

    public readonly List<string> Lines = new List<string>();
    public readonly List<Task> Tasks = new List<Task>();
    public StartGameFlow Flow;
    public int Frames;

    // The start ended: every task done (or one failed and the game stopped the flow).
    public bool Ended
    {
        get { return Flow != null && Frames > 0 && !Flow.enabled; }
    }

    public bool Failed
    {
        get { return Tasks.Any(t => t.isFail()); }
    }

    public static string DefaultDataDir
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garnovik-host"); }
    }

    // GAME_SERVER must be set before any game type is touched (GameClient.SERVER is read once).
    public static void PointAtServer(string address)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", address);
    }

    public static string FreeLoopbackAddress()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return "127.0.0.1:" + port;
    }

    // The server in this process and the game share one world's time, the frames the host runs (Host.Clock); the game takes the
    // server's time once as it starts, to the second, and the server keeps to the game's reading of it from then on.
    static double clockLag;

    public StartRun(string dataDir)
    {
        // A new start in this process is a new run of the app: the last one quits (its objects go without their scene's teardown work).
        Host.SendApplicationQuit();
        Host.Reset();
        GameApplication.quitting = false;
        GameServer.World.Clock = () => Host.Clock - clockLag;
        // What the game's own reload clears (StartGameFlow.clearAndReload), for a second start in the same process.
        BattleController.BATTLE_STARTED = false;
        BattleMapGameEntity.resetListeners();
        PoolSystem.clear();
        AdminID.resetNextValidID();
        // What a fresh app starts with: the GUI pools are made anew from the village scene's prefabs, and no button was clicked yet.
        PoolSystem.guiInventoryItemPrefabPool = PoolSystem.guiInventoryActiveItemPrefabPool = PoolSystem.guiRouletteInventoryItemPrefabPool = null;
        PoolSystem.guiMessagesPrefabPool = PoolSystem.guiChatMessagesPrefabPool = PoolSystem.guiGUIChatPosButtonPrefabPool = null;
        PoolSystem.guiGUIShopBuildingPrefabPool = PoolSystem.guiGUIShopResourcePrefabPool = null;
        PoolSystem.guiGUIShopBillingPrefabPool = PoolSystem.guiGUIShopShieldPrefabPool = null;
        typeof(UIButton).GetField("doubleClickTimer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0.0);
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        UnityEngine.SceneManagement.SceneManager.ScenesInBuild = StartScenes.Names.ToList();
        UnityEngine.SceneManagement.SceneManager.SceneBuilder = name =>
        {
            StartScenes.Build(name);
            if (name == StartScenes.FirstScene)
            {
                watch(UnityEngine.Object.FindObjectOfType<StartGameFlow>());
            }
        };
    }

    void watch(StartGameFlow flow)
    {
        Flow = flow;
        flow.OnTaskStarted += t =>
        {
            Tasks.Add(t);
            Lines.Add("task started:   " + t.id);
        };
        flow.OnTaskCompleted += t => Lines.Add("task completed: " + t.id);
    }

    // Loads the first scene and runs frames until the start ends or maxFrames pass; true if it ended.
    public bool Run(int maxFrames)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(StartScenes.FirstScene);
        Host.PaceInRealTime = true;
        while (Frames < maxFrames && !Ended)
        {
            Host.RunFrames(1, FrameTime);
            Frames++;
        }
        Host.PaceInRealTime = false;
        if (Ended && !Failed)
        {
            clockLag = Host.Clock - SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
        }
        foreach (Task t in Tasks.Where(t => t.isFail()))
        {
            Lines.Add("task failed:    " + t.id);
        }
        return Ended;
    }

    public bool ModalShown
    {
        get { return Singleton<ModalPanel>.Instance != null && Singleton<ModalPanel>.Instance.isOpen(); }
    }

    // What the player sees once the start ended.
    public void Describe()
    {
        if (!Ended)
        {
            Lines.Add("the start did not end in " + Frames + " frames");
        }
        if (ModalShown)
        {
            ModalPanel p = Singleton<ModalPanel>.Instance;
            Lines.Add("modal panel: [" + p.titleText.text + "] " + p.bodyText.text + " <" + p.yesText.text + ">");
        }
        var loaded = new List<string>();
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
        {
            loaded.Add(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
        }
        Lines.Add("scenes loaded: " + string.Join(", ", loaded));
        SceneManager sm = Singleton<SceneManager>.Instance;
        if (sm != null && sm.getCurScene() != null && !Failed)
        {
            Lines.Add("scene shown: " + sm.getCurScene().getTID() + (sm.isVillage() ? " (village)" : ""));
        }
        Player player = Singleton<DataPersistent>.Instance != null ? Singleton<DataPersistent>.Instance.getMainPlayer() : null;
        if (player == null)
        {
            return;
        }
        Player.PlayerInfo info = player.getPlayerInfo();
        Lines.Add("player: " + info.getPlayerName() + " (id " + info.getPlayerID() + "), level " + info.getPlayerLevel() + ", cell " + info.getMapCell());
        ResourceManager rm = player.getResourceM();
        if (rm != null)
        {
            Lines.Add("resources: " + string.Join(", ", rm.getAllCurrentValues().Select(p => p.Key + " " + p.Value + "/" + rm.getMaxValue(p.Key))));
        }
        foreach (Building b in Buildings())
        {
            Lines.Add("  building " + b.getCommonModel().getTID() + " level " + b.getCommonModel().getLevel() + " at " + b.getCell());
        }
    }

    public IList<Building> Buildings()
    {
        BattleMap map = Singleton<BattleMap>.Instance;
        return map == null ? new List<Building>() : map.getAllBuidings();
    }
}
