// Stand-in for the battle's GUI objects of the Unity scenes: on the world map (BigMapScene) the panels over a selected node and a
// selected march; the attack GUI scene (AttackScene, which SceneManager.loadAttackGUI loads for a battle) with AttackGUIManager, its HUD
// counters, the deploy bar, the end-battle button and the end dialog; under the touch controller (Z.LogoScene) the deploy and spell touches;
// and on the battle map (BattleMapScene) the point where troops back from a march come in.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildBattleGUI(string scene)
    {
        switch (scene)
        {
            case "BigMapScene":
                buildNodePanels(GameObject.Find("WorldGUI"));
                break;
            case "AttackScene":
                buildAttackGUI();
                break;
            case "BattleMapScene":
                // Where troops coming home from a march walk into the village (EntityLocalArea.getOutsideCell), a cell clear of its buildings.
                StartScenes.obj("OutSide", GameObject.Find("BattleMap")).transform.position = GridExtensions.gridSpaceToWorldSpace(30, 80, Constants.BATTLE_MAP_GRID_SPACE);
                break;
            case StartScenes.FirstScene:
                buildBattleTouches(GameObject.Find("TouchController"));
                break;
        }
    }

    // The buttons over a selected node (PVEBigMapNodeSelectedGUI) and over a selected march (PVEMovableItemSelectedGUI), the attack and
    // own-village panels the node selection hides; each button wired to its panel's handler.
    static void buildNodePanels(GameObject worldGUI)
    {
        GameObject node = ui("PVEBigMapNodeSelectedGUI", worldGUI);
        node.SetActive(false);
        PVEBigMapNodeSelectedGUI nodeGUI = node.AddComponent<PVEBigMapNodeSelectedGUI>();
        nodeGUI._currentButtons = new List<PVEBigMapNodeSelectedGUI.TypeButton>();
        nodeGUI._distanceBetweenButtons = 0.2f;
        var nodeHandlers = new Dictionary<PVEBigMapNodeSelectedGUI.TypeButton, Action<GUIBigMapNodeButton>>
        {
            { PVEBigMapNodeSelectedGUI.TypeButton.ATTACK, b => nodeGUI.attackHandler() },
            { PVEBigMapNodeSelectedGUI.TypeButton.SCOUT, b => nodeGUI.scoutHandler() },
            { PVEBigMapNodeSelectedGUI.TypeButton.HOME, nodeGUI.goHomeHandler },
            { PVEBigMapNodeSelectedGUI.TypeButton.DONATE, b => nodeGUI.donateTroopHandler() },
            { PVEBigMapNodeSelectedGUI.TypeButton.QUEST_INFO, b => nodeGUI.questInfoHandler() },
            { PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE, b => nodeGUI.moveBaseHandler() }
        };
        foreach (var handler in nodeHandlers)
        {
            GUIBigMapNodeButton button = panelButton(node, handler.Key.ToString()).AddComponent<GUIBigMapNodeButton>();
            button._type = handler.Key;
            onClick(button.gameObject, () => handler.Value(button));
        }
        ui("BackGroundButton", node, typeof(Image));
        node.SetActive(true);

        ui("PVEBigMapNodeAttackGUI", worldGUI, typeof(PVEBigMapNodeAttackGUI));
        ui("PVEBigMapMyVillageNodeSelectedGUI", worldGUI, typeof(PVEBigMapMyVillageNodeSelectedGUI));

        GameObject march = ui("PVEMovableItemSelectedGUI", worldGUI);
        march.SetActive(false);
        PVEMovableItemSelectedGUI marchGUI = march.AddComponent<PVEMovableItemSelectedGUI>();
        marchGUI._currentButtons = new List<PVEMovableItemSelectedGUI.TypeButton>();
        marchGUI._distanceBetweenButtons = 0.2f;
        var marchHandlers = new Dictionary<PVEMovableItemSelectedGUI.TypeButton, Action<GUIMovableItemButton>>
        {
            { PVEMovableItemSelectedGUI.TypeButton.CANCEL, marchGUI.onCancelHandler },
            { PVEMovableItemSelectedGUI.TypeButton.FINISH_NOW, marchGUI.onFinishNowHandler },
            { PVEMovableItemSelectedGUI.TypeButton.BATTLE, marchGUI.onAttackHandler },
            { PVEMovableItemSelectedGUI.TypeButton.SCOUT, marchGUI.onScoutHandler }
        };
        foreach (var handler in marchHandlers)
        {
            GUIMovableItemButton button = panelButton(march, handler.Key.ToString()).AddComponent<GUIMovableItemButton>();
            button._type = handler.Key;
            onClick(button.gameObject, () => handler.Value(button));
        }
        ui("BackGroundButton", march, typeof(Image));
        march.SetActive(true);
    }

    // A button of a node or march panel: its picture, its cost box (GUIBigMapNodeButton/GUIMovableItemButton.init) and its fade.
    static GameObject panelButton(GameObject panel, string name)
    {
        GameObject button = ui(name, path(panel, "Buttons"), typeof(Image), typeof(Button), typeof(CanvasGroup));
        button.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 1f);
        ui("Cost", ui("Box", button), typeof(TextMeshProUGUI));
        return button;
    }

    // The HUD's loot counters, the player's (left: the loot taken) and the enemy's (right: what is left to loot), and the crown counter
    // (an attack's and a replay's).
    static void lootCounters(GameObject go)
    {
        GameObject left = path(go, "HUD/Counters/LeftGroup");
        GameObject right = path(go, "HUD/Counters/RightGroup");
        foreach (EResource resource in new[] { EResource.GOLD, EResource.FOOD, EResource.STONES })
        {
            string name = resource == EResource.GOLD ? "GoldCounter" : resource == EResource.FOOD ? "FoodCounter" : "StoneCounter";
            battleCounter<BattleReplayResourceCounter>(left, name, resource);
            battleCounter<BattleResourceCounter>(right, name + "Enemy", resource);
        }
        ui("Text", ui("CrownCounter", left, typeof(BattleCrownCounter)), typeof(TextMeshProUGUI));
    }

    // AttackScene: AttackGUIManager (its Awake finds the HUD below), the deploy bar and the end dialog, which hand themselves to it.
    static void buildAttackGUI()
    {
        GameObject go = ui("AttackGUIManager", null);
        go.SetActive(false);
        ui("Text", ui("TimeCounter", ui("AttackingHUD", go), typeof(TimeCounter)), typeof(TextMeshProUGUI));
        // Before the battle: the countdown (PreBattleTime) and a PVE base's gold per star (ResourcePerStar).
        GameObject preBattle = ui("PreBattle", go);
        ui("Text", ui("PreBattleTime", preBattle, typeof(PreBattleTime)), typeof(TextMeshProUGUI));
        GameObject perStar = ui("ResourcePerStar", preBattle, typeof(TextMeshProUGUI));
        perStar.AddComponent<ResourcePerStar>()._text = perStar.GetComponent<TextMeshProUGUI>();

        GameObject defender = path(go, "HUD/Texts/Defender");
        standardText(defender, "NamePlayerText");
        ui("Background", standardText(defender, "LevelPlayerText"), typeof(Image));
        ui("PlayerTitle", defender, typeof(TextMeshProUGUI));
        clanBadge(ui("ClanBadge", defender));

        GameObject left = path(go, "HUD/Counters/LeftGroup");
        for (int i = 1; i <= 3; i++)
        {
            BattleTreasureCounter treasure = ui("TreasureCounter0" + i, left, typeof(BattleTreasureCounter)).GetComponent<BattleTreasureCounter>();
            treasure._amount = ui("Text", treasure.gameObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            treasure._levelAmount = ui("Level", treasure.gameObject, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            treasure._image = ui("Symbol", treasure.gameObject, typeof(Image)).GetComponent<Image>();
        }
        lootCounters(go);
        captureText(left, true);
        captureText(path(go, "HUD/Counters/RightGroup"), false);

        GameObject hud = path(go, "HUD");
        starCounter(ui("StarCounter", hud));
        GameObject mana = ui("ManaCounter", hud);
        ui("Text", mana, typeof(TextMeshProUGUI));
        ui("Bar", mana, typeof(Image));
        mana.AddComponent<BattleManaCounter>();
        GameObject endBattle = ui("EndBattleButton", hud, typeof(Image), typeof(Button));
        ui("Text", endBattle, typeof(TextMeshProUGUI));
        onClick(endBattle, endBattle.AddComponent<EndBattleButton>().click);

        GameObject prefabs = ui("Prefabs", go);
        prefabs.SetActive(false);
        UnitsButtonsManager bar = ui("UnitsButtonsManager", go).AddComponent<UnitsButtonsManager>();
        bar._unitButtonPrefab = spawnButton<SpawnUnitButton>(prefabs);
        bar._spellButtonPrefab = spawnButton<SpawnSpellButton>(prefabs);

        buildEndDialog(go, prefabs, "GoldCounter", "FoodCounter", "StoneCounter", "CrownCounter");
        go.AddComponent<AttackGUIManager>();
        go.SetActive(true);
    }

    // The end dialog (EndDialog): header, stars and destroyed share, the loot counters named, troops lost, and its exit button.
    static void buildEndDialog(GameObject go, GameObject prefabs, params string[] counters)
    {
        GameObject dialog = ui("EndDialog", go, typeof(CanvasGroup));
        ui("Text", path(dialog, "Dialog/Header"), typeof(TextMeshProUGUI));
        starCounter(path(dialog, "Dialog/Content/StarCounter"));
        GameObject loot = ui("Loot", path(dialog, "Dialog/Content"), typeof(EndDialogLoot));
        ui("List", loot, typeof(UIList));
        foreach (string counter in counters)
        {
            ui("Text", ui(counter, loot), typeof(TextMeshProUGUI));
            ui("BonusText", path(loot, counter), typeof(TextMeshProUGUI));
        }
        GameObject troops = ui("Troops", path(dialog, "Dialog/Content"));
        ui("List", troops, typeof(UIList));
        GameObject troop = ui("TroopLostElement", prefabs, typeof(Button));
        ui("Level", troop, typeof(TextMeshProUGUI));
        ui("UnitImage", troop, typeof(Image));
        ui("Amount", troop, typeof(TextMeshProUGUI));
        troops.AddComponent<EndDialogTroopLost>()._unitButtopPrefab = troop.AddComponent<EndDialogTroopLostElement>();
        GameObject exit = ui("Exit", path(dialog, "Dialog/Footer"), typeof(Button));
        ui("Text", exit, typeof(TextMeshProUGUI));
        onClick(exit, dialog.AddComponent<EndDialog>().clickInButton);
    }

    static GameObject standardText(GameObject parent, string name)
    {
        GameObject go = ui(name, parent);
        ui("Text", go, typeof(TextMeshProUGUI));
        go.AddComponent<GUIStandardText>();
        return go;
    }

    // A loot group's caption (BattleCaptureText): the loot stolen over the attacker's counters, the loot available over the enemy's.
    static void captureText(GameObject group, bool attacker)
    {
        GameObject go = ui("CaptureText", group, typeof(TextMeshProUGUI));
        BattleCaptureText caption = go.AddComponent<BattleCaptureText>();
        caption._text = go.GetComponent<TextMeshProUGUI>();
        caption.attacker = attacker;
    }

    // A battle resource counter: what is left to loot of that resource, or (BattleReplayResourceCounter) the loot taken of it; the stone
    // counter only where a stone storage stands.
    static void battleCounter<T>(GameObject group, string name, EResource resource) where T : BattleResourceCounter
    {
        GameObject go = ui(name, group);
        ui("Text", go, typeof(TextMeshProUGUI));
        BattleResourceCounter counter = go.AddComponent<T>();
        counter._resource = resource;
        counter._disableIfNotBuildings = new List<TID>();
        if (resource == EResource.STONES)
        {
            counter._disableIfNotBuildings.Add(TID.TID_BUILDING_STONE_STORAGE);
        }
    }

    // The stars and destroyed share (EndDialogDamage, the HUD's and the end dialog's StarsCounter).
    static void starCounter(GameObject go)
    {
        ui("Text", path(go, "Text"), typeof(TextMeshProUGUI));
        for (int i = 1; i <= 3; i++)
        {
            ui("Star0" + i, path(go, "StarsCounter"), typeof(Image));
        }
        go.AddComponent<EndDialogDamage>();
    }

    // A deploy-bar button's prefab (SpawnButton.init and its subclasses): selection, count, level, picture and mana images.
    static T spawnButton<T>(GameObject prefabs) where T : SpawnButton
    {
        GameObject button = ui(typeof(T).Name, prefabs, typeof(Image), typeof(Button));
        ui("SelectionImage", button, typeof(Image));
        ui("Text", button, typeof(TextMeshProUGUI));
        ui("LevelText", button, typeof(TextMeshProUGUI));
        ui("UnitImage", button, typeof(Image));
        ui("ManaImage", button, typeof(Image));
        return button.AddComponent<T>();
    }

    // Under the touch controller, for the attack only: deploying troops on a tap (or a hold) inside the battle map's area, casting the selected spell.
    static void buildBattleTouches(GameObject touchController)
    {
        GameObject spawn = StartScenes.obj("TouchOnUnitSpawnArea", touchController);
        spawn.SetActive(false);
        TouchOnUnitSpawnArea spawnTouch = spawn.AddComponent<TouchOnUnitSpawnArea>();
        spawnTouch._priority = TouchController.Priority.SPAWN;
        spawnTouch._whenBattleField = new List<EScene> { EScene.Attack };
        spawnTouch._maxFingers = 3;
        spawnTouch._botLeft = StartScenes.obj("BotLeft", spawn).transform;
        spawnTouch._botLeft.position = new Vector3(-2f, 2f);
        spawnTouch._topRight = StartScenes.obj("TopRight", spawn).transform;
        spawnTouch._topRight.position = new Vector3(49f, 32f);
        spawn.SetActive(true);
        TouchOnSpells spells = StartScenes.obj("TouchOnSpells", touchController).AddComponent<TouchOnSpells>();
        spells._priority = TouchController.Priority.SPAWN;
        spells._whenBattleField = new List<EScene> { EScene.Attack };
    }
}
