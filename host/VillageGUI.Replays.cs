// Stand-in for the replays' GUI objects of the Unity scenes: in the village (VillageScene) the HUD's battle-log button, the battle-log
// dialog (GUIBattleLogDialog: defence and attack tabs, the chosen battle's details, its replay and revenge buttons) and the alert of
// attacks suffered (GUIAlertBattleLog); the replay GUI scene (ReplayScene, which SceneManager.loadReplayGUI loads) with ReplayGUIManager,
// its attacker and defender texts, counters, speed, replay-again and home buttons, the deploy bar and the end dialog.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildReplayGUI(string scene)
    {
        if (scene == "VillageScene")
        {
            buildBattleLog();
        }
        else if (scene == SceneManager.ReplayScene)
        {
            buildReplayHUD();
        }
    }

    // The battle-log button (shown in the village once there is a replay) with its badge of unseen defences; the dialog finds it as it wakes.
    static void buildBattleLog()
    {
        GameObject button = ui("BattleLogButton", path(GameObject.Find("GUIManager/HUD"), "Buttons"), typeof(Image), typeof(Button));
        ui("NotificationBadge", button, typeof(Image));
        ui("NotificationText", button, typeof(TextMeshProUGUI));
        shownIn(button.AddComponent<GUISceneActivationBattleLog>(), EScene.Village);
        onClick(button, () => GUIManager.Instance.showAttackHistory());

        GameObject canvas = ui("BattleLogCanvas", null);
        canvas.SetActive(false);
        GameObject prefabs = ui("Prefabs", canvas);
        GUIBattleLogElement element = battleLogElement(prefabs);

        GameObject go = ui("DialogBattleLog", canvas, typeof(CanvasGroup));
        GameObject content = path(go, "Dialog/Content");
        GameObject right = path(content, "Common/RightContaint");
        ui("NoData", right);
        GameObject data = ui("Data", right);
        ui("PlayerTittle", data, typeof(TextMeshProUGUI));
        ui("PlayerName", data, typeof(TextMeshProUGUI));
        ui("Text", path(data, "ExpCounter"), typeof(TextMeshProUGUI));
        ui("Image", path(data, "ExpCounter"), typeof(Image));
        ui("ClanIcon", ui("ClanBadge", data, typeof(GUIClanBadge)));
        ui("DamagePercentage", path(data, "DamageBg"), typeof(TextMeshProUGUI));
        foreach (string star in new[] { "star01", "star02", "star03" })
        {
            ui(star, path(data, "DamageBg/DamageStars"), typeof(Image));
        }
        foreach (string amount in new[] { "GoldAmount", "FoodAmount", "StoneAmount", "CrownAmount" })
        {
            ui(amount, path(data, "Resources"), typeof(TextMeshProUGUI));
        }
        ui("Stone", path(data, "Resources"), typeof(Image));
        ui("SpellList", data, typeof(UIList));
        ui("UnitList", data, typeof(UIList));
        GameObject replay = ui("ReplayButton", data, typeof(Button));
        GameObject revenge = ui("RevengeButton", data, typeof(Button));

        GameObject left = path(content, "Common/LeftContaint");
        ui("NoData", left);
        ui("List", ui("ScrollAttack", left, typeof(ScrollRect)), typeof(UIList));
        ui("List", ui("ScrollDefense", left, typeof(ScrollRect)), typeof(UIList));
        GameObject attackTab = ui("AttackTab", path(content, "Tabs"), typeof(Button));
        ui("Image", attackTab, typeof(Image));
        GameObject defenseTab = ui("DefenseTab", path(content, "Tabs"), typeof(Button));
        ui("Image", defenseTab, typeof(Image));
        GameObject close = ui("CloseButton", path(go, "Dialog/Header"), typeof(Button));

        GUIBattleLogDialog dialog = go.AddComponent<GUIBattleLogDialog>();
        dialog._battleLogElemntPrefab = element;
        GameObject unit = ui("GUIBattleLogUnitUsed", prefabs, typeof(GUIBattleLogUnitUsed));
        foreach (string image in new[] { "BG", "UnitUsed", "downImage" })
        {
            ui(image, unit, typeof(Image));
        }
        ui("Level", unit, typeof(TextMeshProUGUI));
        ui("Amount", unit, typeof(TextMeshProUGUI));
        dialog._battleLogUnitPrefab = unit.GetComponent<GUIBattleLogUnitUsed>();
        onClick(attackTab, dialog.clickInAttackTab);
        onClick(defenseTab, dialog.clickInDefenseTab);
        onClick(replay, dialog.clickViewReplay);
        onClick(revenge, dialog.clickInViewInBigMap);
        onClick(close, dialog.hide);

        GameObject alert = ui("GUIAlertBattleLog", canvas, typeof(CanvasGroup));
        ui("MainImage", path(alert, "Dialog/Content"), typeof(Image));
        ui("List", path(alert, "Dialog/Content/ListContainer/Scroll"), typeof(UIList));
        ui("Text", path(alert, "Dialog/Content/Crowns"), typeof(TextMeshProUGUI));
        GameObject ok = ui("OkButton", path(alert, "Dialog/Footer"), typeof(Button));
        GUIAlertBattleLog alertDialog = alert.AddComponent<GUIAlertBattleLog>();
        alertDialog._battleLogElemntPrefab = element;
        onClick(ok, alertDialog.clickInOk);
        prefabs.SetActive(false);
        canvas.SetActive(true);
    }

    // A battle's row in the log and in the alert (GUIBattleLogElement.init): the other player, victory or defeat, when, stars and loot.
    static GUIBattleLogElement battleLogElement(GameObject prefabs)
    {
        GameObject go = ui("GUIBattleLogElement", prefabs, typeof(Image), typeof(UIButton));
        GameObject containt = ui("Containt", go);
        ui("Background", containt, typeof(Image));
        foreach (string text in new[] { "PlayerNameText", "BattleResult", "Time", "GoldAmount", "FoodAmount" })
        {
            ui(text, containt, typeof(TextMeshProUGUI));
        }
        foreach (string star in new[] { "Stars01", "Stars02", "Stars03" })
        {
            ui(star, path(containt, "Stars"), typeof(Image));
        }
        GUIBattleLogElement element = go.AddComponent<GUIBattleLogElement>();
        onClick(go, element.clickInElement);
        return element;
    }

    // ReplayScene: ReplayGUIManager (its Awake finds the HUD below and the replay's players), the deploy bar and the end dialog.
    static void buildReplayHUD()
    {
        GameObject go = ui("ReplayGUIManager", null);
        go.SetActive(false);
        ui("Text", ui("TimeCounter", ui("AttackingHUD", go), typeof(TimeCounter)), typeof(TextMeshProUGUI));
        ui("PreBattle", go);
        foreach (string player in new[] { "Attacker", "Defender" })
        {
            GameObject texts = path(go, "HUD/Texts/" + player);
            ui("Text", path(texts, "NamePlayerText"), typeof(TextMeshProUGUI));
            ui("Text", path(texts, "LevelPlayerText"), typeof(TextMeshProUGUI));
            ui("Background", path(texts, "LevelPlayerText"), typeof(Image));
            ui("PlayerTitle", texts, typeof(TextMeshProUGUI));
            ui("ClanIcon", ui("ClanBadge", texts, typeof(GUIClanBadge)));
        }
        lootCounters(go);
        starCounter(ui("StarCounter", path(go, "HUD")));
        GameObject buttons = path(go, "HUD/Buttons");
        GameObject speed = ui("SpeedButton", buttons, typeof(Button));
        ui("Text", speed, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "X1";
        GameObject again = ui("ReplayAgainButton", buttons, typeof(Button));
        GameObject home = ui("HomeButton", buttons, typeof(Button));

        GameObject prefabs = ui("Prefabs", go);
        prefabs.SetActive(false);
        UnitsButtonsManager bar = ui("UnitsButtonsManager", go).AddComponent<UnitsButtonsManager>();
        bar._unitButtonPrefab = spawnButton<SpawnUnitButton>(prefabs);
        bar._spellButtonPrefab = spawnButton<SpawnSpellButton>(prefabs);
        // A replay changes no crowns: its end dialog shows the loot only.
        buildEndDialog(go, prefabs, "GoldCounter", "FoodCounter", "StoneCounter");
        ReplayGUIManager manager = go.AddComponent<ReplayGUIManager>();
        onClick(speed, manager.clickInSpeed);
        onClick(again, manager.clickInReplayAgain);
        onClick(home, manager.goHome);
        go.SetActive(true);
    }
}
