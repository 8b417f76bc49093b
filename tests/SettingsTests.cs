/*
 * These tests drive the settings dialog and the debug tools through the host's frame loop, using
 * helpers that find GUI objects by path, invoke button clicks, hold keys for a frame and press the
 * debug menu's IMGUI buttons. Tests that check what is kept start the village twice on one
 * temporary data directory and delete it in finally. Debug-menu tests reset GUIDebugMenu's static
 * flags and delete the map files they saved, so later tests start from a clean state. Most tests
 * end by asserting that the village logged no warnings, with the warnings joined as the failure
 * message.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings dialog from the village's settings button, and the game's debug tools: DebugInput's keys and the IMGUI debug menu.
public class SettingsTests
{
    /// <summary>
    /// Paths below this prefix are relative to the dialog's content, so label and click work only
    /// while the settings dialog is shown; GameObject.Find returns only active objects, and a null
    /// result throws.
    /// </summary>
    const string Content = "SettingsCanvas/GUISettings/Dialog/Content/";

    static string label(string button)
    {
        // The button's label is the first TextMeshProUGUI found under it, so a button with several
        // texts reports only that one.
        return GameObject.Find(Content + button).GetComponentInChildren<TextMeshProUGUI>().text;
    }

    static void click(string button)
    {
        // Invoking onClick directly skips the event system's raycast, so an object covering the
        // button does not stop the click.
        GameObject.Find(Content + button).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// The key is held for one frame and released for another, so the game sees a single press and
    /// the next call on the same key starts from released.
    /// </summary>
    static void key(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetKey(key, false);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    // A click on the debug menu's IMGUI button (or list entry) of that text, as its next OnGUI draws it.
    static void press(string text)
    {
        // The extra frame lets OnGUI run once, which is when the queued press meets the button
        // that carries that text.
        GUI.Press(text);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    /// <summary>
    /// Loading from the server needs frames paced in real time, for up to 900 frames; pacing is
    /// switched back off afterwards so later frames run at full speed.
    /// </summary>
    static bool runPaced(System.Func<bool> done)
    {
        Host.PaceInRealTime = true;
        bool ok = Host.RunUntil(done, 900, StartRun.FrameTime);
        Host.PaceInRealTime = false;
        return ok;
    }

    static string warnings()
    {
        // Joining the warnings with newlines gives a readable failure message when the count is
        // not zero.
        return string.Join("\n", Village.Warnings);
    }

    [Fact]
    public void MusicAndNotificationsSwitchedOffStaySoAtTheNextStart()
    {
        // One directory serves both starts, so the second start reads the settings saved by the
        // first.
        string dir = Village.TempDataDir();
        try
        {
            Village.Start(dir);
            Village.Press("SettingsCanvas/SettingsButton");
            Assert.True(Village.Shown("SettingsCanvas/GUISettings"));
            Assert.Equal("On", label("TopButtons/Music/Button"));
            click("TopButtons/Music/Button");
            click("BotButtons/Notifications");
            Assert.Equal("Off", label("TopButtons/Music/Button"));
            Assert.Equal("Off", label("BotButtons/Notifications"));

            // On the second start, SoundEffect was never pressed and still reads On, which shows
            // that only the two switched settings changed.
            Village.Start(dir);
            Village.Press("SettingsCanvas/SettingsButton");
            Assert.Equal("Off", label("TopButtons/Music/Button"));
            Assert.Equal("On", label("TopButtons/SoundEffect/Button"));
            Assert.Equal("Off", label("BotButtons/Notifications"));
            Assert.True(Village.Warnings.Count == 0, warnings());
        }
        finally
        {
            // The delete is recursive, because the game writes files into the directory.
            Directory.Delete(dir, true);
        }
    }

    // A row's text in that language's column of TextModel.csv.
    static string text(GameInfo.Language language, TID tid)
    {
        // Reflection reads the field named after the enum value, for example FR, from the row
        // whose name is the TID's name; a language with no such field makes GetField return null
        // and the call throw.
        return (string)typeof(TextModel).GetField(language.ToString()).GetValue(BaseModel<TextModel>.FindByName(tid.ToString()));
    }

    static string shown(string name)
    {
        // Unlike label, this reads the TextMeshProUGUI on the named object itself, not on one of
        // its children.
        return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void LanguageIsChangedGooglePlaySignsOutAndALinkOpens()
    {
        const string Confirmation = "BothGUIManager/GUIConfirmationDialog/Dialog/";
        const string Exp = "GUIManager/HUD/Counters/ExpCounter";
        Village.Start();
        Village.Press("SettingsCanvas/SettingsButton");

        // The language button shows the scroll of the game's languages; one chosen asks first: cancelling keeps the language and the texts.
        click("TopButtons/Language/Button");
        // Every name in GameInfo.Language must have an entry of that name in the scroll; the
        // language name is the failure message.
        Assert.All(System.Enum.GetNames(typeof(GameInfo.Language)), l => Assert.True(Village.Shown(Content + "TopButtons/Language/Scroll/" + l), l));
        click("TopButtons/Language/Scroll/DE");
        Village.Press(Confirmation + "CancelButton");
        // The game starts in EN here, so after a cancel the language must still be EN and the
        // labels must still read On.
        Assert.Equal(GameInfo.Language.EN, Singleton<GameInfo>.Instance.gameLanguage);
        Assert.Equal("On", label("TopButtons/Music/Button"));

        // Accepted, the settings' labels (the dialog opened again), the HUD's experience counter and the next choice's confirmation show its texts;
        // another language cancelled leaves them so.
        foreach (GameInfo.Language language in new[] { GameInfo.Language.FR, GameInfo.Language.TR })
        {
            click("TopButtons/Language/Button");
            click("TopButtons/Language/Scroll/" + language);
            Village.Press(Confirmation + "AcceptButton");
            Assert.Equal(language, Singleton<GameInfo>.Instance.gameLanguage);
            // Accepting hides the language scroll.
            Assert.False(Village.Shown(Content + "TopButtons/Language/Scroll"));
            // The dialog is closed and opened again so its labels are rebuilt in the new language
            // before they are compared.
            Village.Press("SettingsCanvas/GUISettings/Dialog/Header/Close");
            Village.Press("SettingsCanvas/SettingsButton");
            Assert.Equal(text(language, TID.TID_WORD_ON), label("TopButtons/Music/Button"));
            // SoundEffect is compared only against the EN word, which checks that labels other
            // than Music were translated too.
            Assert.NotEqual(text(GameInfo.Language.EN, TID.TID_WORD_ON), label("TopButtons/SoundEffect/Button"));
            Assert.Equal(text(language, TID.TID_WORD_DISCONNECTED), label("MiddleButtons/GooglePlay/Button"));

            // The first press opens the counter's extra info and the second press closes it; for
            // example, level 3 makes the expected text the TID_TEXT_TO_LEVEL row with "<level>"
            // replaced by 4.
            Village.Press(Exp);
            int level = int.Parse(shown(Exp + "/AditionalInfo/BG/Level"));
            Assert.Equal(text(language, TID.TID_TEXT_TO_LEVEL).Replace("<level>", (level + 1).ToString()), shown(Exp + "/AditionalInfo/BG/nextLevelText"));
            Village.Press(Exp);

            click("TopButtons/Language/Button");
            click("TopButtons/Language/Scroll/DE");
            // The confirmation for the next choice must already use the new language's header and
            // body texts.
            Assert.Equal(text(language, TID.TID_SETTINGS_CHANGE_LANGUAGE_HEADER), shown(Confirmation + "Header/Text/Text"));
            Assert.Equal(text(language, TID.TID_SETTINGS_CHANGE_LANGUAGE), shown(Confirmation + "MainText"));
            Village.Press(Confirmation + "CancelButton");
            Assert.Equal(language, Singleton<GameInfo>.Instance.gameLanguage);
            // Music is switched twice, to check the translated Off word and then to leave Music On
            // for the next loop pass.
            click("TopButtons/Music/Button");
            Assert.Equal(text(language, TID.TID_WORD_OFF), label("TopButtons/Music/Button"));
            click("TopButtons/Music/Button");
        }

        // No Google account here: the sign-in fails, the button says so and the GUI takes input again.
        click("MiddleButtons/GooglePlay/Button");
        // Fifteen frames give the failed sign-in time to end and update the button.
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.Equal(text(GameInfo.Language.TR, TID.TID_WORD_DISCONNECTED), label("MiddleButtons/GooglePlay/Button"));
        Assert.True(UnityEngine.EventSystems.EventSystem.current.isActiveAndEnabled);
        // The achievements button, signed out, asks for the sign-in first (the GUI waits for its answer), which fails in the same way.
        UnityEngine.EventSystems.EventSystem events = UnityEngine.EventSystems.EventSystem.current;
        click("MiddleButtons/Achievements");
        // The event system must first switch off while the sign-in is pending and then back on,
        // each within 15 frames; a single check could miss the disabled period.
        Assert.True(Host.RunUntil(() => !events.enabled, 15, StartRun.FrameTime));
        Assert.True(Host.RunUntil(() => events.enabled, 15, StartRun.FrameTime));
        Assert.Equal(text(GameInfo.Language.TR, TID.TID_WORD_DISCONNECTED), label("MiddleButtons/GooglePlay/Button"));

        // The privacy policy button opens its address through Application; the event system must
        // still be enabled afterwards.
        click("BotButtons/PrivacyPolicy");
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.Equal("http://www.gamestudio.example/#!privacy-policy/rvrrn", Application.LastOpenedUrl);
        Assert.True(UnityEngine.EventSystems.EventSystem.current.isActiveAndEnabled);
        Assert.True(Village.Warnings.Count == 0, warnings());
    }

    [Fact]
    public void DebugMenusTestAttackRunsABattleOnAListedMap()
    {
        Village.Start();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        try
        {
            // Y turns on the debug GUI, which the menu presses below need.
            key(KeyCode.Y);
            Assert.True(Singleton<DebugConstants>.Instance.drawGUI);
            press("MENU");
            press("Load map");
            press("outpost");
            press("Load Map");
            // Loading a listed map returns to the village scene with that map's name, and the main
            // player then carries the map's name.
            Assert.True(runPaced(() => scenes.isVillage() && !scenes.isLoadingScene() && scenes.getCurSceneBattleMapName() == "outpost"));
            Assert.Equal("Outpost", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());

            press("MENU");
            press("Test Map (Ctrl+T)");
            Assert.True(runPaced(() => scenes.isAttack() && !scenes.isLoadingScene()));
            BattleMap map = Singleton<BattleMap>.Instance;
            // The loaded map's defender team has four buildings.
            Assert.Equal(4, map.getDefenderTeam().getBuildings().Count);
            Assert.Equal("outpost", Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());

            // The army is the debug squads': ten footmen.
            map.getAttackManager().getAttackItems().performAction(0);
            for (int i = 0; i < 10; i++)
            {
                // The ten spawns fall on one row of cells, x 70 to 79 at y 45, and each one must
                // succeed.
                Assert.True(map.tryToSpawnUnit(new Point(70 + i, 45)));
            }
            BattleController battle = map.getAttackManager().getBattleController();
            // The battle has up to 30 × 240 = 7200 frames to end, and it must destroy part of the
            // map.
            Assert.True(Host.RunUntil(() => battle.isBattleEnded(), 30 * 240, StartRun.FrameTime));
            Assert.True(battle.getBattleInfo().getCurPercentageDestroyed() > 0);
            // The map editor is switched off (it destroys itself in Awake), so loading a map ends in its activateAllStaff throwing.
            Assert.True(Village.Warnings.All(w => w.Contains("BattleMapEditor.activateAllStaff")), warnings());
        }
        finally
        {
            // These flags are static, so they are reset here or the debug mode would carry over
            // into later tests.
            GUIDebugMenu.testingMap = GUIDebugMenu.debugTesting = false;
            // Loading the map saved it as outpost.json, which is deleted so the saved maps' list
            // is the same for every run.
            File.Delete(Constants.BattleMaps_SAVED_DIR + "outpost.json");
        }
    }

    [Fact]
    public void ALocallySavedMapTheServerDoesNotHaveGoesBackHomeWithTheMessage()
    {
        // A file holding only "{}" puts an "unsent" entry in the debug menu's map list without the
        // server knowing a player of that name.
        string saved = Constants.BattleMaps_SAVED_DIR + "unsent.json";
        Directory.CreateDirectory(Constants.BattleMaps_SAVED_DIR);
        File.WriteAllText(saved, "{}");
        try
        {
            StartRun run = Village.Start();
            SceneManager scenes = Singleton<SceneManager>.Instance;
            int buildings = run.Buildings().Count;
            key(KeyCode.Y);
            press("MENU");
            press("Load map");
            press("unsent");
            press("Load Map");
            // Two frames let the load begin first; without them the paced wait could end at once,
            // before the loading scene starts.
            Host.RunFrames(2, StartRun.FrameTime);
            Assert.True(runPaced(() => !scenes.isLoadingScene()));
            Assert.True(scenes.isVillage());
            // The failed load changes nothing: the village keeps its building count and shows one
            // message.
            Assert.Equal(buildings, run.Buildings().Count);
            Assert.Equal(new[] { "Player not found" }, Village.Messages());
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
            Village.Start(dir);
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gold = rm.getCurrentValue(EResource.GOLD);
            int gems = rm.getCurrentValue(EResource.GEMS);
            // Z adds 100 gold (and 100 gems, as the second start checks); C sets the player's name
            // to Debugger.
            key(KeyCode.Z);
            Assert.Equal(gold + 100, rm.getCurrentValue(EResource.GOLD));
            key(KeyCode.C);
            Assert.Equal("Debugger", GameObject.Find("PlayerName").GetComponent<TextMeshProUGUI>().text);
            // Fifteen frames in real time let the server receive the changes before the game is
            // started again.
            Host.PaceInRealTime = true;
            Host.RunFrames(15, StartRun.FrameTime);
            Host.PaceInRealTime = false;
            Assert.True(Village.Warnings.Count == 0, warnings());

            // The second start on the same directory takes resources and name from the server, so
            // the 100 added must have been kept there.
            Village.Start(dir);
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

    [Fact]
    public void TheOldManKeyShowsAndHidesHim()
    {
        Village.Start();
        key(KeyCode.L);
        Assert.True(Village.Shown("BothGUIManager/OldGuy"));
        key(KeyCode.L);
        // Hiding the old man takes some frames, so the check waits 15 before asserting that he is
        // hidden.
        Host.RunFrames(15, StartRun.FrameTime);
        Assert.False(Village.Shown("BothGUIManager/OldGuy"));
        Assert.True(Village.Warnings.Count == 0, warnings());
    }
}
