using System;
using System.IO;
using System.Linq;
using PelriTor.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The shop's treasure category, driven as the player's clicks drive it: resource packs bought with gems, and gems bought through billing.
public class ShopTests
{
    [Fact]
    public void ResourcePacksAreBoughtWithGemsUpToTheStorage()
    {
        Village.Start();
        string dir = Application.persistentDataPath;
        try
        {
            buildShopGUI();
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gems = rm.getCurrentValue(EResource.GEMS);
            int gold = rm.getCurrentValue(EResource.GOLD);
            int maxGold = rm.getMaxValue(EResource.GOLD);

            // 10% of the gold storage, at the game's gem price for that amount.
            int pack = maxGold / 10;
            int price = GlobalsModel.getGemsForResource(pack, false);
            Assert.True(price > 0 && price < gems);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_10);
            Assert.Equal(gold + pack, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - price, rm.getCurrentValue(EResource.GEMS));

            // The full pack fills the storage and no more.
            gems = rm.getCurrentValue(EResource.GEMS);
            int fill = maxGold - rm.getCurrentValue(EResource.GOLD);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_FULL);
            Assert.Equal(maxGold, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - GlobalsModel.getGemsForResource(fill, false), rm.getCurrentValue(EResource.GEMS));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void GemsAreBoughtOnlyWhenTheStoreTakesThePayment()
    {
        Village.Start();
        string dir = Application.persistentDataPath;
        try
        {
            buildShopGUI();
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gems = rm.getCurrentValue(EResource.GEMS);
            BillingShopModel product = BaseModel<BillingShopModel>.getByTID(TID.TID_GEMS_PACK_1);

            // The billing stand-in answers unpaid: the purchase fails and no gems are given.
            clickBillingElement(TID.TID_GEMS_PACK_1);
            Assert.Equal(gems, rm.getCurrentValue(EResource.GEMS));

            StandInStore.ApproveNextPurchase(product.Name);
            clickBillingElement(TID.TID_GEMS_PACK_1);
            Assert.Equal(gems + product.Diamonds, rm.getCurrentValue(EResource.GEMS));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    // The shop button opens the treasure category; the pack's cell is clicked and the confirmation accepted.
    static void buyResourcePack(TID pack)
    {
        GUIShopElement element = openTreasureAndFind(pack);
        Assert.IsType<GUIShopResourceElement>(element);
        element.click();
        GUIConfirmationDialog confirmation = Singleton<BothGUIManager>.Instance.getConfirmationDialog();
        Assert.True(confirmation.isVisible());
        confirmation.clickInAccept();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    static void clickBillingElement(TID product)
    {
        GUIShopElement element = openTreasureAndFind(product);
        Assert.IsType<GUIShopBillingElement>(element);
        element.click();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    static GUIShopElement openTreasureAndFind(TID tid)
    {
        GUIManager gui = Singleton<GUIManager>.Instance;
        if (!gui.getGUIShop().transform.parent.Find("GUIShopDialog").gameObject.activeSelf)
        {
            gui.showShop("Treasure");
            Host.RunFrames(30, StartRun.FrameTime);
        }
        Transform list = GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").transform;
        return list.GetComponentsInChildren<GUIShopElement>().First(e => e.getData().getTID() == tid);
    }

    // The village's GUI for the shop, as the scene holds it: managers, the shop and its dialog, the cells' prefabs, the confirmation dialog and the IAP objects.
    static void buildShopGUI()
    {
        // The pools keep their prefabs as a fresh app would get them: those of an earlier test's scene are gone.
        PoolSystem.guiInventoryItemPrefabPool = PoolSystem.guiInventoryActiveItemPrefabPool = PoolSystem.guiRouletteInventoryItemPrefabPool = null;
        PoolSystem.guiMessagesPrefabPool = PoolSystem.guiChatMessagesPrefabPool = PoolSystem.guiGUIChatPosButtonPrefabPool = null;
        PoolSystem.guiGUIShopBuildingPrefabPool = PoolSystem.guiGUIShopResourcePrefabPool = null;
        PoolSystem.guiGUIShopBillingPrefabPool = PoolSystem.guiGUIShopShieldPrefabPool = null;

        GameObject both = ui("BothGUIManager", null);
        ui("PoolsContainer", both);
        both.AddComponent<BothGUIManager>();

        GameObject prefabs = ui("Prefabs", null);
        prefabs.SetActive(false);
        GameObject guiManager = ui("GUIManager", null);
        guiManager.SetActive(false);
        GUIManager manager = guiManager.AddComponent<GUIManager>();
        manager._prefabInventoryItem = ui("InventoryItem", prefabs);
        manager._prefabInventoryItemActive = ui("InventoryItemActive", prefabs);
        manager._prefabRouletteInventoryItem = ui("RouletteInventoryItem", prefabs);
        manager._prefabChatMessage = ui("ChatMessage", prefabs);
        manager._prefabShopBuildingElemnt = shopCell<GUIShopBuildingElement>(prefabs, false);
        manager._prefabShopResourceElemnt = shopCell<GUIShopResourceElement>(prefabs, true);
        manager._prefabShopBillingElemnt = shopCell<GUIShopBillingElement>(prefabs, true);
        manager._prefabShopShieldElemnt = shopCell<GUIShopShieldElement>(prefabs, false);
        manager._prefabChatPositionButtonElement = ui("ChatPositionButton", prefabs, typeof(GUIChatPositionButton)).GetComponent<GUIChatPositionButton>();
        manager._sharedBuildingArrow = ui("MoveArrow", guiManager, typeof(MoveArrowParent)).GetComponent<MoveArrowParent>();
        manager._sharedBuildingArrow.fourArrows = new BHUDMoveArrow[0];
        GameObject construction = ui("Construction", guiManager);
        ui("ConstructionAcceptSprite", construction, typeof(Button));
        ui("ConstructionDeclineSprite", construction, typeof(Button));
        manager._sharedConstructionButtons = construction.AddComponent<BHUDConstruction>();
        manager._sharedUpgradeBar = new BHUDUpgradeBarParent[0];
        manager._sharedRemoveBar = new BHUDRemoveBarParent[0];
        manager._sharedBHUDNameText = new BHUDNameParent[0];
        manager._sharedBHUDLevelText = new BHUDLevelParent[0];
        guiManager.SetActive(true);

        GameObject confirmation = ui("GUIConfirmationDialog", both, typeof(CanvasGroup));
        ui("Text", ui("Text", ui("Header", ui("Dialog", confirmation))), typeof(TextMeshProUGUI));
        ui("MainText", confirmation.transform.Find("Dialog").gameObject, typeof(TextMeshProUGUI));
        ui("Amount", ui("AcceptButton", confirmation.transform.Find("Dialog").gameObject, typeof(Button)), typeof(TextMeshProUGUI));
        confirmation.AddComponent<GUIConfirmationDialog>();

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
        Host.RunFrames(2, StartRun.FrameTime);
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
