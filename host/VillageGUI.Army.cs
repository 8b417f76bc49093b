// Stand-in for the army's GUI objects of the village scene: the barrack, spell house, research lab and defence army dialogs under the
// building-dialog manager, the army camp's dialog, and the elements these dialogs make their lists of.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class VillageGUI
{
    // The dialogs that the barrack's, spell house's, research lab's and defence army's buttons open (GUIBuildingDialogManager).
    static partial void buildArmyDialogs(GameObject buildingDialogManager)
    {
        GameObject prefabs = ui("ArmyPrefabs", null);
        prefabs.SetActive(false);
        buildBarrackDialog(buildingDialogManager, prefabs);
        buildSpellDialog(buildingDialogManager, prefabs);
        buildResearchLabDialog(buildingDialogManager, prefabs);
        buildDefenseArmyDialog(buildingDialogManager, prefabs);
    }

    // A building dialog of the given type: its header text and a close button (GUIBuildingDialog.Awake).
    static T buildingDialog<T>(GameObject manager, string name, GUIBuildingDialog.DIALOG_TYPE type, string close = "CloseButton") where T : GUIBuildingDialog
    {
        GameObject go = ui(name, manager, typeof(CanvasGroup));
        ui("Text", path(go, "Dialog/Header/Text"), typeof(TextMeshProUGUI));
        T dialog = go.AddComponent<T>();
        dialog._type = type;
        onClick(ui(close, path(go, "Dialog/Header"), typeof(Button)), dialog.hide);
        return dialog;
    }

    static GameObject texts(GameObject parent, params string[] names)
    {
        foreach (string name in names)
        {
            path(parent, name).AddComponent<TextMeshProUGUI>();
        }
        return parent;
    }

    static GameObject images(GameObject parent, params string[] names)
    {
        foreach (string name in names)
        {
            path(parent, name).AddComponent<Image>();
        }
        return parent;
    }

    // The troops to train (each held or tapped, GUIHoldElement), the queue with its remove buttons, the time bar and finish now.
    static void buildBarrackDialog(GameObject manager, GameObject prefabs)
    {
        GUIBarrackDialog dialog = buildingDialog<GUIBarrackDialog>(manager, "BarrackDialog", GUIBuildingDialog.DIALOG_TYPE.BARRACK, "Exit");
        GameObject go = dialog.gameObject;
        ui("UnitList", path(go, "Dialog/Content/UnitButtons"), typeof(UIList));
        GameObject production = ui("UnitProduction", path(go, "Dialog/Content"));
        ui("NoProductionText", production);
        GameObject queue = ui("Production", production);
        ui("UnitList", queue, typeof(UIList));
        ui("PauseProductionText", queue);
        texts(queue, "FinishElemnts/RemainingTime", "FinishElemnts/FinishButton/Text", "TrainingQueue", "HousingAfterTraining", "Bar/Text/Text");
        images(queue, "FinishElemnts/FinishButton", "Bar/bar");
        GUIBarrackProduction barrackProduction = production.AddComponent<GUIBarrackProduction>();
        onClick(path(queue, "FinishElemnts/FinishButton").AddComponent<UIButton>().gameObject, barrackProduction.clickInFinishNow);

        GameObject unit = ui("Unit", prefabs, typeof(Image));
        texts(images(unit, "Graphic", "downImage", "Lock", "Cost/Resource"), "Cost", "LevelReq", "LevelText");
        holding(unit);
        dialog._prefabElemnt = unit.AddComponent<GUIBarrackDialogElemnt>();
        dialog._prefabElemnt._lockColor = new Vector4(0.5f, 0.5f, 0.5f, 1f);
        GameObject queued = texts(images(ui("QueuedUnit", prefabs), "Graphic"), "Amount");
        GUIBarrackProductionElemnt queuedUnit = queued.AddComponent<GUIBarrackProductionElemnt>();
        queuedUnit._removeElement = holding(ui("Remove", queued)).gameObject;
        dialog._prefabProductionElemnt = queuedUnit;
        dialog._prefabCommingSoonUnit = ui("CommingSoonUnit", prefabs);
    }

    // A button that acts on a tap and repeats while held.
    static GUIHoldElement holding(GameObject go)
    {
        GUIHoldElement hold = go.AddComponent<GUIHoldElement>();
        hold._startHold = 0.4f;
        hold._initialSpeed = 0.2f;
        return hold;
    }

    // The spell book, the four slots of the spells taken to battle (dragged in and out), the mana and its recharge, finished now or cancelled.
    static void buildSpellDialog(GameObject manager, GameObject prefabs)
    {
        GUISpellDialog dialog = buildingDialog<GUISpellDialog>(manager, "SpellDialog", GUIBuildingDialog.DIALOG_TYPE.SPELL);
        GameObject content = path(dialog.gameObject, "Dialog/Content");
        GameObject selection = ui("SpellSelection", content);
        slot(path(selection, "SpellBook"), 0, GUISpellSlot.SlotType.SPELL_BOOK);
        ui("SpellPages", path(selection, "SpellBook"));
        texts(selection, "Pages/PageIndex");
        for (int i = 0; i < SpellEquipped.MAX_SPELLS_EQUIPPED; i++)
        {
            GameObject equip = images(ui("SpellForBattle0" + (i + 1), path(selection, "SpellForBattle/Spells")), "Graphic", "Locked", "Selection");
            equip.AddComponent<GUISpellEquipElemnt>();
            slot(equip, i, GUISpellSlot.SlotType.SLOT);
        }
        ui("Draggable", selection);
        images(ui("DragSpell", selection), "Graphic").AddComponent<GUISpellDrag>();
        GUISpellSelection spellSelection = selection.AddComponent<GUISpellSelection>();
        onClick(ui("ArrowLeft", path(selection, "Pages"), typeof(Button)), spellSelection.clickInArrowLeft);
        onClick(ui("ArrowRight", path(selection, "Pages"), typeof(Button)), spellSelection.clickInArrowRight);
        onClick(ui("ButtonRechargeMana", content, typeof(Image), typeof(Button)), dialog.clickInRechargeMana);
        texts(content, "Mana/Text");
        // While a recharge runs: finish now, at its gems, and cancel (a mana a press, its gold returned).
        GameObject production = texts(images(ui("Production", content), "FinishNowButton", "CancelButton"), "FinishNowButton/Cost");
        onClick(path(production, "FinishNowButton").AddComponent<Button>().gameObject, dialog.clickInFinishNow);
        onClick(path(production, "CancelButton").AddComponent<Button>().gameObject, dialog.clickInCancel);

        GameObject spell = texts(images(ui("Spell", prefabs), "Graphic", "Equipped", "Locked"), "LevelText", "Locked/Text");
        spellSelection._prefab = spell.AddComponent<GUISpellElemnt>();
    }

    static void slot(GameObject go, int index, GUISpellSlot.SlotType type)
    {
        GUISpellSlot slot = go.AddComponent<GUISpellSlot>();
        slot._indexSlot = index;
        slot._slotType = type;
    }

    // The troops and spells to research (each opens the upgrade dialog), and the research in progress with its finish now.
    static void buildResearchLabDialog(GameObject manager, GameObject prefabs)
    {
        GUIResearchLabDialog dialog = buildingDialog<GUIResearchLabDialog>(manager, "ResearchLabDialog", GUIBuildingDialog.DIALOG_TYPE.RESEARCH_LAB);
        GameObject content = path(dialog.gameObject, "Dialog/Content");
        ui("List", path(content, "Bot/Scroll"), typeof(UIList));
        ui("NoProduction", path(content, "Top"));
        GameObject production = texts(images(ui("Production", path(content, "Top")), "ItemImage", "FinishNowButton"), "UpgradingUnitText", "TimeText", "FinishNowButton/Cost");
        GUIResearchLabProduction researchProduction = production.AddComponent<GUIResearchLabProduction>();
        onClick(path(production, "FinishNowButton").AddComponent<Button>().gameObject, researchProduction.clickInFinishNow);

        GameObject element = texts(images(ui("Research", prefabs, typeof(Image), typeof(Button)), "Graphic", "downImage", "Cost/Resource"), "LevelReq", "Cost", "Level");
        ui("MaxLevel", element);
        dialog._prefabElemnt = element.AddComponent<GUIResearchLabDialogElemnt>();
        onClick(element, dialog._prefabElemnt.clickInElement);
    }

    // The defence troops to choose from, the one chosen, and the choose button.
    static void buildDefenseArmyDialog(GameObject manager, GameObject prefabs)
    {
        GUIDefenseArmyDialog dialog = buildingDialog<GUIDefenseArmyDialog>(manager, "DefenseArmyDialog", GUIBuildingDialog.DIALOG_TYPE.DEFENSE_ARMY);
        GameObject content = path(dialog.gameObject, "Dialog/Content");
        ui("List", path(content, "LeftPanel/Scroll"), typeof(UIList)).transform.parent.gameObject.AddComponent<ScrollRect>();
        GameObject right = texts(images(path(content, "RightPanel"), "BigImage", "ChooseButton"), "UnitDesc", "ChooseButton/Text", "DefenseArmyLevelRequired");
        onClick(path(right, "ChooseButton").AddComponent<Button>().gameObject, dialog.clickInChoose);

        GameObject element = images(ui("DefenseUnit", prefabs, typeof(Image), typeof(Button)), "BG", "UnitImage", "PoblationImage", "downImage");
        dialog._prefabElemnt = texts(element, "Poblation", "LevelRequired", "Level", "AlreadyChoosen").AddComponent<GUIDefenseArmyElemnt>();
        onClick(element, dialog._prefabElemnt.clickInButton);
        dialog._prefabCommingSoonUnit = ui("CommingSoonUnit", prefabs);
    }

    // The army camp's dialog (its button opens it by name): the info dialog with the troops in the camps and their removal.
    static partial void buildArmyCampDialog(GameObject dialogs)
    {
        GUIInfoDataField field = dialogs.transform.Find("InfoDataField").GetComponent<GUIInfoDataField>();
        GUIArmyCampDataDialog dialog = infoDialog<GUIArmyCampDataDialog>(dialogs, "ArmyCampDataDialog", field);
        GameObject camp = path(dialog.gameObject, "Dialog/Content/Bot/ArmyCamp");
        ui("List", path(camp, "Scroll"), typeof(UIList));
        GameObject remove = texts(ui("RemoveUnit", camp), "RemoveText");
        onClick(ui("OkayButton", remove, typeof(Button)), dialog.clickInOkayButton);
        onClick(ui("CancelButton", remove, typeof(Button)), dialog.clickInCancelButton);
    }
}
