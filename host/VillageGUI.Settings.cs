// Stand-in for the Unity scenes' settings objects: the village's settings button and dialog (VillageScene), and the game's
// debug tools (PostDebugScene, which the game's PostDebugTask loads once the scenes stand).
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildSettingsGUI(string scene)
    {
        if (scene == "VillageScene")
        {
            buildSettings();
        }
        else if (scene == SceneManager.PostDebugScene)
        {
            buildDebugTools();
        }
    }

    // The settings button opens GUISettings through GUIManager.openDialog("Settings").
    static void buildSettings()
    {
        GameObject canvas = ui("SettingsCanvas", null);
        canvas.SetActive(false);
        GameObject go = ui("GUISettings", canvas, typeof(CanvasGroup));
        GUISettings settings = go.AddComponent<GUISettings>();
        GameObject content = path(go, "Dialog/Content");
        settingsButton(content, "TopButtons/Music/Button", settings.clickInMusicButton);
        settingsButton(content, "TopButtons/SoundEffect/Button", settings.clickInSoundEffectButton);
        GameObject scroll = path(content, "TopButtons/Language/Scroll");
        settingsButton(content, "TopButtons/Language/Button", settings.clickInLanguageButton, () => scroll.SetActive(true));
        foreach (GameInfo.Language language in (GameInfo.Language[])System.Enum.GetValues(typeof(GameInfo.Language)))
        {
            settingsButton(scroll, language.ToString(), () => settings.clickInSomeLanguageButton(language.ToString()));
        }
        settingsButton(content, "BotButtons/Notifications", settings.clickInNotification);
        settingsButton(content, "MiddleButtons/GooglePlay/Button", settings.clickInGooglePlayButton);
        onClick(ui("Achievements", path(content, "MiddleButtons"), typeof(Button)), settings.clickInAchievements);
        settingsButton(content, "BotButtons/TermsOfService", settings.openTermsOfService);
        settingsButton(content, "BotButtons/CustomerService", settings.openCustomerService);
        settingsButton(content, "BotButtons/PrivacyPolicy", settings.openPrivacyPolicy);
        settingsButton(go, "Dialog/Header/Close", settings.hide);
        settingsButton(canvas, "SettingsButton", () => GUIManager.Instance.openDialog("Settings"));
        canvas.SetActive(true);
    }

    // A button at the given path with its image and label, calling the handlers in order.
    static void settingsButton(GameObject root, string names, params UnityAction[] handlers)
    {
        GameObject go = path(root, names);
        go.AddComponent<Image>();
        ui("Text", go, typeof(TextMeshProUGUI));
        Button button = go.AddComponent<Button>();
        foreach (UnityAction handler in handlers)
        {
            UnityEditor.Events.UnityEventTools.AddPersistentListener(button.onClick, handler);
        }
    }

    // DebugInput's keys, the debug menu (IMGUI) with the map editor's windows under it, the clock's scale, and the test attack's army.
    static void buildDebugTools()
    {
        DebugInput input = StartScenes.obj("DebugInput", null, typeof(DebugInput)).GetComponent<DebugInput>();
        input._amountToAdd = 100;
        input._newUserName = "Debugger";
        StartScenes.obj("TimeScale", null, typeof(TimeScale));
        DebugSquads squads = StartScenes.obj("DebugSquads", null, typeof(DebugSquads)).GetComponent<DebugSquads>();
        squads.squads = new List<DebugSquadsInfo> { new DebugSquadsInfo { unitType = TID.TID_FOOTMAN, unitsLevel = 1, numUnits = 10 } };

        GameObject menuGo = StartScenes.obj("GUIDebugMenu", null);
        menuGo.SetActive(false);
        StartScenes.obj("SaveMapWin", menuGo, typeof(GUIDebugSaveMapWin));
        StartScenes.obj("BattleMapEditor", menuGo, typeof(BattleMapEditor));
        menuGo.AddComponent<GUIDebugMenu>().debugEditingStyle = new GUIStyle();
        menuGo.SetActive(true);
        // The Unity project's folder where the map editor saves its maps (Assets/_maps/recently_saved).
        Directory.CreateDirectory(Constants.BattleMaps_SAVED_DIR);
    }
}
