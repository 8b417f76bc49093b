/*
 * Drives shield purchases and the item inventory through their buttons and the shared confirmation
 * dialog, as a player does. Each test then starts the village again on the same data folder to see
 * what the server kept. Chests come from the carts that reach the village. They open through a
 * roulette onto the prize the server names, and that prize is used, destroyed, or kept as an
 * active boost whose effect on collector rates is checked during and after its hour. One test
 * brings a chest home from an attack. The helpers press buttons and run a few frames afterwards so
 * the dialogs can update.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The shop's shields and the item inventory, driven as the player's clicks drive them; what the server keeps shows at a second start.
public class ItemTests
{
    const string Shield = "GUIManager/HUD/Counters/ShieldCounter/Text";
    const string Inventory = "GUIManager/HUD/Buttons/InventoryButton";
    const string Dialog = "ItemCanvas/ItemsDialog/";
    const string Selection = Dialog + "Dialog/Content/SelectionPanel/Selection/";
    /// <summary>
    /// This accept button of the shared confirmation dialog is pressed after each purchase,
    /// destroy, slot unlock and boost removal.
    /// </summary>
    const string Accept = "BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton";

    static ItemTests()
    {
        // Village.Port is read before any test calls Village.Start; the assertion only checks that
        // it is positive.
        Assert.True(Village.Port > 0);
    }

    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void ShieldsBoughtForGemsAddTheirTimeAndTooFewGemsOpenTheGemsDialog()
    {
        // This folder is reused by the second Start, which shows what the server kept.
        string data = Village.TempDataDir();
        Village.Start(data);
        Assert.Equal("No shield", text(Shield));
        int gems = resources().getCurrentValue(EResource.GEMS);

        GUIShopElement[] cells = openShields();
        Assert.Equal(new[] { "Shield 1 day", "Shield 2 days", "Shield 7 days" }, cells.Select(c => c.transform.Find("Header/Text").GetComponent<TextMeshProUGUI>().text));
        buy(cells[0]);
        Assert.Contains("Shield added: 1d", Village.Messages());
        // One day bought and its countdown already started, so the counter reads just under a day.
        Assert.Equal("23h 59m", text(Shield).Substring(0, 7));
        buy(openShields()[1]);
        Assert.StartsWith("2d 23h", text(Shield));
        // The one-day and two-day shields together cost 250 gems.
        Assert.Equal(gems - 250, resources().getCurrentValue(EResource.GEMS));

        // The seven-day shield costs more gems than remain. The gems dialog opens instead, and the
        // shield time is unchanged.
        buy(openShields()[2]);
        Assert.True(Village.Shown("BuildingDialogs/GUIGemsDialog"));
        Assert.StartsWith("2d 23h", text(Shield));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.StartsWith("2d 23h", text(Shield));
        Assert.Equal(gems - 250, resources().getCurrentValue(EResource.GEMS));
    }

    static ItemInventory inventory()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
    }

    [Fact]
    public void ChestsCartsBringOpenOnTheServersPrizeWhichIsUsedOrDestroyedAndKept()
    {
        string data = Village.TempDataDir();
        Village.Start(data);
        // 120 frames run before the carts are tapped; each tap on a cart puts its chest in the
        // inventory.
        Host.RunFrames(120, StartRun.FrameTime);
        foreach (Caravan cart in Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans())
        {
            Village.TapAt(cart.transform.position);
        }
        // Sorting the TIDs makes the check independent of the order in which the carts were
        // tapped.
        Assert.Equal(new[] { TID.TID_ITEM_CHEST_BUILDINGS, TID.TID_ITEM_CHEST_UNITS }, inventory().getItems().Select(i => i.getTID()).OrderBy(t => t));
        Assert.Equal("2", text(Inventory + "/NotificationText"));
        Item chest = inventory().getItems().First(i => i.getTID() == TID.TID_ITEM_CHEST_UNITS);
        // The troops a used chest brings are added to this count.
        int housing = resources().getCurrentValue(EResource.POBLATION);

        // The inventory button, the chest selected, opened: the roulette stops on the prize the server's answer names.
        Item prize = open(chest, "Troops chest");
        // The opened chest has become the item its model says it contains.
        Assert.Equal(chest.getContainsItemModel(), prize.getModel());

        // Used: its troops join the army.
        Village.Press(Selection + "ButtonUseToken");
        ItemModel troops = prize.getModel();
        Assert.Equal(housing + troops.UnitCount, resources().getCurrentValue(EResource.POBLATION));
        Assert.Contains(troops.UnitCount + " " + TextModel.findByNameAndReplaceLbs(UnitModel.FindByName(troops.SummonUnit).getNameTID()) + " of level 1 joined your army", Village.Messages());
        // The active-items dialog lists it with its text.
        Village.Press(Inventory);
        Village.Press(Dialog + "Dialog/Content/TopPanel/ActiveItemsButton");
        // The first row of the units category is the troops just used.
        Transform row = GameObject.Find("ItemCanvas/ActiveItemsDialog/Dialog/Content/BotPanel/units/Category/Scroll/List").transform.GetChild(0);
        Assert.Equal("The troops of this item join your army", row.Find("ItemInfo/Text").GetComponent<TextMeshProUGUI>().text);
        // Its info button shows the info of the troops it brought.
        press(row.Find("InfoButton"));
        // The info dialog's header is the summoned unit's name followed by its level.
        Assert.Equal(TextModel.findByNameAndReplaceLbs(UnitModel.FindByName(troops.SummonUnit).getNameTID()) + " (Level " + troops.UnitLevel + ")", text("BuildingDialogs/GUIInfoDataDialog/Dialog/Header/Text/Text"));
        Village.Press("BuildingDialogs/GUIInfoDataDialog/Dialog/Header/CloseButton");
        Village.Press("ItemCanvas/ActiveItemsDialog/Dialog/Header/BackButton");
        Village.Press(Dialog + "Dialog/Header/CloseButton");

        // The other chest destroyed: its slot is free.
        Village.Press(Inventory);
        Village.Press(Selection + "DestroyButton");
        Village.Press(Accept);
        // With both chests gone, every initially open slot is empty again.
        Assert.Empty(inventory().getItems());
        Assert.Equal(ItemInventory.INITIAL_OPEN_STORAGES, inventory().getAllItems().Count(i => i.isEmpty()));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        // After the restart, the used troops are still counted, no chest or cart comes back, and
        // the inventory stays empty.
        Village.Start(data);
        Assert.Empty(inventory().getItems());
        Assert.Empty(Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans());
        Assert.Equal(housing + troops.UnitCount, resources().getCurrentValue(EResource.POBLATION));
    }

    [Fact]
    public void ACollectorBoostFromAChestSpeedsItsCollectorsForItsHourAndIsKept()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Host.RunFrames(120, StartRun.FrameTime);
        // Only the buildings kart is tapped, so its chest lands in slot 0.
        Village.TapAt(Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans().Single(c => c._model.TID == TID.TID_CHEST_BUILDING_KART).transform.position);
        ItemModel boost = open(inventory().getItemByPos(0), "Buildings chest").getModel();
        Village.Press(Selection + "ButtonUseToken");
        Assert.Contains("Your collectors produce 100% more", Village.Messages());
        // The boost doubles the per-second rate. For example, a collector at 200 an hour goes from
        // 200/3600 to 400/3600 units a second.
        Assert.All(collectors(run, boost), c => Assert.Equal(2f * c.getResourcePerHour() / 3600f, c.getResourcePerSecond(), 5));
        Village.Press(Inventory);
        Village.Press(Dialog + "Dialog/Content/TopPanel/ActiveItemsButton");
        Assert.Equal("2/10", text("ItemCanvas/ActiveItemsDialog/Dialog/Content/TopPanel/buildings/amount"));

        // A locked slot unlocked for gems.
        int gems = resources().getCurrentValue(EResource.GEMS);
        // The slot at index INITIAL_OPEN_STORAGES is the first locked one. Unlocking it costs
        // FIRST_UNLOCK_GEMS and moves the start of the locked slots up by one.
        inventorySlot(ItemInventory.INITIAL_OPEN_STORAGES)._lock.transform.Find("ButtonUnlock").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Village.Press(Accept);
        Assert.Equal(gems - ItemInventory.FIRST_UNLOCK_GEMS, resources().getCurrentValue(EResource.GEMS));
        Assert.Equal(ItemInventory.INITIAL_OPEN_STORAGES + 1, inventory().getIndexStartLocked());

        // At the next start the boost goes on; past its hour it ends, and what the collectors made is what the server counts.
        run = Village.Start(data);
        Assert.All(collectors(run, boost), c => Assert.Equal(2f * c.getResourcePerHour() / 3600f, c.getResourcePerSecond(), 5));
        Assert.Equal(boost.TID, inventory().getAllActiveItems()[EItemCategory.BUILDINGS].getActiveItems().Single().getTID());
        Assert.Equal(ItemInventory.INITIAL_OPEN_STORAGES + 1, inventory().getIndexStartLocked());
        Assert.Equal(gems - ItemInventory.FIRST_UNLOCK_GEMS, resources().getCurrentValue(EResource.GEMS));
        // At 15 times speed with 1/3 s frames, each frame is five game seconds. Then 3600/5 + 10 =
        // 730 frames make 3650 s, just past the boost's hour. The finally block puts the time
        // scale back even if a frame throws.
        Time.timeScale = 15f;
        try
        {
            Village.RunFrames(3600 / 5 + 10, 1f / 3f);
        }
        finally
        {
            Time.timeScale = 1f;
        }
        Assert.Empty(inventory().getAllActiveItems()[EItemCategory.BUILDINGS].getActiveItems());
        BuildingResource collector = collectors(run, boost).First();
        // Once the boost has expired, the rate is the collector's own per-hour rate over 3600
        // again.
        Assert.Equal(collector.getResourcePerHour() / 3600f, collector.getResourcePerSecond(), 5);
        Assert.InRange(collector.getCollector().getAmount(), 400, 410);
        Village.Tap(collector);
        Assert.Equal(0, collector.getCollector().getAmount());
        int collected = resources().getCurrentValue(collector.getResource());
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        // The server's count, read at the next start, may differ from the collected amount by one
        // unit.
        Assert.InRange(resources().getCurrentValue(collector.getResource()), collected - 1, collected + 1);
        Assert.All(collectors(run, boost), c => Assert.Equal(c.getResourcePerHour() / 3600f, c.getResourcePerSecond(), 5));
    }

    [Fact]
    public void AnActiveBoostsRowShowsItsInfoAndIsRemovedOnceConfirmed()
    {
        const string Active = "ItemCanvas/ActiveItemsDialog/Dialog/Content/";
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Host.RunFrames(120, StartRun.FrameTime);
        foreach (Caravan cart in Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans())
        {
            Village.TapAt(cart.transform.position);
        }

        // The chest selected, a press on a locked card's body unselects it.
        Village.Press(Inventory);
        // Opening the inventory leaves the first chest selected, so its name panel is showing.
        Assert.True(Village.Shown(Selection + "TextName"));
        press(inventorySlot(ItemInventory.INITIAL_OPEN_STORAGES)._lock.transform);
        Assert.False(Village.Shown(Selection + "TextName"));
        Assert.True(Village.Shown(Dialog + "Dialog/Content/SelectionPanel/NoSelection"));
        // The troops chest, in the second slot, selected in the Units category and destroyed: the buildings chest stays.
        Assert.Equal(TID.TID_ITEM_CHEST_UNITS, inventory().getItemByPos(1).getTID());
        // The Units filter lists only the troops chest; its first row's normal card selects it.
        Village.Press(Dialog + "Dialog/Content/TopPanel/Units");
        press(GameObject.Find(Dialog + "Dialog/Content/BotPanelFiltered/Scroll/List").transform.GetChild(0).Find("Normal"));
        Village.Press(Selection + "DestroyButton");
        Village.Press(Accept);
        Assert.Equal(new[] { TID.TID_ITEM_CHEST_BUILDINGS }, inventory().getItems().Select(i => i.getTID()));
        Village.Press(Dialog + "Dialog/Header/CloseButton");

        // The remaining buildings chest is now in slot 0.
        Item boost = open(inventory().getItemByPos(0), "Buildings chest");
        Village.Press(Selection + "ButtonUseToken");
        Village.Press(Inventory);
        Village.Press(Dialog + "Dialog/Content/TopPanel/ActiveItemsButton");
        Transform row = GameObject.Find(Active + "BotPanel/buildings/Category/Scroll/List").transform.GetChild(0);
        // A boost summons nothing, so its info dialog opens with no model to show (GUIInfoDataDialog.updateData).
        press(row.Find("InfoButton"));
        Assert.True(Village.Shown("BuildingDialogs/GUIInfoDataDialog"));
        Village.Press("BuildingDialogs/GUIInfoDataDialog/Dialog/Header/CloseButton");

        // Its removal cancelled keeps it; accepted, it is gone.
        press(row.Find("RemoveButton"));
        // Cancelling the confirmation leaves the boost active and the count unchanged.
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/CancelButton");
        Assert.Equal(boost, inventory().getAllActiveItems()[EItemCategory.BUILDINGS].getActiveItems().Single());
        Assert.Equal("2/10", text(Active + "TopPanel/buildings/amount"));
        press(row.Find("RemoveButton"));
        Village.Press(Accept);
        Assert.Empty(inventory().getAllActiveItems()[EItemCategory.BUILDINGS].getActiveItems());
        Assert.Equal("0/10", text(Active + "TopPanel/buildings/amount"));
        // Accepting the removal drops the count and deletes the row from the list.
        Assert.Equal(0, GameObject.Find(Active + "BotPanel/buildings/Category/Scroll/List").transform.childCount);
        // Its collectors are back to their own rate, here and on the server: what one makes in ten minutes is
        // collected as the server counts it at the next start.
        BuildingResource[] boosted = collectors(run, boost.getModel());
        Assert.All(boosted, c => Assert.Equal(c.getResourcePerHour() / 3600f, c.getResourcePerSecond(), 5));
        // Replacing "Content/" gives the dialog's header back button,
        // ItemCanvas/ActiveItemsDialog/Dialog/Header/BackButton.
        Village.Press(Active.Replace("Content/", "Header/BackButton"));
        Village.Press(Dialog + "Dialog/Header/CloseButton");
        Village.RunFrames(600, 1f);
        Village.Tap(boosted[0]);
        Assert.Equal(0, boosted[0].getCollector().getAmount());
        int collected = resources().getCurrentValue(boosted[0].getResource());
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.InRange(resources().getCurrentValue(boosted[0].getResource()), collected - 1, collected + 1);
        Assert.Empty(inventory().getAllActiveItems()[EItemCategory.BUILDINGS].getActiveItems());
        Assert.Empty(inventory().getItems());
    }

    /// <summary>
    /// Ten frames after the click let the dialog react before the next check.
    /// </summary>
    static void press(Transform button)
    {
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Host.RunFrames(10, StartRun.FrameTime);
    }

    // The inventory button, the chest's card and its open button; the roulette runs until the prize panel shows the prize, which is closed.
    static Item open(Item chest, string name)
    {
        Village.Press(Inventory);
        inventorySlot(inventory().getAllItems().IndexOf(chest))._normal.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(name, text(Selection + "TextName"));
        Village.Press(Selection + "ButtonUseToken");
        Assert.True(Village.Shown(Dialog + "Roulette"));
        // The roulette gets up to 300 frames to stop; if it doesn't, the failure message lists the
        // warnings.
        Assert.True(Host.RunUntil(() => Village.Shown(Dialog + "RouletteInfo"), 300, StartRun.FrameTime), string.Join("\n", Village.Warnings));
        // The prize keeps the chest's item ID, so it is found under that ID after opening.
        Item prize = inventory().getItems().Single(i => i.getID() == chest.getID());
        Assert.Equal(prize.getName(), text(Dialog + "RouletteInfo/TextName"));
        Village.Press(Dialog + "RouletteInfo/CloseButton");
        return prize;
    }

    [Fact]
    public void AChestStolenInABattleComesHomeIntoTheInventory()
    {
        // The first start creates the village to be attacked; the second, on a new folder, is the
        // attacker.
        Village.Start();
        string defenderID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        StartRun run = Village.Start();
        SceneManager scenes = Singleton<SceneManager>.Instance;
        Village.Press("GUIManager/HUD/Buttons/MapButton");
        // Real-time pacing lets the server's answers arrive while the world map loads.
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene() && Singleton<BigMap>.Instance.getGraph().getNode(defenderID) != null, 900, StartRun.FrameTime));
        // The game's test attack (GUIDebugMenu) on that village with twenty footmen, who bring its town hall and its chest down; set down
        // beyond the food storage, they bring the gold storage down last.
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(Singleton<BigMap>.Instance.getGraph().getNode(defenderID).getBigMapNodeInfo());
        var army = new UnitProfiles();
        army.addUnits(TID.TID_FOOTMAN, 1, 20);
        new BattleMapScenesFlow().goTo(defenderID, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), army, 0);
        Assert.True(Host.RunUntil(() => scenes.isAttack() && !scenes.isLoadingScene(), 900, StartRun.FrameTime));
        Host.PaceInRealTime = false;
        Host.RunFrames(60, StartRun.FrameTime);
        // Twenty taps at column 130, on rows 60 to 98 two apart.
        for (int i = 0; i < 20; i++)
        {
            Village.TapAt(GridExtensions.gridSpaceToWorldSpace(130, 60 + 2 * i, Constants.BATTLE_MAP_GRID_SPACE));
        }
        BattleMap map = Singleton<BattleMap>.Instance;
        // The battle gets up to 240·30 = 7200 frames to end.
        Assert.True(Host.RunUntil(() => map.getAttackManager().getBattleController().isBattleEnded(), 240 * 30, StartRun.FrameTime));
        Assert.Equal(0, map.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL).Single().getHitPoints());

        // The end dialog's button back to the world map, its home button: the chest is in the inventory, the last one taken (the battle
        // sends one), the gold storage's.
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 300, StartRun.FrameTime));
        Village.Press("AttackGUIManager/EndDialog/Dialog/Footer/Exit");
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(() => scenes.isBigMapScene() && !scenes.isLoadingScene(), 900, StartRun.FrameTime));
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        Assert.True(Host.RunUntil(() => scenes.isVillage() && !scenes.isLoadingScene(), 900, StartRun.FrameTime));
        Host.PaceInRealTime = false;
        // Exactly one item, the chest the battle sent, is in the inventory after coming home.
        Item chest = inventory().getItems().Single();
        Assert.Equal(TID.TID_ITEM_CHEST_BUILDINGS, chest.getTID());
        Assert.True(chest.getModel().ContainsItem);
        Village.Press(Inventory);
        Assert.Equal(chest.getName(), text(Selection + "TextName"));
        Assert.Empty(Village.Warnings);
    }

    /// <summary>
    /// Keeps the resource collectors whose resource name equals the boost's ActivateBuff in upper
    /// case, which are the ones the boost speeds up.
    /// </summary>
    static BuildingResource[] collectors(StartRun run, ItemModel boost)
    {
        return run.Buildings().OfType<BuildingResource>().Where(b => b.isBuildingCollector() && boost.ActivateBuff.ToUpper() == b.getResource().ToString()).ToArray();
    }

    /// <summary>
    /// Slots are the list's children in inventory order, so child i is inventory slot i, locked
    /// ones included.
    /// </summary>
    static GUIItemElement inventorySlot(int index)
    {
        return GameObject.Find(Dialog + "Dialog/Content/BotPanel/Scroll/List").transform.GetChild(index).GetComponent<GUIItemElement>();
    }

    static GUIShopElement[] openShields()
    {
        // Opens the shop on its shield category and gives it 30 frames to build its cells.
        Singleton<GUIManager>.Instance.showShop("Shield");
        Host.RunFrames(30, StartRun.FrameTime);
        return GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").GetComponentsInChildren<GUIShopShieldElement>();
    }

    /// <summary>
    /// Clicks the cell, accepts the confirmation, and runs 30 frames so the purchase and its answer
    /// take effect.
    /// </summary>
    static void buy(GUIShopElement cell)
    {
        cell.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Village.Press(Accept);
        Host.RunFrames(30, StartRun.FrameTime);
    }
}
