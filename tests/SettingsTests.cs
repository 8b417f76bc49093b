using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings dialog from the village's settings button, and the game's debug tools: DebugInput's keys and the IMGUI debug menu.
public class SettingsTests
{
    static SettingsTests()
    {
        Assert.True(Village.Port > 0);
    }

    readonly List<string> errors = new List<string>();

    public SettingsTests()
    {
        Application.logMessageReceived += (m, st, t) =>
        {
            if (t != LogType.Log && !m.StartsWith("CSV table not found"))
            {
                errors.Add(t + ": " + m + " " + string.Join(" | ", (st ?? "").Split('\n').Take(3)));
            }
        };
    }

    // A start in the data folder; what the previous start's objects log as they are torn down is not this start's.
    StartRun start(string dir)
    {
        var run = new StartRun(dir);
        errors.Clear();
        Assert.True(run.Run(1500) && !run.Failed, string.Join("\n", run.Lines));
        return run;
    }

    static GUISettings openSettings()
    {
        GameObject.Find("SettingsButton").GetComponent<Button>().onClick.Invoke();
        return Object.FindObjectOfType<GUISettings>();
    }

    static Transform child(GUISettings settings, string path)
    {
        return settings.transform.Find("Dialog/Content/" + path);
    }

    static string label(GUISettings settings, string path)
    {
        return child(settings, path).GetComponentInChildren<TextMeshProUGUI>().text;
    }

    static void click(GUISettings settings, string path)
    {
        child(settings, path).GetComponent<Button>().onClick.Invoke();
    }

