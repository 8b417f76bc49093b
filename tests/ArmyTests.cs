using System.Linq;
using CoL.Entities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The army as the player raises it: troops trained in the barrack and kept in the army camps, mana and spells at the spell house,
// research at the research lab, the defence army's troops; and what the server keeps for the next start.
public class ArmyTests : System.IDisposable
{
    const string Buttons = "BuildingsButtons/Buttons/";
    const string Dialogs = "BuildingDialogs/GUIBuildingDialogManager/";
    const string Confirmation = "BothGUIManager/GUIConfirmationDialog/Dialog/";

    static ArmyTests()
    {
        Assert.True(Village.Port > 0);
    }

    public void Dispose()
    {
        Time.timeScale = 1f;
    }

    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    static Building building(StartRun run, TID tid)
    {
        return run.Buildings().First(b => b.getCommonModel().getTID() == tid);
    }

    static System.Collections.Generic.IList<Unit> army()
    {
        return Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
    }

    // A finger down and up on a GUI element, as the event system hands it to the element's handlers.
    static void tap(string element)
    {
        GameObject go = GameObject.Find(element);
        Assert.True(go != null && go.activeInHierarchy, element + " is not shown");
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    // A building bought from the shop where the shop puts it, or dragged from there to a free place, and built in its ten seconds.
    static Building build(string category, TID tid, Vector2 drag)
    {
        Village.PressShopCell(category, tid);
        var placed = (Building)Singleton<BuildingManager>.Instance.getCurrentBuilding();
        Village.Drag(placed, drag);
        Assert.True(placed.getController().canBuild());
        Village.Press("GUIManager/Construction/ConstructionAcceptSprite");
        Assert.True(placed.getController().isCreating());
        Assert.True(Host.RunUntil(() => !placed.getController().isCreating(), 15 * 30, StartRun.FrameTime));
        // The end of the work hides the building's buttons and leaves it selected: a tap lets it go.
        Village.Tap(placed);
        return placed;
    }

    static string text(string name)
    {
        return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void TroopsQueuedInTheBarrackAreTrainedIntoTheCampsAndTheArmyIsKept()
    {
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Building barrack = building(run, TID.TID_BUILDING_BARRACK);
        string units = Dialogs + "BarrackDialog/Dialog/Content/UnitButtons/UnitList/";
        string queue = Dialogs + "BarrackDialog/Dialog/Content/UnitProduction/Production/";
        Village.Tap(barrack);
        Village.Press(Buttons + "BarrackTroopsButton");

        // The archer wants a level 2 barrack; the queue holds 20 troops; those taken out are paid back.
        tap(units + "Unit Archer");
        Assert.Contains("Barrack level 2 required", Village.Messages());
        for (int i = 0; i < 21; i++)
        {
            tap(units + "Unit Footman");
        }
        Assert.Contains("The barrack's queue is full", Village.Messages());
        Assert.Equal("20/20", text(queue + "TrainingQueue"));
        Assert.Equal(500, resources().getCurrentValue(EResource.FOOD));
        for (int i = 0; i < 18; i++)
        {
            tap(queue + "UnitList/Unit Footman/Remove");
        }
        Assert.Equal("2/20", text(queue + "TrainingQueue"));
        Assert.Equal(950, resources().getCurrentValue(EResource.FOOD));

        // Trained one after the other, they join the army and head for the army camp.
        Assert.True(Host.RunUntil(() => army().Count == 2, 45 * 30, StartRun.FrameTime));
        Assert.Equal(TID.TID_BUILDING_ARMY_CAMP, army()[1].getBuildingAssociated().getCommonModel().getTID());
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.True(army()[1].getBrain().isGoalPresentDebug(GoalType.goal_move_to_army_camp));
        Assert.Equal(2, resources().getCurrentValue(EResource.POBLATION));
        Village.Press(Dialogs + "BarrackDialog/Dialog/Header/Exit");

        // The army camp lists the two footmen; one taken out and the removal confirmed, it leaves the army.
        const string camp = "BuildingDialogs/GUIArmyCampDataDialog/Dialog/";
        Village.Tap(building(run, TID.TID_BUILDING_ARMY_CAMP));
        Village.Press(Buttons + "ARMY_CAMP");
        Assert.Equal("X2", text(camp + "Content/Bot/ArmyCamp/Scroll/List/TID_FOOTMAN/AmountText"));
        tap(camp + "Content/Bot/ArmyCamp/Scroll/List/TID_FOOTMAN/Remove");
        Village.Press(camp + "Content/Bot/ArmyCamp/RemoveUnit/OkayButton");
        Village.Press(Confirmation + "AcceptButton");
        Assert.Contains("Troops removed", Village.Messages());
        Assert.Single(army());
        Assert.Equal(1, resources().getCurrentValue(EResource.POBLATION));
        Village.Press(camp + "Header/CloseButton");

        // With a food pack from the shop the barrack's upgrade is paid, and in a quarter of an hour the archer can join the queue.
        Village.PressShopCell("Treasure", TID.TID_RESOURCE_PACK_FOOD_10);
        Village.Press(Confirmation + "AcceptButton");
        Assert.Equal(1100, resources().getCurrentValue(EResource.FOOD));
        Village.Tap(barrack);
        Village.Press(Buttons + "UPGRADE");
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
        Time.timeScale = 15f;
        Assert.True(Host.RunUntil(() => barrack.getCommonModel().getLevel() == 2, 200, 1f / 3f));
        Time.timeScale = 1f;
        // As the end of a work leaves it (see build), a first tap lets the barrack go and a second selects it.
        Village.Tap(barrack);
        Village.Tap(barrack);
        Village.Press(Buttons + "BarrackTroopsButton");

        // A footman then an archer; the footman in training taken out, the archer trains in his place in its own time.
        tap(units + "Unit Footman");
        tap(units + "Unit Archer");
        tap(queue + "UnitList/Unit Footman/Remove");
        var training = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(barrack.getID());
        Assert.InRange(training.getTimeProtoypeInProgress().remainingSecPerUnit, 24f, 25f);
        tap(units + "Unit Archer");
        Assert.Equal("2/25", text(queue + "TrainingQueue"));
        // With no food left the archer's tap asks for gems; cancelled, nothing changes.
        int gems = resources().getCurrentValue(EResource.GEMS);
        tap(units + "Unit Archer");
        Assert.Equal("Not enough food", text(Confirmation + "Header/Text/Text"));
        Village.Press(Confirmation + "CancelButton");
        Assert.Equal("2/25", text(queue + "TrainingQueue"));
        Assert.Equal(gems, resources().getCurrentValue(EResource.GEMS));
        Assert.Equal(0, resources().getCurrentValue(EResource.FOOD));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));
        // Accepted, the missing food is bought for the gems and spent on the archer. CMDCheck holds the answer to BuyResources (the
        // food bought) against the food already spent: its one line (README, Left out); the server keeps what the client has.
        tap(units + "Unit Archer");
        Assert.Equal("Buy the missing food and train for 1 gems?", text(Confirmation + "MainText"));
        Village.Press(Confirmation + "AcceptButton");
        Assert.Equal("3/25", text(queue + "TrainingQueue"));
        Assert.Equal(gems - 1, resources().getCurrentValue(EResource.GEMS));
        Assert.Equal(0, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(new[] { "Warning: Check failed for food: 50 is not equal 0" }, Village.Warnings);

        run = Village.Start(data);
        Assert.Equal(TID.TID_FOOTMAN, army().Single().unitModel.TID);
        Assert.Equal(gems - 1, resources().getCurrentValue(EResource.GEMS));
        Assert.Equal(0, resources().getCurrentValue(EResource.FOOD));
        training = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(building(run, TID.TID_BUILDING_BARRACK).getID());
        Assert.Equal(3, training.getUnitProfiles().getUnitCount());
        Assert.Equal(TID.TID_ARCHER, training.getUnitProtoypeInProgress().tid);
        Assert.Equal(2, building(run, TID.TID_BUILDING_BARRACK).getCommonModel().getLevel());

        // The archers, trained after the start, join the army.
        Assert.True(Host.RunUntil(() => army().Any(u => u.unitModel.TID == TID.TID_ARCHER), 30 * 30, StartRun.FrameTime));
    }

    [Fact]
    public void TheSpellHouseRechargesManaAndASpellIsTakenToBattle()
    {
        const string spells = Dialogs + "SpellDialog/Dialog/Content/";
        const string heal = spells + "SpellSelection/SpellBook/SpellPages/Page01/Spell Heal";
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Building spellHouse = build("Army", TID.TID_BUILDING_SPELL_HOUSE, Vector2.zero);
        build("Army", TID.TID_BUILDING_MANA_STORAGE, new Vector2(-3.6f, 4.3f));
        int gold = resources().getCurrentValue(EResource.GOLD);
        Village.Tap(spellHouse);
        Village.Press(Buttons + "SpellsButton");
        Assert.Equal("0/5", text(spells + "Mana/Text"));

        // Five mana at a hundred gold each; the spell house makes one every ten seconds.
        Village.Press(spells + "ButtonRechargeMana");
        Assert.Equal(gold - 500, resources().getCurrentValue(EResource.GOLD));
        // Pressed again with the mana all on its way, it does nothing.
        Village.Press(spells + "ButtonRechargeMana");
        Assert.Equal(gold - 500, resources().getCurrentValue(EResource.GOLD));

        // The heal spell dropped on the third slot, still locked at this level, is not taken; dropped on the first it is.
        SpellEquipped equipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
        drag(heal, spells + "SpellSelection/SpellForBattle/Spells/SpellForBattle03");
        Assert.False(equipped.haveSpellsEquipped());
        drag(heal, spells + "SpellSelection/SpellForBattle/Spells/SpellForBattle01");
        Assert.Equal(TID.TID_SPELL_HEAL, equipped.getSpellByPos(0));
        // The dialog's counter follows the mana as it comes.
        Assert.True(Host.RunUntil(() => resources().getCurrentValue(EResource.MANA) == 1, 15 * 30, StartRun.FrameTime));
        Assert.Equal("1/5", text(spells + "Mana/Text"));
        Assert.True(Host.RunUntil(() => resources().getCurrentValue(EResource.MANA) == 2, 15 * 30, StartRun.FrameTime));
        Assert.Equal("2/5", text(spells + "Mana/Text"));
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        Assert.Equal(TID.TID_SPELL_HEAL, Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpellByPos(0));
        Assert.Equal(2, resources().getCurrentValue(EResource.MANA));
        var recharge = (Productions.ResourceProduction)Singleton<UnitProductionManager>.Instance.getProduction(building(run, TID.TID_BUILDING_SPELL_HOUSE).getID());
        Assert.Equal(3, recharge.nResourceUnits);

        // The recharge cancelled a mana a press gives its gold back; recharged and cancelled in part, the rest is finished now
        // for a gem and adds the mana still queued, each once.
        Village.Tap(building(run, TID.TID_BUILDING_SPELL_HOUSE));
        Village.Press(Buttons + "SpellsButton");
        gold = resources().getCurrentValue(EResource.GOLD);
        for (int i = 0; i < 3; i++)
        {
            Village.Press(spells + "Production/CancelButton");
        }
        Assert.Equal(gold + 300, resources().getCurrentValue(EResource.GOLD));
        Assert.False(Village.Shown(spells + "Production"));
        Village.Press(spells + "ButtonRechargeMana");
        Assert.Equal(gold, resources().getCurrentValue(EResource.GOLD));
        Village.Press(spells + "Production/CancelButton");
        Assert.Equal(gold + 100, resources().getCurrentValue(EResource.GOLD));
        int gems = resources().getCurrentValue(EResource.GEMS);
        Assert.Equal("1", text(spells + "Production/FinishNowButton/Cost"));
        Village.Press(spells + "Production/FinishNowButton");
        Assert.Equal("4/5", text(spells + "Mana/Text"));
        Assert.Equal(gems - 1, resources().getCurrentValue(EResource.GEMS));
        Assert.False(Village.Shown(spells + "Production"));
        Host.RunFrames(10, StartRun.FrameTime);
        Assert.True(Village.Warnings.Count == 0, string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        Assert.Equal(4, resources().getCurrentValue(EResource.MANA));
        Assert.Equal(gold + 100, resources().getCurrentValue(EResource.GOLD));
        Assert.Equal(gems - 1, resources().getCurrentValue(EResource.GEMS));
        Assert.Null(Singleton<UnitProductionManager>.Instance.getProduction(building(run, TID.TID_BUILDING_SPELL_HOUSE).getID()));
    }

    // A spell of the book dragged onto a slot and dropped there.
    static void drag(string spell, string slot)
    {
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(GameObject.Find(spell), data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(GameObject.Find(slot), data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(GameObject.Find(slot), data, ExecuteEvents.dropHandler);
        Host.RunFrames(1, StartRun.FrameTime);
    }

    [Fact]
    public void TheResearchLabUpgradesAFootmanAndTheResearchGoesOnAfterAStart()
    {
        const string lab = Dialogs + "ResearchLabDialog/Dialog/Content/";
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        Building researchLab = build("Army", TID.TID_BUILDING_RESEARCH_LAB, Vector2.zero);
        int food = resources().getCurrentValue(EResource.FOOD);
        Village.Tap(researchLab);
        Village.Press(Buttons + "RESEARCH");

        // The footman's research is paid; a second one, the archer's, waits for the lab.
        research(lab + "Bot/Scroll/List/Unit Footman");
        Assert.Equal(food - 500, resources().getCurrentValue(EResource.FOOD));
        Assert.True(Village.Shown(lab + "Top/Production"));
        research(lab + "Bot/Scroll/List/Unit Archer");
        Assert.Contains("The lab is already researching", Village.Messages());
        Assert.Equal(food - 500, resources().getCurrentValue(EResource.FOOD));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        // At the next start the lab still researches; finished now for gems the footman is at level 2.
        run = Village.Start(data);
        Village.Tap(building(run, TID.TID_BUILDING_RESEARCH_LAB));
        Village.Press(Buttons + "RESEARCH");
        Assert.Equal("Footman Level 2", text(lab + "Top/Production/UpgradingUnitText"));
        int gems = resources().getCurrentValue(EResource.GEMS);
        Village.Press(lab + "Top/Production/FinishNowButton");
        Village.Press(Confirmation + "AcceptButton");
        Assert.Equal(2, Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(TID.TID_FOOTMAN));
        Assert.True(resources().getCurrentValue(EResource.GEMS) < gems);

        // The barrack trains footmen of level 2 now, at their price.
        Village.Press(lab.Replace("Content/", "Header/CloseButton"));
        Village.Tap(building(run, TID.TID_BUILDING_BARRACK));
        Village.Press(Buttons + "BarrackTroopsButton");
        food = resources().getCurrentValue(EResource.FOOD);
        tap(Dialogs + "BarrackDialog/Dialog/Content/UnitButtons/UnitList/Unit Footman");
        Assert.Equal(food - 40, resources().getCurrentValue(EResource.FOOD));
        Assert.Equal(2, ((Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(building(run, TID.TID_BUILDING_BARRACK).getID())).getUnitProtoypeInProgress().level);
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));
    }

    [Fact]
    public void TheDefenseArmyTakesAnotherTroopAndKeepsIt()
    {
        const string defense = Dialogs + "DefenseArmyDialog/Dialog/Content/";
        string data = Village.TempDataDir();
        StartRun run = Village.Start(data);
        var defenseArmy = (DefenseArmy)build("Defense", TID.TID_BUILDING_DEFENSE_ARMY, Vector2.zero);
        Assert.Equal(TID.TID_DEFENSE_UNIT_WARDEN_F_SLING, defenseArmy.getUnitModel().TID);
        Assert.Equal(3, defenseArmy.getUnitCount());
        Village.Tap(defenseArmy);
        Village.Press(Buttons + "TROOPS");

        // The wardens chosen again are refused; the assassins (the second defence troop of the table) take their place.
        Village.Press(defense + "RightPanel/ChooseButton");
        Assert.Contains("This troop already defends", Village.Messages());
        GameObject.Find(defense + "LeftPanel/Scroll/List").GetComponentsInChildren<GUIDefenseArmyElemnt>()[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Village.Press(defense + "RightPanel/ChooseButton");
        Assert.Equal(TID.TID_ASSASIN, defenseArmy.getUnitModel().TID);
        Assert.Equal(2, defenseArmy.getUnitCount());
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        run = Village.Start(data);
        defenseArmy = (DefenseArmy)building(run, TID.TID_BUILDING_DEFENSE_ARMY);
        Assert.Equal(TID.TID_ASSASIN, defenseArmy.getUnitModel().TID);
        Assert.Equal(2, defenseArmy.getUnitCount());
    }

    // A troop of the research lab clicked (the handler of its button), and the upgrade dialog's button pressed.
    static void research(string element)
    {
        GameObject.Find(element).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Host.RunFrames(10, StartRun.FrameTime);
        Village.Press("BuildingDialogs/GUIUpgradeDataDialog/Dialog/Footer/Button");
    }
}
