// Stand-in for the GUI objects of the Unity scenes: BothGUIManager (StartScene, shared by the village and the battle GUI) and the village's GUI (VillageScene).
using System;
using System.Collections.Generic;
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
        both.SetActive(false);
        BothGUIManager manager = both.AddComponent<BothGUIManager>();
        manager._poolGUIContainer = ui("PoolsContainer", both).transform;
        GameObject prefabs = ui("Prefabs", both);
        prefabs.SetActive(false);
        manager._prefabAlertMessages = ui("AlertMessage", prefabs, typeof(GUIAlertMessage));
        ui("Text", manager._prefabAlertMessages, typeof(TextMeshProUGUI));
        ui("AlertMessages", both, typeof(GUIAlertMessageManager));
        both.SetActive(true);

        GameObject confirmation = ui("GUIConfirmationDialog", both, typeof(CanvasGroup));
        GameObject dialog = ui("Dialog", confirmation);
        ui("Text", path(dialog, "Header/Text"), typeof(TextMeshProUGUI));
        ui("MainText", dialog, typeof(TextMeshProUGUI));
        ui("Amount", ui("AcceptButton", dialog, typeof(Button)), typeof(TextMeshProUGUI));
        confirmation.AddComponent<GUIConfirmationDialog>();
    }

    // VillageScene: GUIManager with the pools' prefabs and the shared building HUD its Awake sets up, the IAP objects, and the shop.
    public static void Build()
    {
        GameObject prefabs = ui("Prefabs", null);
        prefabs.SetActive(false);
        GameObject guiManager = ui("GUIManager", null);
        guiManager.SetActive(false);
        GUIManager manager = guiManager.AddComponent<GUIManager>();
        manager._prefabInventoryItem = ui("InventoryItem", prefabs);
        manager._prefabInventoryItemActive = ui("InventoryItemActive", prefabs);
        manager._prefabRouletteInventoryItem = ui("RouletteInventoryItem", prefabs);
        manager._prefabChatMessage = ui("ChatMessage", prefabs);
        manager._prefabShopBuildingElemnt = buildingCell(shopCell<GUIShopBuildingElement>(prefabs, false));
        manager._prefabShopResourceElemnt = shopCell<GUIShopResourceElement>(prefabs, true);
        manager._prefabShopBillingElemnt = shopCell<GUIShopBillingElement>(prefabs, true);
        manager._prefabShopShieldElemnt = shopCell<GUIShopShieldElement>(prefabs, false);
        manager._prefabChatPositionButtonElement = ui("ChatPositionButton", prefabs, typeof(GUIChatPositionButton)).GetComponent<GUIChatPositionButton>();
        manager._sharedBuildingArrow = ui("MoveArrow", guiManager, typeof(MoveArrowParent)).GetComponent<MoveArrowParent>();
        manager._sharedBuildingArrow.fourArrows = new BHUDMoveArrow[0];
        GameObject construction = ui("Construction", guiManager);
        ui("Button", ui("ConstructionAcceptSprite", construction, typeof(Button)), typeof(Image));
        ui("ConstructionDeclineSprite", construction, typeof(Button));
        manager._sharedConstructionButtons = construction.AddComponent<BHUDConstruction>();
        manager._sharedUpgradeBar = new BHUDUpgradeBarParent[0];
        manager._sharedRemoveBar = new BHUDRemoveBarParent[0];
        manager._sharedBHUDNameText = new BHUDNameParent[0];
        manager._sharedBHUDLevelText = new BHUDLevelParent[0];
        guiManager.SetActive(true);

        // The buttons over a selected building; they join GUIManager in their Awake.
        GameObject buttons = ui("GUIBuildingButtons", null);
        buttons.SetActive(false);
        ui("BackGroundButton", buttons, typeof(Image));
        ui("Buttons", buttons);
        GUIBuildingButtonsManager buttonsManager = buttons.AddComponent<GUIBuildingButtonsManager>();
        buttonsManager._buttonsPerBuildings = new List<GUIBuildingButtonsINFO>();
        buttonsManager._standarsButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON>();
        buttonsManager._upgradeButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON>();
        buttonsManager._removeButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON>();
        buttons.SetActive(true);

        vg_IAPManagers iap = ui("vg_IAPManagers", null).AddComponent<vg_IAPManagers>();
        foreach (BillingShopModel b in BaseModel<BillingShopModel>.getAllExcelRows())
        {
            iap.products.Add(new vg_IAPManagers.IAPProduct(b.Name, ProductType.Consumable));
        }

        GameObject canvas = ui("ShopCanvas", null);
        canvas.SetActive(false);
        GameObject shopGo = ui("GUIShop", canvas, typeof(CanvasGroup));
        foreach (string category in new[] { "Army", "Defense", "Resource", "Treasure", "Shield" })
        {
            GameObject c = ui(category + "Category", path(shopGo, "Dialog/Categories"));
            ui("NotificationBadge", c);
            ui("NotificationNumber", c, typeof(TextMeshProUGUI));
        }
        GameObject dialogGo = ui("GUIShopDialog", canvas, typeof(CanvasGroup));
        ui("Text", path(dialogGo, "Dialog/Header/Text"), typeof(TextMeshProUGUI));
        ui("Back", path(dialogGo, "Dialog/Header"));
        path(dialogGo, "Dialog/Categories").AddComponent<ScrollRect>();
        ui("List", path(dialogGo, "Dialog/Categories"), typeof(UIList));
        dialogGo.AddComponent<GUIShopDialog>();
        GUIShop shop = shopGo.AddComponent<GUIShop>();
        IAPHandler handler = ui("IAPHandler", null).AddComponent<IAPHandler>();
        handler._shop = shop;
        shop._iapHandler = handler;
        canvas.SetActive(true);
    }

    // A shop cell's prefab: header, graphic, reward and price, and its button.
    static T shopCell<T>(GameObject prefabs, bool reward) where T : GUIShopElement
    {
        GameObject cell = ui(typeof(T).Name, prefabs, typeof(Image), typeof(UIButton));
        ui("Text", path(cell, "Header"), typeof(TextMeshProUGUI));
        ui("Graphic", path(cell, "Content"), typeof(Image));
        ui("Price", path(cell, "Footer/Resources"), typeof(TextMeshProUGUI));
        ui("ResourceImage", path(cell, "Footer/Resources"), typeof(Image), typeof(TextMeshProUGUI));
        if (reward)
        {
            ui("RewardImage", ui("Reward", path(cell, "Content"), typeof(TextMeshProUGUI)), typeof(Image));
        }
        return cell.AddComponent<T>();
    }

    // A building's cell also shows its build time, how many are built, its experience, a second price, an info side and storage/collector images.
    static GUIShopBuildingElement buildingCell(GUIShopBuildingElement cell)
    {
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
