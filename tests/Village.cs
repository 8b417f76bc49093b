using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game started to the village against the server stand-in, as the host starts it; for the tests of the village's jobs.
public static class Village
{
    public static readonly int Port = StartServer();

    // What the game logged above plain messages since the last Village.Start (a CMDCheck mismatch logs "Check failed for …").
    public static readonly System.Collections.Generic.List<string> Warnings = new System.Collections.Generic.List<string>();

    // An explicit static constructor, so that the server is started before any member is used, Start() included.
    static Village()
    {
    }

    static int StartServer()
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type != LogType.Log && !message.StartsWith("CSV table not found"))
            {
                lock (Warnings)
                {
                    Warnings.Add(type + ": " + message);
                }
            }
        };
        int port = GameServer.Server.Start(0, null);
        StartRun.PointAtServer(GameServer.Server.Address);
        return port;
    }

    public static string TempDataDir()
    {
        return Path.Combine(Path.GetTempPath(), "village-test-" + Guid.NewGuid().ToString("N"));
    }

    // Starts new players until one's village has room beside it for the next new one (new villages stand in rows of twenty, the next
    // one six cells east): his data folder, for his later starts.
    public static string StartNeighbour()
    {
        string dataDir;
        do
        {
            dataDir = TempDataDir();
            Start(dataDir);
        }
        while (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell().x >= 680 + 6 * 19);
        return dataDir;
    }

    // Signs up a new player (or, with the data folder of an earlier start, logs him in) and runs the start until the village is shown:
    // a player past the tutorial, as the game records it in his prefs (TUTURIAL_STEPS at its last step), so the start skips it.
    public static StartRun Start(string dataDir = null)
    {
        var run = new StartRun(dataDir ?? TempDataDir());
        // (What the last run's objects logged as they went with it is not this start's.)
        Warnings.Clear();
        SaveSys.setString("TUTURIAL_STEPS", ((int)TutorialDirector.State.Finish).ToString());
        Assert.True(run.Run(1500), string.Join("\n", run.Lines));
        Assert.False(run.Failed, string.Join("\n", run.Lines));
        return run;
    }

    // A finger down and up on the screen point under the entity's centre, as TouchController reads the touches.
    public static void Tap(BattleMapGameEntity entity)
    {
        TapAt(entity.getCenter());
    }

    // A finger down and up on the screen point over a world point.
    public static void TapAt(Vector2 world)
    {
        drag(world, Vector2.zero);
    }

    // A finger down on the entity, moved by the given world distance, and up; whileHeld looks at the screen before the finger is lifted.
    public static void Drag(BattleMapGameEntity entity, Vector2 by, Action whileHeld = null)
    {
        drag(entity.getCenter(), by, whileHeld);
    }

    // A finger down on the screen point over a world point, moved by the given world distance, and up (on the maps, the view pans).
    public static void DragAt(Vector2 world, Vector2 by)
    {
        drag(world, by);
    }

    static void drag(Vector2 world, Vector2 by, Action whileHeld = null)
    {
        Vector3 from = Camera.main.WorldToScreenPoint(world);
        Vector3 to = Camera.main.WorldToScreenPoint(world + by);
        touch(from, TouchPhase.Began);
        for (int i = 1; by != Vector2.zero && i <= 5; i++)
        {
            touch(Vector3.Lerp(from, to, i / 5f), TouchPhase.Moved);
        }
        whileHeld?.Invoke();
        touch(to, TouchPhase.Ended);
        Input.SetTouches();
        Host.RunFrames(10, StartRun.FrameTime);
    }

    static void touch(Vector3 at, TouchPhase phase)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
        Host.RunFrames(1, StartRun.FrameTime);
    }

    // Frames of a player who stays: after three idle minutes the game asks "are you there?" (GameClientStatus), and he answers it.
    public static void RunFrames(int frames, float frameTime)
    {
        string question = TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_TITLE_TEXT);
        for (int i = 0; i < frames; i++)
        {
            Host.RunFrames(1, frameTime);
            ModalPanel modal = Singleton<ModalPanel>.Instance;
            if (modal != null && modal.isOpen() && modal.titleText.text == question)
            {
                modal.yesButton.onClick.Invoke();
            }
        }
    }

    // The texts of the game's alert messages on screen.
    public static string[] Messages()
    {
        return GameObject.Find("BothGUIManager/AlertMessages").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToArray();
    }

    public static bool ChecksFailed()
    {
        lock (Warnings)
        {
            return Warnings.Any(w => w.Contains("Check failed"));
        }
    }

    // The button at that path, shown and pressed; then the frames of its dialog's fade.
    // The shop opened at its category and the cell of the TID pressed (its button buys it, or places the building to build).
    public static void PressShopCell(string category, TID tid)
    {
        Singleton<GUIManager>.Instance.showShop(category);
        Host.RunFrames(30, StartRun.FrameTime);
        GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").GetComponentsInChildren<GUIShopElement>().First(e => e.getData().getTID() == tid).GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    public static void Press(string button)
    {
        GameObject go = GameObject.Find(button);
        Assert.True(go != null && go.activeInHierarchy, button + " is not shown");
        go.GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(10, StartRun.FrameTime);
    }

    public static bool Shown(string name)
    {
        GameObject go = GameObject.Find(name);
        return go != null && go.activeInHierarchy;
    }
}
