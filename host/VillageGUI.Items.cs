// Stand-in for the item and shield GUI of the scenes: the HUD's shield counter and inventory button, the item dialog (GUIItemDialog)
// with its selection panel, chest roulette and prize panel, the active-items dialog, the inventory, active and roulette item prefabs,
// the shop's shield cell, the caravans' pool of the battle map and the touch on a caravan; with the child paths their code looks up
// and each button wired to its handler.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    static partial void buildItemGUI(string scene)
    {
        switch (scene)
        {
            case StartScenes.FirstScene:
                TouchOnCaravan touch = StartScenes.obj("TouchOnCaravan", GameObject.Find("TouchController"), typeof(TouchOnCaravan)).GetComponent<TouchOnCaravan>();
                touch._always = true;
                touch._priority = TouchController.Priority.BUILDING;
                touch._distanceToDetect = 1f;
                return;
            case "BattleMapScene":
                StartScenes.obj("CaravansPool", GameObject.Find("BattleMap").transform.Find("SwapActive/Pools").gameObject);
                return;
            case "VillageScene":
                break;
            default:
                return;
        }
        // Where the tutorial (TutorialDirector) finds them.
        GameObject hud = GameObject.Find("GUIManager/HUD");
        ui("Text", path(hud, "Counters/ShieldCounter"), typeof(TextMeshProUGUI)).transform.parent.gameObject.AddComponent<GUIShieldCounter>();
        GameObject button = ui("InventoryButton", path(hud, "Buttons"), typeof(Image), typeof(Button));
        ui("NotificationBadge", button);
        ui("NotificationText", button, typeof(TextMeshProUGUI));
        shownIn(button.AddComponent<GUIItemInventoryButton>(), EScene.Village);
        onClick(button, () => GUIManager.Instance.showItemDialog());

        GameObject canvas = ui("ItemCanvas", null);
        canvas.SetActive(false);
        buildItemDialog(canvas);
        buildActiveItemDialog(canvas);
        canvas.SetActive(true);
    }

    // GUIItemDialog.Awake's lists and counters, its selection panel (GUIItemSelectionPanel.showItem), the roulette (GUIChestSlotMachine.init)
    // and the prize panel (GUIChestItemInfoPanel.updateData).
    static void buildItemDialog(GameObject canvas)
    {
        GameObject go = ui("ItemsDialog", canvas, typeof(CanvasGroup));
        GUIItemDialog dialog = go.AddComponent<GUIItemDialog>();
        GameObject content = path(go, "Dialog/Content");
        foreach (string panel in new[] { "BotPanel", "BotPanelFiltered" })
        {
            ui("List", ui("Scroll", path(content, panel), typeof(ScrollRect)), typeof(UIList));
        }
        onClick(ui("CloseButton", path(go, "Dialog/Header"), typeof(Button)), dialog.hide);
        GameObject top = path(content, "TopPanel");
        onClick(ui("General", top, typeof(Button)), dialog.clickInCategoryGeneral);
        onClick(ui("Units", top, typeof(Button)), dialog.clickInCategoryAttack);
        onClick(ui("Defense", top, typeof(Button)), dialog.clickInCategoryDefense);
        ui("amount", path(top, "Units"), typeof(TextMeshProUGUI));
        ui("amount", path(top, "Defense"), typeof(TextMeshProUGUI));
        onClick(ui("ActiveItemsButton", top, typeof(Button)), () => GUIManager.Instance.showActiveItemDialog());

        GUIItemSelectionPanel selection = dialog._selectionPanel = ui("SelectionPanel", content, typeof(GUIItemSelectionPanel)).GetComponent<GUIItemSelectionPanel>();
        selection._noSelection = ui("NoSelection", selection.gameObject);
        selection._selection = ui("Selection", selection.gameObject);
        ui("typeIcon", selection._selection, typeof(Image));
        foreach (string text in new[] { "TextDescription", "TextName", "itemSpaceAmount" })
        {
            ui(text, selection._selection, typeof(TextMeshProUGUI));
        }
        GameObject use = ui("ButtonUseToken", selection._selection, typeof(Button));
        ui("Text", use, typeof(TextMeshProUGUI));
        onClick(use, dialog.clickUseToken);
        selection._infoButton = ui("InfoButton", selection._selection, typeof(Button));
        onClick(selection._infoButton, dialog.clickInInfoItem);
        onClick(ui("DestroyButton", selection._selection, typeof(Button)), dialog.clickInDestroyItem);
        selection._itemNormal = itemNormal(ui("Item", selection._selection));

        GameObject roulette = ui("Roulette", go, typeof(CanvasGroup));
        ui("List", ui("Scroll", roulette), typeof(UIList));
        dialog._roullette = roulette.AddComponent<GUIChestSlotMachine>();
        dialog._roullette._graphic = roulette.AddComponent<TreasureChestGraphic>();

        GameObject prize = ui("RouletteInfo", go, typeof(CanvasGroup));
        ui("TextDescription", prize, typeof(TextMeshProUGUI));
        ui("TextName", prize, typeof(TextMeshProUGUI));
        dialog._rouletteInfo = prize.AddComponent<GUIChestItemInfoPanel>();
        dialog._rouletteInfo._itemNormal = itemNormal(ui("Item", prize));
        onClick(ui("CloseButton", prize, typeof(Button)), dialog._rouletteInfo.hide);
    }

    // GUIActiveItemDialog.initElements: a counter and a list per item category.
    static void buildActiveItemDialog(GameObject canvas)
    {
        GameObject go = ui("ActiveItemsDialog", canvas, typeof(CanvasGroup));
        for (EItemCategory category = EItemCategory.UNITS; category != EItemCategory.SIZE; category++)
        {
            string name = category.ToString().ToLower();
            ui("amount", path(go, "Dialog/Content/TopPanel/" + name), typeof(TextMeshProUGUI));
            ui("List", ui("Scroll", path(go, "Dialog/Content/BotPanel/" + name + "/Category")), typeof(UIList));
        }
        GUIActiveItemDialog dialog = go.AddComponent<GUIActiveItemDialog>();
        onClick(ui("BackButton", path(go, "Dialog/Header"), typeof(Button)), dialog.clickInBack);
    }

    // An item's card (GUIItemItemNormal.updateData): picture, quality, level, the chest badge and the selection frame.
    static GUIItemItemNormal itemNormal(GameObject go)
    {
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
        ui("Graphic", go, typeof(Image));
        ui("QualityText", go, typeof(TextMeshProUGUI));
        ui("LevelText", go, typeof(TextMeshProUGUI));
        ui("NotificationBadge", go);
        ui("Selection", go);
        return go.AddComponent<GUIItemItemNormal>();
    }

    // The prefab of an inventory slot (GUIItemElement): its empty, locked (its body and the unlock button) and item faces.
    static GameObject inventoryItem(GameObject prefabs)
    {
        GameObject go = ui("InventoryItem", prefabs);
        GUIItemElement element = go.AddComponent<GUIItemElement>();
        element._normal = itemNormal(ui("Normal", go, typeof(Button)));
        onClick(element._normal.gameObject, element._normal.clickInItem);
        element._empty = ui("Empty", go, typeof(GUIItemItemEmpty)).GetComponent<GUIItemItemEmpty>();
        ui("Selection", element._empty.gameObject);
        element._lock = ui("Lock", go, typeof(GUIItemItemLock), typeof(Button)).GetComponent<GUIItemItemLock>();
        onClick(element._lock.gameObject, element._lock.clickInBody);
        ui("Selection", element._lock.gameObject);
        GameObject unlock = ui("ButtonUnlock", element._lock.gameObject, typeof(Button));
        ui("Text", unlock, typeof(TextMeshProUGUI));
        onClick(unlock, element._lock.clickInUnlock);
        return go;
    }

    // The prefab of an active item (GUIActiveItemElement.init): the item's card, its description side, category cost and time left;
    // its info and remove buttons.
    static GameObject activeItem(GameObject prefabs)
    {
        GameObject go = ui("InventoryItemActive", prefabs, typeof(GUIActiveItemElement));
        itemNormal(ui("ItemElementNormal", path(go, "Item")));
        ui("Text", path(go, "ItemInfo"), typeof(TextMeshProUGUI));
        ui("CategoryImage", go, typeof(Image));
        ui("CategoryCost", go, typeof(TextMeshProUGUI));
        ui("Remaining", path(go, "RemainingTime"), typeof(TextMeshProUGUI));
        GUIActiveItemElement element = go.GetComponent<GUIActiveItemElement>();
        onClick(ui("InfoButton", go, typeof(Button)), element.clickInInfo);
        onClick(ui("RemoveButton", go, typeof(Button)), element.clickInRemoveItem);
        return go;
    }

    // A shield's cell also shows the shield's time and, flipped, its name and description (GUIShopShieldElement.init).
    static GUIShopShieldElement shieldCell(GUIShopShieldElement cell)
    {
        ui("Time", path(cell.gameObject, "Footer"), typeof(TextMeshProUGUI));
        ui("Name", path(cell.gameObject, "Info"), typeof(TextMeshProUGUI));
        ui("Description", path(cell.gameObject, "Info"), typeof(TextMeshProUGUI));
        return cell;
    }
}
