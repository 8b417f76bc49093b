// Stand-in for the GUI objects of the Unity scenes: BothGUIManager (StartScene, shared by the village and the battle GUI) and the village's GUI (VillageScene).
using System;
using System.Collections.Generic;
using GarnoVik.Game;
using PelriTor.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class VillageGUI
{
    // Each feature's GUI objects, built into the scene that holds them (host/VillageGUI.<Feature>.cs); called once a scene's own root objects stand.
    public static void BuildFeatures(string scene)
    {
        // Each feature's builder runs in this order. The tutorial's VillageScene case looks up
        // "GUIManager/HUD" with GameObject.Find, which finds only active objects, so Build must
        // already have made GUIManager and its HUD and switched them on before this runs.
        buildArmyGUI(scene);
        buildBattleGUI(scene);
        buildReplayGUI(scene);
        buildWorldMapGUI(scene);
        buildQuestGUI(scene);
        buildTutorialGUI(scene);
        buildClanGUI(scene);
        buildChatGUI(scene);
        buildRankingGUI(scene);
        buildItemGUI(scene);
        buildSettingsGUI(scene);
    }

    /// <summary>
    /// Bodiless private partial declarations: where a feature's file gives no body for its builder,
    /// the C# compiler drops the call in BuildFeatures, so a scene without that feature builds
    /// nothing for it.
    /// </summary>
    static partial void buildArmyGUI(string scene);
    static partial void buildBattleGUI(string scene);
    static partial void buildReplayGUI(string scene);
    static partial void buildWorldMapGUI(string scene);
    static partial void buildQuestGUI(string scene);
    static partial void buildTutorialGUI(string scene);
    static partial void buildClanGUI(string scene);
    static partial void buildChatGUI(string scene);
    static partial void buildRankingGUI(string scene);
    static partial void buildItemGUI(string scene);
    static partial void buildSettingsGUI(string scene);

    // StartScene: BothGUIManager with the GUI pools' container, the alert messages and the confirmation dialog; GUIManager finds "BothGUIManager/PoolsContainer".
    public static void BuildShared()
    {
        GameObject both = ui("BothGUIManager", null);
        // The root stays inactive while its components are added, because Unity defers Awake on an
        // inactive object; BothGUIManager and GUIAlertMessageManager therefore wake at the
        // SetActive(true) below, with the container and the alert prefab already assigned.
        both.SetActive(false);
        BothGUIManager manager = both.AddComponent<BothGUIManager>();
        manager._poolGUIContainer = ui("PoolsContainer", both).transform;
        GameObject prefabs = ui("Prefabs", both);
        // Prefabs stays inactive, so the AlertMessage template under it never wakes; it is only
        // the object kept in _prefabAlertMessages.
        prefabs.SetActive(false);
        manager._prefabAlertMessages = ui("AlertMessage", prefabs, typeof(GUIAlertMessage));
        ui("Text", manager._prefabAlertMessages, typeof(TextMeshProUGUI));
        ui("AlertMessages", both, typeof(GUIAlertMessageManager));
        both.SetActive(true);

        // The confirmation dialog is built after the root is active, so its GUIConfirmationDialog
        // wakes as soon as it is added; every child it needs (header text, MainText, AcceptButton
        // with Amount, CancelButton) is therefore made first.
        GameObject confirmation = ui("GUIConfirmationDialog", both, typeof(CanvasGroup));
        GameObject dialog = ui("Dialog", confirmation);
        // path makes Dialog/Header/Text as bare objects, so this label ends up one level deeper,
        // at Header/Text/Text.
        ui("Text", path(dialog, "Header/Text"), typeof(TextMeshProUGUI));
        ui("MainText", dialog, typeof(TextMeshProUGUI));
        GameObject accept = ui("AcceptButton", dialog, typeof(Button));
        ui("Amount", accept, typeof(TextMeshProUGUI));
        GameObject cancel = ui("CancelButton", dialog, typeof(Button));
        GUIConfirmationDialog confirmationDialog = confirmation.AddComponent<GUIConfirmationDialog>();
        onClick(accept, confirmationDialog.clickInAccept);
        onClick(cancel, confirmationDialog.clickInCancel);
        // The header's close button shares clickInCancel with the cancel button, so both dismiss
        // the dialog the same way.
        onClick(ui("CloseButton", path(dialog, "Header"), typeof(Button)), confirmationDialog.clickInCancel);

        // The old man (GUIOldGuy registers himself as BothGUIManager's "OldGuy"; the debug key L shows and hides him).
        ui("OldGuy", both, typeof(CanvasGroup), typeof(GUIOldGuy));
    }

    // VillageScene: GUIManager with the pools' prefabs and the shared building HUD its Awake sets up, the IAP objects, and the shop.
    public static void Build()
    {
        // Both roots start inactive. GUIManager's Awake waits until the SetActive(true) below, so
        // every prefab and shared-HUD field is filled in before it runs.
        GameObject prefabs = ui("Prefabs", null);
        prefabs.SetActive(false);
        GameObject guiManager = ui("GUIManager", null);
        guiManager.SetActive(false);
        GUIManager manager = guiManager.AddComponent<GUIManager>();
        manager._prefabInventoryItem = inventoryItem(prefabs);
        manager._prefabInventoryItemActive = activeItem(prefabs);
        manager._prefabRouletteInventoryItem = itemNormal(ui("RouletteInventoryItem", prefabs)).gameObject;
        manager._prefabChatMessage = ui("ChatMessage", prefabs);
        // Building cells take no reward line (false) but get buildingCell's extra children;
        // resource and billing cells take the reward line (true), and shield cells take none.
        manager._prefabShopBuildingElemnt = buildingCell(shopCell<GUIShopBuildingElement>(prefabs, false));
        manager._prefabShopResourceElemnt = shopCell<GUIShopResourceElement>(prefabs, true);
        manager._prefabShopBillingElemnt = shopCell<GUIShopBillingElement>(prefabs, true);
        manager._prefabShopShieldElemnt = shieldCell(shopCell<GUIShopShieldElement>(prefabs, false));
        manager._prefabChatPositionButtonElement = ui("ChatPositionButton", prefabs, typeof(GUIChatPositionButton)).GetComponent<GUIChatPositionButton>();
        manager._sharedBuildingArrow = ui("MoveArrow", guiManager, typeof(MoveArrowParent)).GetComponent<MoveArrowParent>();
        // The four-arrow set, the upgrade bars and the remove bars are given empty arrays, so no
        // object of those kinds is built for the shared building HUD.
        manager._sharedBuildingArrow.fourArrows = new BHUDMoveArrow[0];
        GameObject construction = ui("Construction", guiManager);
        // The accept sprite's button carries a child Image named "Button"; the decline sprite is a
        // bare button.
        ui("Button", ui("ConstructionAcceptSprite", construction, typeof(Button)), typeof(Image));
        ui("ConstructionDeclineSprite", construction, typeof(Button));
        manager._sharedConstructionButtons = construction.AddComponent<BHUDConstruction>();
        manager._sharedUpgradeBar = new BHUDUpgradeBarParent[0];
        manager._sharedRemoveBar = new BHUDRemoveBarParent[0];
        // One name and one "Level N" label over the selected building.
        BHUDNameParent nameText = ui("BHUDNameParent", guiManager, typeof(BHUDNameParent)).GetComponent<BHUDNameParent>();
        nameText._bHUDName = ui("BHUDName", nameText.gameObject, typeof(TextMeshProUGUI), typeof(BHUDName)).GetComponent<BHUDName>();
        // Single-element arrays: one name label and one level label serve whichever building is
        // selected.
        manager._sharedBHUDNameText = new[] { nameText };
        BHUDLevelParent levelText = ui("BHUDLevelParent", guiManager, typeof(BHUDLevelParent)).GetComponent<BHUDLevelParent>();
        levelText._bHUDLevel = ui("BHUDLevel", levelText.gameObject, typeof(TextMeshProUGUI), typeof(BHUDLevel)).GetComponent<BHUDLevel>();
        manager._sharedBHUDLevelText = new[] { levelText };
        // GUIManager wakes here. The HUD, building buttons and dialogs come after it, each
        // inactive while built.
        guiManager.SetActive(true);

        buildHUD(guiManager);
        buildBuildingButtons();
        buildBuildingDialogs();

        // One consumable IAPProduct per BillingShopModel row, made from the row's Name and added
        // in row order; no de-duplication is done here, so two rows with the same Name give two
        // entries.
        vg_IAPManagers iap = ui("vg_IAPManagers", null).AddComponent<vg_IAPManagers>();
        foreach (BillingShopModel b in BaseModel<BillingShopModel>.getAllExcelRows())
        {
            iap.products.Add(new vg_IAPManagers.IAPProduct(b.Name, ProductType.Consumable));
        }

        // The shop canvas stays inactive until the end of Build, so GUIShop, GUIShopDialog and the
        // counters all wake after the shop and IAPHandler have been given to each other.
        GameObject canvas = ui("ShopCanvas", null);
        canvas.SetActive(false);
        GameObject shopGo = ui("GUIShop", canvas, typeof(CanvasGroup));
        // Five category buttons under Dialog/Categories (path makes Dialog and Categories on the
        // first pass and finds them afterwards), each with a notification badge and number.
        foreach (string category in new[] { "Army", "Defense", "Resource", "Treasure", "Shield" })
        {
            GameObject c = ui(category + "Category", path(shopGo, "Dialog/Categories"), typeof(Button));
            ui("NotificationBadge", c);
            ui("NotificationNumber", c, typeof(TextMeshProUGUI));
        }
        GameObject dialogGo = ui("GUIShopDialog", canvas, typeof(CanvasGroup));
        ui("Text", path(dialogGo, "Dialog/Header/Text"), typeof(TextMeshProUGUI));
        GameObject back = ui("Back", path(dialogGo, "Dialog/Header"), typeof(Button));
        // The dialog's Categories object gets a ScrollRect, and its UIList goes under it.
        path(dialogGo, "Dialog/Categories").AddComponent<ScrollRect>();
        ui("List", path(dialogGo, "Dialog/Categories"), typeof(UIList));
        // The player's gold, food and gems over the shop's cells (GUIShopResourceCounter: its Text).
        foreach ((string name, EResource resource) in new[] { ("GoldCounter", EResource.GOLD), ("FoodCounter", EResource.FOOD), ("GemsCounter", EResource.GEMS) })
        {
            GameObject counter = ui(name, path(dialogGo, "Dialog/Counters"));
            ui("Text", counter, typeof(TextMeshProUGUI));
            // The counter component is added after its Text child so it can find it; _resource
            // picks which of the three resources it shows.
            counter.AddComponent<GUIShopResourceCounter>()._resource = resource;
        }
        GUIShopDialog shopDialog = dialogGo.AddComponent<GUIShopDialog>();
        GUIShop shop = shopGo.AddComponent<GUIShop>();
        onClick(back, shopDialog.hideAndOpenShop);
        onClick(ui("CloseButton", path(dialogGo, "Dialog/Header"), typeof(Button)), shopDialog.hide);
        onClick(ui("CloseButton", path(shopGo, "Dialog/Header"), typeof(Button)), shop.hideAll);
        // GetComponentsInChildren with true also returns inactive buttons, so all five categories
        // are wired. Each lambda captures its own loop variable, since each foreach iteration gets
        // a fresh copy, so each button passes itself to clickInShopButton.
        foreach (Button category in path(shopGo, "Dialog/Categories").GetComponentsInChildren<Button>(true))
        {
            onClick(category.gameObject, () => shop.clickInShopButton(category.gameObject));
        }
        // IAPHandler sits at the scene root and is active, so it wakes before _shop is assigned;
        // the shop wakes at the next SetActive with _iapHandler already set.
        IAPHandler handler = ui("IAPHandler", null).AddComponent<IAPHandler>();
        handler._shop = shop;
        shop._iapHandler = handler;
        canvas.SetActive(true);
    }

    // The village HUD under GUIManager, at the paths the tutorial hides and shows: the shop, map and home buttons, the resource, builder, experience and
    // crown counters, each shown in the scenes it names.
    static void buildHUD(GameObject guiManager)
    {
        // The HUD stays inactive until the end of buildHUD, so each counter and button component
        // wakes only after its children exist.
        GameObject hud = ui("HUD", guiManager);
        hud.SetActive(false);
        // The first path(hud, "Buttons") makes the Buttons object; the map and home calls find it
        // and reuse it.
        GameObject shop = ui("ShopButton", path(hud, "Buttons"), typeof(Button));
        ui("NotificationBadge", shop);
        ui("NotificationText", shop, typeof(TextMeshProUGUI));
        // GUIShopButton is passed to shownIn, so it is a GUISceneActivation: the shop button shows
        // only in the village, the map button in the village and while scouting, and the home
        // button only on the big map.
        shownIn(shop.AddComponent<GUIShopButton>(), EScene.Village);
        onClick(shop, () => GUIManager.Instance.showShop());
        GameObject map = ui("MapButton", path(hud, "Buttons"), typeof(Button));
        shownIn(map.AddComponent<GUISceneActivation>(), EScene.Village, EScene.Scout);
        onClick(map, () => GUIManager.Instance.clickInMapButton());
        GameObject home = ui("HomeButton", path(hud, "Buttons"), typeof(Button));
        shownIn(home.AddComponent<GUISceneActivation>(), EScene.BigMap);
        onClick(home, () => GUIManager.Instance.clickInHomekbutton());

        // Each counter() call makes its path under Counters and adds the bar and both texts. For
        // example, GoldCounter and FoodCounter share the RightTopCounters object made by the first
        // call.
        counter<ResourceCounter>(hud, "Counters/RightTopCounters/GoldCounter", EResource.GOLD);
        counter<ResourceCounter>(hud, "Counters/RightTopCounters/FoodCounter", EResource.FOOD);
        counter<ManaResourceCounter>(hud, "Counters/ManaCounter", EResource.MANA);
        counter<ResourceCounter>(hud, "Counters/RightTopCounters/GemsCounter", EResource.GEMS);
        // The BuilderCounter object is made here so its AddBuilderSignal badge can be added;
        // counter() then finds that same object and adds the usual children and GUIBuilderCounter.
        GameObject builders = path(hud, "Counters/RightTopCounters/BuilderCounter");
        ui("NotificationBadge", ui("AddBuilderSignal", builders));
        counter<GUIBuilderCounter>(hud, "Counters/RightTopCounters/BuilderCounter", EResource.BUILDER);

        GameObject exp = path(hud, "Counters/ExpCounter");
        // The Button is added first because onClick below fetches it. The PlayerExpCounter that
        // counter() returns supplies clickInExp as the handler.
        exp.AddComponent<Button>();
        foreach (string text in new[] { "Level", "PlayerName", "Title", "ClanName" })
        {
            ui(text, exp, typeof(TextMeshProUGUI));
        }
        ui("Symbol", exp, typeof(Image));
        // The extra-info panel's three texts share one BG object, which path makes on the first
        // pass and reuses after.
        GameObject info = ui("AditionalInfo", exp, typeof(CanvasGroup));
        foreach (string text in new[] { "Level", "Exp", "nextLevelText" })
        {
            ui(text, path(info, "BG"), typeof(TextMeshProUGUI));
        }
        info.AddComponent<PlayerExperienceAditionalInfo>();
        foreach (string image in new[] { "ClanHonor", "BgFlag", "Symbol" })
        {
            ui(image, path(exp, "ClanIcon"), typeof(Image));
        }
        onClick(exp, counter<PlayerExpCounter>(hud, "Counters/ExpCounter", EResource.EXPERIENCE).clickInExp);

        GameObject crowns = path(hud, "Counters/CrownsCounter");
        crowns.AddComponent<Button>();
        // As in the confirmation dialog, path makes a bare "Text" object, so the crown count's
        // label is Text/Text.
        ui("Text", path(crowns, "Text"), typeof(TextMeshProUGUI));
        ui("Symbol", crowns, typeof(Image));
        ui("NotificationBadgeText", path(ui("RankingButton", crowns, typeof(Button)), "NotificationBadge"), typeof(TextMeshProUGUI));
        GUICrownCounter crownCounter = crowns.AddComponent<GUICrownCounter>();
        onClick(path(crowns, "RankingButton"), crownCounter.clickInRankingButton);
        onClick(crowns, crownCounter.clickInInfo);
        hud.SetActive(true);
    }

    // A counter's bar, current and maximum texts (ResourceCounter.Awake), on the object of that name under the HUD.
    static T counter<T>(GameObject hud, string name, EResource resource) where T : ResourceCounter
    {
        // The children are made before the component is added. In the tutorial's VillageScene case
        // the HUD is already active, so ResourceCounter's Awake runs inside AddComponent and must
        // find bar, Text/Text and MaxValue/Text in place. There, path finds RightTopCounters and
        // makes StoneCounter new.
        GameObject go = path(hud, name);
        ui("bar", go, typeof(Image));
        ui("Text", path(go, "Text"), typeof(TextMeshProUGUI));
        ui("Text", path(go, "MaxValue"), typeof(TextMeshProUGUI));
        T counter = go.AddComponent<T>();
        counter._resource = resource;
        return counter;
    }

    static void shownIn(GUISceneActivation activation, params EScene[] scenes)
    {
        // Copies the given scenes into a new list; called with no scenes, the list is empty.
        activation._whereActive = new List<EScene>(scenes);
    }

    static void onClick(GameObject button, UnityEngine.Events.UnityAction handler)
    {
        // Adds the handler as a persistent call on the Button's onClick. The object must already
        // carry a Button, since the result of GetComponent is used directly.
        UnityEditor.Events.UnityEventTools.AddPersistentListener(button.GetComponent<Button>().onClick, handler);
    }

    // The buttons over a selected building (GUIBuildingButtonsManager, found by the tutorials as "BuildingsButtons"): one GUIBuildingButton a type,
    // the standard ones (info, upgrade), those of a building at work (info, cancel, finish now) or being removed, and each building's own.
    static void buildBuildingButtons()
    {
        // The button root stays inactive while built, so GUIBuildingButtonsManager and every
        // GUIBuildingButton wake together at the end.
        GameObject buttons = ui("BuildingsButtons", null);
        buttons.SetActive(false);
        ui("BackGroundButton", buttons, typeof(Image));
        foreach (GUIBuildingButtonsManager.TYPE_BUTTON type in Enum.GetValues(typeof(GUIBuildingButtonsManager.TYPE_BUTTON)))
        {
            // One button for each TYPE_BUTTON value, named by buttonName. Each gets two price
            // texts under ButtonPriceBG, each with a Symbol image inside, and a GUIBuildingButton
            // that records its type.
            GameObject button = ui(buttonName(type), path(buttons, "Buttons"), typeof(Image), typeof(Button), typeof(CanvasGroup));
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, 1f);
            ui("Symbol", ui("ButtonPriceText", path(button, "ButtonPriceBG"), typeof(TextMeshProUGUI)), typeof(Image));
            ui("Symbol", ui("ButtonPriceText2", path(button, "ButtonPriceBG"), typeof(TextMeshProUGUI)), typeof(Image));
            button.AddComponent<GUIBuildingButton>()._type = type;
        }
        GUIBuildingButtonsManager manager = buttons.AddComponent<GUIBuildingButtonsManager>();
        // Three button sets by building state: idle shows info and upgrade; under upgrade shows
        // info, cancel and finish now; during removal shows cancel and finish now.
        manager._standarsButtons = types(GUIBuildingButtonsManager.TYPE_BUTTON.INFO, GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE);
        manager._upgradeButtons = types(GUIBuildingButtonsManager.TYPE_BUTTON.INFO, GUIBuildingButtonsManager.TYPE_BUTTON.CANCEL, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
        manager._removeButtons = types(GUIBuildingButtonsManager.TYPE_BUTTON.CANCEL, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
        // Each listed building adds its own button to the set. For example, a gold mine adds
        // COLLECT_GOLD and a barrack adds BARRACK_TROOPS.
        manager._buttonsPerBuildings = new List<GUIBuildingButtonsINFO>
        {
            perBuilding(TID.TID_BUILDING_GOLD_MINE, GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_GOLD),
            perBuilding(TID.TID_BUILDING_FOOD_COLLECTOR, GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_FOOD),
            perBuilding(TID.TID_BUILDING_BARRACK, GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS),
            perBuilding(TID.TID_BUILDING_SPELL_HOUSE, GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS),
            perBuilding(TID.TID_BUILDING_RESEARCH_LAB, GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH),
            perBuilding(TID.TID_BUILDING_DEFENSE_ARMY, GUIBuildingButtonsManager.TYPE_BUTTON.TROOPS)
        };
        buttons.SetActive(true);
    }

    // A button by its type's name, but for those the tutorial and the helpers find by the name they have in the game.
    static string buttonName(GUIBuildingButtonsManager.TYPE_BUTTON type)
    {
        // Three types get fixed names. Every other type is named by its enum text, so INFO gives
        // "INFO" and FINISH_NOW gives "FinishNowButton".
        switch (type)
        {
            case GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW:
                return "FinishNowButton";
            case GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS:
                return "SpellsButton";
            case GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS:
                return "BarrackTroopsButton";
        }
        return type.ToString();
    }

    static List<GUIBuildingButtonsManager.TYPE_BUTTON> types(params GUIBuildingButtonsManager.TYPE_BUTTON[] types)
    {
        // Copies the params array into a new list, keeping its order.
        return new List<GUIBuildingButtonsManager.TYPE_BUTTON>(types);
    }

    static GUIBuildingButtonsINFO perBuilding(TID building, params GUIBuildingButtonsManager.TYPE_BUTTON[] buttons)
    {
        // One building's entry: its TID and the extra button types, copied into a list through
        // types.
        return new GUIBuildingButtonsINFO { typeBuilding = building, buttons = types(buttons) };
    }

    // The dialogs a building's buttons open: GUIBuildingDialogManager with the building dialogs under it (each button type mapped to its dialog type),
    // the info and upgrade dialogs that GUIManager.openDialog finds by name, and the not-enough-gems dialog.
    static void buildBuildingDialogs()
    {
        // The dialogs root stays inactive until the end, so the manager's list and each dialog's
        // fields are set before anything wakes. buildArmyDialogs fills the manager object before
        // its component is added.
        GameObject dialogs = ui("BuildingDialogs", null);
        dialogs.SetActive(false);
        GameObject manager = ui("GUIBuildingDialogManager", dialogs);
        buildArmyDialogs(manager);
        manager.AddComponent<GUIBuildingDialogManager>()._dialogPerButton = new List<GUIBuildingDialogINFO>
        {
            dialogFor(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS, GUIBuildingDialog.DIALOG_TYPE.BARRACK),
            dialogFor(GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS, GUIBuildingDialog.DIALOG_TYPE.SPELL),
            dialogFor(GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH, GUIBuildingDialog.DIALOG_TYPE.RESEARCH_LAB),
            dialogFor(GUIBuildingButtonsManager.TYPE_BUTTON.TROOPS, GUIBuildingDialog.DIALOG_TYPE.DEFENSE_ARMY)
        };
        // The shared field template. The second path makes FieldAmount, and the third finds it and
        // makes FieldUpgradeAmount under it, so each of the three gets one TextMeshProUGUI.
        GameObject fieldPrefab = ui("InfoDataField", dialogs);
        foreach (string text in new[] { "FieldText", "FieldAmount", "FieldAmount/FieldUpgradeAmount" })
        {
            path(fieldPrefab, text).AddComponent<TextMeshProUGUI>();
        }
        ui("FieldImage", fieldPrefab, typeof(Image));
        GUIInfoDataField field = fieldPrefab.AddComponent<GUIInfoDataField>();
        // The template is switched off once complete, so when the dialogs root turns on it stays
        // asleep; both info dialogs receive it as _fieldPrefab.
        fieldPrefab.SetActive(false);
        infoDialog<GUIInfoDataDialog>(dialogs, "InfoDataDialog", field);
        GameObject upgrade = infoDialog<GUIUpgradeDataDialog>(dialogs, "UpgradeDataDialog", field).gameObject;
        // path makes Dialog/Footer/Button as a bare object, and the Image and Button are added
        // onto it. It also reuses the Footer that infoDialog made.
        GameObject upgradeButton = path(upgrade, "Dialog/Footer/Button");
        upgradeButton.AddComponent<Image>();
        upgradeButton.AddComponent<Button>();
        // Each of the two cost slots gets its own Text and Image child.
        foreach (string cost in new[] { "Resources01", "Resources02" })
        {
            ui("Text", path(upgradeButton, cost), typeof(TextMeshProUGUI));
            ui("Image", path(upgradeButton, cost), typeof(Image));
        }
        ui("TimeText", path(upgrade, "Dialog/Footer"), typeof(TextMeshProUGUI));
        ui("ExpAmount", path(upgrade, "Dialog/Footer/Experience"), typeof(TextMeshProUGUI));
        // The ScrollRect goes on the List's parent, Scroll, which path made just before.
        ui("List", path(upgrade, "Dialog/Content/Bot/UnlocksElements/Scroll"), typeof(UIList)).transform.parent.gameObject.AddComponent<ScrollRect>();
        onClick(upgradeButton, upgrade.GetComponent<GUIUpgradeDataDialog>().clickInUpgradeButton);
        // The army camp dialog joins the other dialogs under the same inactive root, so it too
        // wakes at the end.
        buildArmyCampDialog(dialogs);

        // The not-enough-gems dialog, with its go-to-shop and close buttons.
        GameObject gems = ui("GUIGemsDialog", dialogs, typeof(CanvasGroup));
        GUIGemsDialog gemsDialog = gems.AddComponent<GUIGemsDialog>();
        onClick(ui("GoToShopButton", path(gems, "Dialog"), typeof(Button)), gemsDialog.clickInGoToShop);
        onClick(ui("CloseButton", path(gems, "Dialog"), typeof(Button)), gemsDialog.clickInClose);
        dialogs.SetActive(true);
    }

    /// <summary>
    /// Bodiless partial declarations like those above; where no file gives them a body, their calls
    /// compile away.
    /// </summary>
    static partial void buildArmyDialogs(GameObject buildingDialogManager);
    static partial void buildArmyCampDialog(GameObject dialogs);

    static GUIBuildingDialogINFO dialogFor(GUIBuildingButtonsManager.TYPE_BUTTON button, GUIBuildingDialog.DIALOG_TYPE dialog)
    {
        // Pairs one building button type with the building dialog type it opens.
        return new GUIBuildingDialogINFO { buttonType = button, dialogType = dialog };
    }

    // An info dialog's header, picture, fields list, description, back button, and the storage and collector pictures (GUIInfoDataDialog.Awake).
    static T infoDialog<T>(GameObject parent, string name, GUIInfoDataField fieldPrefab) where T : GUIInfoDataDialog
    {
        // The object is named "GUI" plus the given name, so "InfoDataDialog" becomes
        // GUIInfoDataDialog. Header, picture, list and description are made before the typed
        // dialog is added; the storage and collector pictures are made right after it.
        GameObject go = ui("GUI" + name, parent, typeof(CanvasGroup));
        ui("Text", path(go, "Dialog/Header/Text"), typeof(TextMeshProUGUI));
        ui("BackButton", path(go, "Dialog/Header"), typeof(Button));
        ui("Description", path(go, "Dialog/Content/Bot"), typeof(TextMeshProUGUI));
        ui("Image", path(go, "Dialog/Content/LeftTop"), typeof(Image));
        ui("List", path(go, "Dialog/Content/RightTop"), typeof(UIList));
        T dialog = go.AddComponent<T>();
        dialog._fieldPrefab = fieldPrefab;
        dialog._storageImage = ui("StorageImage", path(go, "Dialog/Content/LeftTop"), typeof(Image), typeof(GUIInfoStorageImage)).GetComponent<GUIInfoStorageImage>();
        dialog._collectorImage = ui("CollectorImage", path(go, "Dialog/Content/LeftTop"), typeof(Image), typeof(GUIInfoStorageImage)).GetComponent<GUIInfoStorageImage>();
        // The close button calls the dialog's hide. The back button made above gets no handler
        // here.
        onClick(ui("CloseButton", path(go, "Dialog/Header"), typeof(Button)), dialog.hide);
        return dialog;
    }

    // A shop cell's prefab: header, graphic, reward and price, and its button.
    static T shopCell<T>(GameObject prefabs, bool reward) where T : GUIShopElement
    {
        // The cell is named after its type, for example "GUIShopResourceElement". Header/Text,
        // Content/Graphic and the Footer/Resources price children are made by path on demand.
        GameObject cell = ui(typeof(T).Name, prefabs, typeof(Image), typeof(UIButton));
        ui("Text", path(cell, "Header"), typeof(TextMeshProUGUI));
        ui("Graphic", path(cell, "Content"), typeof(Image));
        ui("Price", path(cell, "Footer/Resources"), typeof(TextMeshProUGUI));
        ui("ResourceImage", path(cell, "Footer/Resources"), typeof(Image), typeof(TextMeshProUGUI));
        // Reward cells add a Content/Reward text with a RewardImage inside it.
        if (reward)
        {
            ui("RewardImage", ui("Reward", path(cell, "Content"), typeof(TextMeshProUGUI)), typeof(Image));
        }
        T element = cell.AddComponent<T>();
        // The cell's own click method is wired here, using the Button that onClick fetches from
        // the cell.
        onClick(cell, element.click);
        return element;
    }

    // A building's cell also shows its build time, how many are built, its experience, a second price, an info side and storage/collector images.
    static GUIShopBuildingElement buildingCell(GUIShopBuildingElement cell)
    {
        // Runs after shopCell, so path finds the existing Footer, Footer/Resources and Content and
        // only adds the building-only children and the Info side.
        GameObject go = cell.gameObject;
        ui("Time", path(go, "Footer"), typeof(TextMeshProUGUI));
        ui("Amount", path(go, "Footer/Available"), typeof(TextMeshProUGUI));
        ui("ExpText", path(go, "Footer/Exp"), typeof(TextMeshProUGUI));
        ui("Price2", path(go, "Footer/Resources"), typeof(TextMeshProUGUI));
        ui("ResourceImage2", path(go, "Footer/Resources"), typeof(Image));
        ui("Name", path(go, "Info"), typeof(TextMeshProUGUI));
        ui("Description", path(go, "Info"), typeof(TextMeshProUGUI));
        cell._storageImage = ui("StorageImage", path(go, "Content"), typeof(Image), typeof(GUIShopStorageImage)).GetComponent<GUIShopStorageImage>();
        cell._collectorImage = ui("CollectorImage", path(go, "Content"), typeof(Image), typeof(GUIShopStorageImage)).GetComponent<GUIShopStorageImage>();
        return cell;
    }

    // The object at the given path under root, made if missing.
    static GameObject path(GameObject root, string names)
    {
        // Walks the '/'-separated names one direct child at a time with Transform.Find, making any
        // missing one with ui. For example, path(go, "Dialog/Header/Text") makes all three levels
        // the first time and returns the same object on every later call.
        GameObject at = root;
        foreach (string name in names.Split('/'))
        {
            Transform t = at.transform.Find(name);
            at = t != null ? t.gameObject : ui(name, at);
        }
        return at;
    }

    static GameObject ui(string name, GameObject parent, params Type[] components)
    {
        // Every GUI object gets a RectTransform. With a parent, SetParent with false keeps its
        // local values; with null, it stays at the scene root. Components are added in the given
        // order, so earlier ones already exist when later ones wake.
        var go = new GameObject(name, typeof(RectTransform));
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
