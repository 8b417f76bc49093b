using System;
using System.Linq;
using CoL.Entities;
using GarnoVik.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// A new player's first start plays the tutorial as the game leads him through it: the battle that frees the caged old guy, the world
// map, training troops, building a tower, choosing his name; it ends in his village, and the next start goes straight there. Once he
// builds a spell house, its helper points the way from the house to its spells and to recharging mana, and ends there.
public class TutorialTests
{
    const string Gui = "Tutorial/GUI/Images/";
    const string Dialogs = "BuildingDialogs/GUIBuildingDialogManager/";

    static TutorialTests()
    {
        Assert.True(Village.Port > 0);
    }

    static Player player()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer();
    }

    static string log(StartRun run)
    {
        return string.Join("\n", Village.Warnings.Take(20).Concat(run.Lines.TakeLast(5)));
    }

    static string says(string tid)
    {
        return TextModel.findByNameAndReplaceLbs(tid);
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    // Frames in real time while the next scene comes from the server.
    static void loaded(Func<bool> shown, StartRun run)
    {
        Host.PaceInRealTime = true;
        Assert.True(Host.RunUntil(shown, 900, StartRun.FrameTime), log(run));
        Host.PaceInRealTime = false;
    }

    // A finger held on the battle field, or on a GUI element, for the given frames.
    static void holdOnField(Vector2 world, int frames)
    {
        Vector3 at = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Stationary });
        Host.RunFrames(frames, StartRun.FrameTime);
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
        Host.RunFrames(1, StartRun.FrameTime);
        Input.SetTouches();
    }

    static void hold(string element, int frames)
    {
        GameObject go = GameObject.Find(element);
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        Host.RunFrames(frames, StartRun.FrameTime);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
        Host.RunFrames(30, StartRun.FrameTime);
    }

    [Fact]
    public void ANewPlayerPlaysTheTutorialThroughToHisVillageAndTheNextStartGoesStraightThere()
    {
        string data = Village.TempDataDir();
        var run = new StartRun(data);
        Village.Warnings.Clear();
        Assert.True(run.Run(3000), log(run));
        SceneManager scenes = Singleton<SceneManager>.Instance;

        // The start ends in the tutorial's battle with the caged old guy's first text; a tap on it brings the second, another the hand.
        Assert.True(scenes.isAttack(), log(run));
        Assert.Equal(says("TID_TUTORIAL_BATTLE_0"), StartRun.TutorialText);
        Host.RunFrames(30, StartRun.FrameTime);
        Village.Press(Gui + "TextBoxRight");
        Assert.Equal(says("TID_TUTORIAL_BATTLE_1"), StartRun.TutorialText);
        Village.Press(Gui + "TextBoxRight");
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.Equal("Hold to deploy", text("Tutorial/WorldGUI/Hand/Text"));

        // A finger held on the field deploys the thirty footmen; the hand goes, the camp falls, the end dialog leads to the world map.
        BattleMap map = Singleton<BattleMap>.Instance;
        holdOnField(GridExtensions.gridSpaceToWorldSpace(58, 70, Constants.BATTLE_MAP_GRID_SPACE), 200);
        Assert.Equal(30, map.getAttackManager().getAttackItems().getItems()[0].getSpawnCount());
        Assert.False(Village.Shown("Tutorial/WorldGUI/Hand"));
        Assert.True(Host.RunUntil(() => Village.Shown("AttackGUIManager/EndDialog/Dialog/Footer/Exit"), 120 * 30, StartRun.FrameTime), log(run));
        Village.Press("AttackGUIManager/EndDialog/Dialog/Footer/Exit");
        loaded(() => scenes.isBigMapScene() && !scenes.isLoadingScene(), run);
        Host.RunFrames(60, StartRun.FrameTime);

        // On the world map the old guy sends him home: the home button with its arrow is all the HUD shows.
        Assert.Equal(says("TID_TUTORIAL_MAP_PREPARE"), StartRun.TutorialText);
        Assert.True(Village.Shown(Gui + "arrow"));
        Assert.False(Village.Shown("GUIManager/HUD/Counters/RightTopCounters/GoldCounter"));
        Village.Press("GUIManager/HUD/Buttons/HomeButton");
        loaded(() => scenes.isVillage() && !scenes.isLoadingScene(), run);
        Host.RunFrames(90, StartRun.FrameTime);

        // The barrack: its arrow, its troops button, a hold on the footman fills the queue, finish now for gems, and the exit.
        Assert.Equal(says("TID_TUTORIAL_VILLAGE_TRAIN_ARMY"), StartRun.TutorialText);
        Assert.True(Village.Shown("Tutorial/WorldGUI/arrow"));
        Village.Tap(run.Buildings().OfType<Barrack>().Single());
        Village.Press("BuildingsButtons/Buttons/BarrackTroopsButton");
        const string barrack = Dialogs + "BarrackDialog/Dialog/";
        hold(barrack + "Content/UnitButtons/UnitList/Unit Footman", 300);
        Assert.Equal("20/20", text(barrack + "Content/UnitProduction/Production/TrainingQueue"));
        Village.Press(barrack + "Content/UnitProduction/Production/FinishElemnts/FinishButton");
        Assert.Equal(20, player().getResourceM().getCurrentValue(EResource.POBLATION));
        Village.Press(barrack + "Header/Exit");
        Host.RunFrames(90, StartRun.FrameTime);

        // The shop's defences lead to the archer tower (the list held still), placed, accepted and finished now for gems.
        Assert.Equal(says("TID_TUTORIAL_VILLAGE_BUILD_TOWER"), StartRun.TutorialText);
        Village.Press("GUIManager/HUD/Buttons/ShopButton");
        Village.Press("ShopCanvas/GUIShop/Dialog/Categories/DefenseCategory");
        ScrollRect shopScroll = GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories").GetComponent<ScrollRect>();
        Assert.False(shopScroll.horizontal);
        Village.Press("ShopCanvas/GUIShopDialog/Dialog/Categories/List/Archer Tower");
        Host.RunFrames(30, StartRun.FrameTime);
        Village.Press("GUIManager/Construction/ConstructionAcceptSprite");
        Village.Press("BuildingsButtons/Buttons/FinishNowButton");
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Host.RunFrames(60, StartRun.FrameTime);

        // His name: too short, the game's message and the dialog stays; then kept, and the old guy's last words end the tutorial.
        Assert.Equal(says("TID_TUTORIAL_VILLAGE_CHOOSE_NAME"), StartRun.TutorialText);
        Village.Press(Gui + "TextBox");
        Host.RunFrames(60, StartRun.FrameTime);
        const string name = "Tutorial/GUI/TutorialSetNameDialog/Dialog/Content/";
        InputField input = GameObject.Find(name + "InputField").GetComponent<InputField>();
        input.text = "Al";
        Village.Press(name + "DoneButton");
        Assert.Contains(says("TID_SET_NAME_LESS_THAN_3_CHAR"), Village.Messages());
        input.text = "Aldric";
        Village.Press(name + "DoneButton");
        Host.RunFrames(90, StartRun.FrameTime);
        Assert.Equal(says("TID_TUTORIAL_FINISH"), StartRun.TutorialText);
        Village.Press(Gui + "TextBox");
        Host.RunFrames(150, StartRun.FrameTime);
        Assert.Null(GameObject.Find("Tutorial"));
        // The shop's list, held still while the arrow pointed at the tower, scrolls again.
        Assert.True(shopScroll.horizontal);
        Assert.True(Village.Shown("GUIManager/HUD/Buttons/MapButton"));
        Assert.True(Village.Shown("GUIManager/HUD/Counters/ManaCounter"));
        Assert.Equal("Aldric", text("GUIManager/HUD/Counters/ExpCounter/PlayerName"));
        Assert.Equal(new[] { "Error: text must have between 3 and 12 characters" }, Village.Warnings);

        // The first chest's helper: an arrow over a treasure cart; the cart tapped, over the inventory button; the inventory opened, it ends.
        Host.RunFrames(30, StartRun.FrameTime);
        Assert.True(Village.Shown("BothGUIManager/GUIArrowWorld"));
        Transform arrow = GameObject.Find("BothGUIManager/GUIArrowWorld").transform;
        Caravan cart = player().getCaravanM().getCaravans().Single(c => c.isTreasureCaravan() && Math.Abs(c.transform.position.x - arrow.position.x) < 0.01f);
        Assert.Equal("0", SaveSys.getString("CHEST_COLLECTED", "0"));
        Village.TapAt(cart.transform.position);
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.False(Village.Shown("BothGUIManager/GUIArrowWorld"));
        Assert.True(Village.Shown("BothGUIManager/GUIArrowScreen"));
        Village.Press("GUIManager/HUD/Buttons/InventoryButton");
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.False(Village.Shown("BothGUIManager/GUIArrowScreen"));
        Assert.Equal("1", SaveSys.getString("CHEST_COLLECTED", "0"));
        const string items = "ItemCanvas/ItemsDialog/Dialog/Content/";
        GameObject.Find(items + "BotPanel/Scroll/List").transform.GetChild(0).GetComponent<GUIItemElement>()._normal.GetComponent<Button>().onClick.Invoke();
        Village.Press(items + "SelectionPanel/Selection/ButtonUseToken");
        Assert.True(Host.RunUntil(() => Village.Shown("ItemCanvas/ItemsDialog/RouletteInfo"), 300, StartRun.FrameTime), log(run));
        Village.Press("ItemCanvas/ItemsDialog/RouletteInfo/CloseButton");
        Assert.False(Village.ChecksFailed(), log(run));

        // The next start goes straight to the village, with what the tutorial did kept.
        run = new StartRun(data);
        Assert.True(run.Run(1500), log(run));
        Assert.True(scenes.isVillage());
        Assert.DoesNotContain(run.Tasks, t => t.id == TaskState.CheckTutorial);
        Assert.Contains(run.Tasks, t => t.id == TaskState.DownloadMoves);
        Assert.Equal("Aldric", player().getPlayerInfo().getPlayerName());
        Assert.Equal(20, player().getAttackSys().getUnitsCount());
        Assert.False(run.Buildings().Single(b => b.getCommonModel().getTID() == TID.TID_BUILDING_ARCHER_TOWER).getController().isCreating());
        Host.RunFrames(120, StartRun.FrameTime);
        Assert.Contains(player().getCaravanM().getCaravans(), c => c.isTreasureCaravan());
        Assert.False(Village.Shown("BothGUIManager/GUIArrowWorld"));
        Assert.Equal("1", SaveSys.getString("CHEST_COLLECTED", "0"));
    }

    [Fact]
    public void TheSpellHousesHelperPointsFromTheHouseToItsSpellsAndTheRechargeAndEndsThere()
    {
        StartRun run = Village.Start();
        Func<string> pointers = () => string.Join(",", new[] { "GUIArrowWorld", "GUIArrowScreen", "HandSpell" }.Where(p => Village.Shown("BothGUIManager/" + p)));
        Building spellHouse = build(TID.TID_BUILDING_SPELL_HOUSE, Vector2.zero);
        Assert.Equal("GUIArrowWorld", pointers());
        Assert.Equal(spellHouse.getCenter().x, GameObject.Find("BothGUIManager/GUIArrowWorld").transform.position.x, 1);
        build(TID.TID_BUILDING_MANA_STORAGE, new Vector2(-3.6f, 4.3f));

        // Selected, the arrow moves to its spells button; in its dialog a hand drags a spell to the battle slots; then the recharge's arrow.
        Village.Tap(spellHouse);
        Assert.Equal("GUIArrowWorld", pointers());
        Assert.Equal(GameObject.Find("BuildingsButtons/Buttons/SpellsButton").transform.position.x, GameObject.Find("BothGUIManager/GUIArrowWorld").transform.position.x, 1);
        Village.Press("BuildingsButtons/Buttons/SpellsButton");
        Host.RunFrames(20, StartRun.FrameTime);
        Assert.Equal("HandSpell", pointers());
        const string spells = Dialogs + "SpellDialog/Dialog/Content/";
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(GameObject.Find(spells + "SpellSelection/SpellBook/SpellPages/Page01/Spell Heal"), data, ExecuteEvents.beginDragHandler);
        GameObject slot = GameObject.Find(spells + "SpellSelection/SpellForBattle/Spells/SpellForBattle01");
        ExecuteEvents.Execute(slot, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(slot, data, ExecuteEvents.dropHandler);
        Host.RunFrames(20, StartRun.FrameTime);
        Assert.Equal("GUIArrowScreen", pointers());
        Village.Press(spells + "ButtonRechargeMana");
        Assert.Equal("", pointers());

        // Done, it does not come back: the dialog closed and the house selected again show no pointer.
        Village.Press(Dialogs + "SpellDialog/Dialog/Header/CloseButton");
        Village.Tap(spellHouse);
        Village.Tap(spellHouse);
        Assert.Equal("", pointers());
        Assert.Empty(Village.Warnings);
    }

    [Fact]
    public void TheFirstChestsHelperFollowsTheChestFromItsCartIntoTheOpenedInventoryAndEndsThere()
    {
        Village.Start();
        Host.RunFrames(120, StartRun.FrameTime);
        foreach (Caravan cart in player().getCaravanM().getCaravans())
        {
            Village.TapAt(cart.transform.position);
        }
        Assert.Equal("0", SaveSys.getString("CHEST_COLLECTED", "0"));
        Village.Press("GUIManager/HUD/Buttons/InventoryButton");
        Assert.Equal("1", SaveSys.getString("CHEST_COLLECTED", "0"));
        Assert.Empty(Village.Warnings);
    }

    // A building from the shop's army category, dragged to a free place, accepted and built; a tap lets it go.
    static Building build(TID tid, Vector2 drag)
    {
        Village.PressShopCell("Army", tid);
        var placed = (Building)Singleton<BuildingManager>.Instance.getCurrentBuilding();
        Village.Drag(placed, drag);
        Village.Press("GUIManager/Construction/ConstructionAcceptSprite");
        Assert.True(Host.RunUntil(() => !placed.getController().isCreating(), 15 * 30, StartRun.FrameTime));
        Village.Tap(placed);
        return placed;
    }
}