    static void key(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetKey(key, false);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    static void press(string text)
    {
        GUI.Press(text);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    static bool runPaced(System.Func<bool> done)
    {
        Host.PaceInRealTime = true;
        bool ok = Host.RunUntil(done, 900, StartRun.FrameTime);
        Host.PaceInRealTime = false;
        return ok;
    }

    [Fact]
    public void MusicAndNotificationsSwitchedOffStaySoAtTheNextStart()
    {
        string dir = Village.TempDataDir();
        try
        {
            start(dir);
            GUISettings settings = openSettings();
            Assert.True(settings.isVisible());
            Assert.Equal("On", label(settings, "TopButtons/Music/Button"));
            click(settings, "TopButtons/Music/Button");
            click(settings, "BotButtons/Notifications");
            Assert.Equal("Off", label(settings, "TopButtons/Music/Button"));
            Assert.Equal("Off", label(settings, "BotButtons/Notifications"));

            start(dir);
            settings = openSettings();
            Assert.Equal("Off", label(settings, "TopButtons/Music/Button"));
            Assert.Equal("On", label(settings, "TopButtons/SoundEffect/Button"));
            Assert.Equal("Off", label(settings, "BotButtons/Notifications"));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void LanguageIsChangedGooglePlaySignsOutAndALinkOpens()
    {
        start(Village.TempDataDir());
        GUISettings settings = openSettings();

        // The language button shows the scroll of languages; one chosen asks first: cancelling keeps the language, accepting changes the texts' column.
        click(settings, "TopButtons/Language/Button");
        Assert.True(child(settings, "TopButtons/Language/Scroll").gameObject.activeSelf);
        click(settings, "TopButtons/Language/Scroll/DE");
        Object.FindObjectOfType<GUIConfirmationDialog>().clickInCancel();
        Assert.Equal(GameInfo.Language.EN, Singleton<GameInfo>.Instance.gameLanguage);
        click(settings, "TopButtons/Language/Scroll/FR");
        Object.FindObjectOfType<GUIConfirmationDialog>().clickInAccept();
        Assert.Equal(GameInfo.Language.FR, Singleton<GameInfo>.Instance.gameLanguage);
        Assert.False(child(settings, "TopButtons/Language/Scroll").gameObject.activeSelf);
        Assert.Equal(BaseModel<TextModel>.FindByName("TID_WORD_ON").FR, label(settings, "TopButtons/Music/Button"));

        // No Google account here: the sign-in fails, the button says so and the GUI takes input again.
        click(settings, "MiddleButtons/GooglePlay/Button");
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.Equal("Disconnected", label(settings, "MiddleButtons/GooglePlay/Button"));
        Assert.True(UnityEngine.EventSystems.EventSystem.current.isActiveAndEnabled);

        click(settings, "BotButtons/PrivacyPolicy");
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.Equal("http://www.gamestudio.example/#!privacy-policy/rvrrn", Application.LastOpenedUrl);
        Assert.True(UnityEngine.EventSystems.EventSystem.current.isActiveAndEnabled);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void DebugMenusTestAttackRunsABattleOnAListedMap()
    {
        start(Village.TempDataDir());
        SceneManager scenes = Singleton<SceneManager>.Instance;
        try
        {
            key(KeyCode.Y);
            Assert.True(Singleton<DebugConstants>.Instance.drawGUI);
            press("MENU");
            press("Load map");
            press("outpost");
            press("Load Map");
            Assert.True(runPaced(() => scenes.isVillage() && !scenes.isLoadingScene() && scenes.getCurSceneBattleMapName() == "outpost"));
            Assert.Equal("Outpost", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());

            press("MENU");
            press("Test Map (Ctrl+T)");
            Assert.True(runPaced(() => scenes.isAttack() && !scenes.isLoadingScene()));
            BattleMap map = Singleton<BattleMap>.Instance;
            Assert.Equal(4, map.getDefenderTeam().getBuildings().Count);
            Assert.Equal("outpost", Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());

            // The army is the debug squads': ten footmen.
            map.getAttackManager().getAttackItems().performAction(0);
            for (int i = 0; i < 10; i++)
            {
                Assert.True(map.tryToSpawnUnit(new Point(70 + i, 45)));
            }
            BattleController battle = map.getAttackManager().getBattleController();
            Assert.True(Host.RunUntil(() => battle.isBattleEnded(), 30 * 240, StartRun.FrameTime));
            Assert.True(battle.getBattleInfo().getCurPercentageDestroyed() > 0);
            // The map editor is switched off (it destroys itself in Awake), so loading a map ends in its activateAllStaff throwing.
            Assert.True(errors.All(e => e.Contains("BattleMapEditor.activateAllStaff")), string.Join("\n", errors));
        }
        finally
        {
            GUIDebugMenu.testingMap = GUIDebugMenu.debugTesting = false;
            File.Delete(Constants.BattleMaps_SAVED_DIR + "outpost.json");
        }
    }

    [Fact]
    public void ALocallySavedMapTheServerDoesNotHaveGoesBackHomeWithTheMessage()
    {
        string saved = Constants.BattleMaps_SAVED_DIR + "unsent.json";
        Directory.CreateDirectory(Constants.BattleMaps_SAVED_DIR);
        File.WriteAllText(saved, "{}");
        try
        {
            StartRun run = start(Village.TempDataDir());
            SceneManager scenes = Singleton<SceneManager>.Instance;
            int buildings = run.Buildings().Count;
            key(KeyCode.Y);
            press("MENU");
            press("Load map");
            press("unsent");
            press("Load Map");
            Host.RunFrames(2, StartRun.FrameTime);
            Assert.True(runPaced(() => !scenes.isLoadingScene()));
            Assert.True(scenes.isVillage());
            Assert.Equal(buildings, run.Buildings().Count);
            string shown = string.Join("|", Object.FindObjectOfType<GUIAlertMessageManager>().GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            Assert.Equal("Player not found", shown);
        }
        finally
        {
            GUIDebugMenu.debugTesting = false;
            File.Delete(saved);
        }
    }

    [Fact]
    public void AddResourcesAndNameKeysAreKeptByTheServer()
    {
        string dir = Village.TempDataDir();
        try
        {
            start(dir);
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gold = rm.getCurrentValue(EResource.GOLD);
            int gems = rm.getCurrentValue(EResource.GEMS);
            key(KeyCode.Z);
            Assert.Equal(gold + 100, rm.getCurrentValue(EResource.GOLD));
            key(KeyCode.C);
            Host.PaceInRealTime = true;
            Host.RunFrames(15, StartRun.FrameTime);
            Host.PaceInRealTime = false;
            Assert.Equal("Debugger", GameObject.Find("PlayerName").GetComponent<TextMeshProUGUI>().text);
            Assert.True(errors.Count == 0, string.Join("\n", errors));

            start(dir);
            Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
            Assert.Equal(gold + 100, player.getResourceM().getCurrentValue(EResource.GOLD));
            Assert.Equal(gems + 100, player.getResourceM().getCurrentValue(EResource.GEMS));
            Assert.Equal("Debugger", player.getPlayerInfo().getPlayerName());
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
