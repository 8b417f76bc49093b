/*
 * Turns the info panel into an upgrade preview. updateData sets the inherited _isUpgrade flag
 * before the base refresh, updateLeftTop shows the next level's big sprite, and updateBot clears
 * the description, prices the upgrade button and lists what the next level unlocks. Units and
 * spells count as research: their time, XP and level checks use the current model and the research
 * lab, while buildings use the next level and the town hall. updateUpgradeButton records in
 * _buttonBlock and _noLevel what is lacking. clickInUpgradeButton reads those flags to show a
 * level message, start a building upgrade, or go through checkForResearch, which may offer a gem
 * purchase first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;

public class GUIUpgradeDataDialog : GUIInfoDataDialog
{
    /// <summary>
    /// Footer widgets resolved in Awake: button image, the two cost texts and icons, upgrade time,
    /// and XP reward.
    /// </summary>
    private Image _imageUpgradeButton;
    private TextMeshProUGUI _costUpgradeButton;
    private Image _imageUpgradeButtonResource;
    private TextMeshProUGUI _costUpgradeButton2;
    private Image _imageUpgradeButtonResource2;
    private TextMeshProUGUI _timeTextToUpgrade;

    /// <summary>
    /// Reset in updateUpgradeButton, then OR-ed true by blockResource or blockLevel whenever a cost
    /// cannot be paid or the level check fails.
    /// </summary>
    private bool _buttonBlock;
    /// <summary>
    /// True only when the level requirement failed; the click handler uses it to tell a level block
    /// from a resource-only block.
    /// </summary>
    private bool _noLevel;

    private TextMeshProUGUI _expAmount;

    /// <summary>
    /// Container of the unlock list; hidden for buildings whose upgrades unlock nothing here.
    /// </summary>
    private Transform _unlockElements;

    protected override void Awake()
    {
        base.Awake();

        _imageUpgradeButton = transform.Find("Dialog/Footer/Button").GetComponent<Image>();
        // cost upgrade 1
        _costUpgradeButton = transform.Find("Dialog/Footer/Button/Resources01/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource = transform.Find("Dialog/Footer/Button/Resources01/Image").GetComponent<Image>();
        // cost upgrade 2
        _costUpgradeButton2 = transform.Find("Dialog/Footer/Button/Resources02/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource2 = transform.Find("Dialog/Footer/Button/Resources02/Image").GetComponent<Image>();

        _timeTextToUpgrade = transform.Find("Dialog/Footer/TimeText").GetComponent<TextMeshProUGUI>();

        _expAmount = transform.Find("Dialog/Footer/Experience/ExpAmount").GetComponent<TextMeshProUGUI>();

        _unlockElements = transform.transform.Find("Dialog/Content/Bot/UnlocksElements");
    }

    public override void updateHeaderText()
    {
        // The header names the level being reached: a current level of 4 puts "5" in place of
        // <level>.
        var level = new KeyValuePair<string, string>("<level>", (_commonModel.getLevel() + 1).ToString());

        string nameBuilding = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_DIALOG_HEADER, level);

        transform.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>().text = nameBuilding;
    }

    public override void updateData()
    {
        // Must be set before base.updateData so the inherited sections render in upgrade mode.
        _isUpgrade = true;
        base.updateData();


    }

    public override void updateLeftTop()
    {
        // Shows the sprite of the level being upgraded to, then applies the inherited sizing and
        // storage-image adjustments.
        Sprite upgradeSprite = _commonModel.getNextLevel().getUIBigSprite();

        _image.sprite = upgradeSprite;

        setImageSize();
        checkIfStorageImage();
    }

    public override void updateBot()
    {
        _description.text = string.Empty;

        updateUpgradeButton();

        // Items are only ever appended to the unlock list; clear, called from hide, is what
        // empties it between openings.
        updateDataByBuilding(_commonModel.getTID());
    }

    public override void hide()
    {
        // Clearing first keeps unlock items of this building from appearing when the dialog is
        // next opened.
        clear();
        base.hide();
    }

    private void clear()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        // Unity defers Destroy to the end of the frame, so destroying children while iterating the
        // transform does not skip any.
        foreach (Transform child in list.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void updateDataByBuilding(TID tid)
    {
        switch (tid)
        {
            case TID.TID_BUILDING_TOWN_HALL:
                updateDataTownHall();
                break;
            case TID.TID_BUILDING_BARRACK:
                updateDataBarrack();
                break;
            case TID.TID_BUILDING_DEFENSE_ARMY:
                updateDataDefenseArmy();
                break;
            case TID.TID_BUILDING_SPELL_HOUSE:
                updateDataSpellHouse();
                break;
            default:
                // Buildings other than these four show no unlock section.
                _unlockElements.gameObject.SetActive(false);
                break;
        }
    }

    private void updateDataDefenseArmy()
    {
        newUnitUnlockedInDefArmy();
        reorderList();
    }

    private void updateDataBarrack()
    {
        newUnitUnlocked();
        reorderList();
    }

    private void updateDataSpellHouse()
    {
        newSpellUnlocked();
        reorderList();
    }

    private void updateDataTownHall()
    {
        // Town hall lists both newly allowed buildings and traps; each call appends to the same
        // list.
        newBuildingUnlocked();
        newTrapUnlocked();

        reorderList();
    }

    private void newBuildingUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);

        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string resourcesPath = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(resourcesPath).GetComponent<GUINewItemAtUpgrade>();

        GUINewItemAtUpgrade item;
        int currTHLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amm;

        TID lastTID = TID.TID_NONE;

        Requirements _request = Singleton<Requirements>.Instance;


        ICommonModel newModel = null;
        // Only first-level rows are read. A row whose TID matches the previous row is skipped, so
        // each building type is considered once as long as rows of one type are adjacent.
        foreach (BuildingModel buildingModel in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
        {
            newModel = buildingModel;

            if (lastTID == newModel.getTID()) continue;

            lastTID = newModel.getTID();

            //Town hall
            if (lastTID == TID.TID_BUILDING_TOWN_HALL) continue;


            // Skip multi PVP towers now. May be some changes will happen and we would need to handle this separately.
            if (lastTID.ToString().ToLower().Contains("pve")) continue;

            // Counts how many more of this building the next town hall level allows, e.g. a
            // maximum of 2 now and 3 at the next level gives 1. A result of 0 or less adds no
            // item.
            amm = _request.getMaxAmountOfBuildingByTownHallLevel(buildingModel, currTHLevel + 1);
            amm -= _request.getMaxAmountOfBuildingByTownHallLevel(buildingModel, currTHLevel);

            if (amm <= 0) continue;

            item = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();

            item.transform.SetParent(list.transform);

            item.transform.localScale = Vector3.one;

            // The instantiated row's GameObject takes the model's name.
            item.name = buildingModel.getName();

            item.updateData(buildingModel, amm);
        }

        reorderList();
    }

    private void newTrapUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);

        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string resourcesPath = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(resourcesPath).GetComponent<GUINewItemAtUpgrade>();

        GUINewItemAtUpgrade item;
        int currTHLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amm;

        TID lastTID = TID.TID_NONE;

        Requirements _request = Singleton<Requirements>.Instance;


        ICommonModel newModel = null;
        // Same counting as for buildings, applied to first-level trap rows.
        foreach (TrapModel buildingModel in BaseModel<TrapModel>.getAllExcelRowsFirstLevel())
        {
            newModel = buildingModel;

            if (lastTID == newModel.getTID()) continue;

            lastTID = newModel.getTID();

            //Town hall
            if (lastTID == TID.TID_BUILDING_TOWN_HALL) continue;


            // Skip multi PVP towers now. May be some changes will happen and we would need to handle this separately.
            if (lastTID.ToString().ToLower().Contains("pve")) continue;

            amm = _request.getMaxAmountOfBuildingByTownHallLevel(buildingModel, currTHLevel + 1);
            amm -= _request.getMaxAmountOfBuildingByTownHallLevel(buildingModel, currTHLevel);

            if (amm <= 0) continue;

            item = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();

            item.transform.SetParent(list.transform);

            item.transform.localScale = Vector3.one;

            item.name = buildingModel.getName();

            item.updateData(buildingModel, amm);
        }

        reorderList();
    }

    private void newSpellUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);

        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string resourcesPath = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(resourcesPath).GetComponent<GUINewItemAtUpgrade>();

        GUINewItemAtUpgrade item;
        // The level the building reaches after upgrading.
        int currLevel = _commonModel.getLevel() + 1;
        bool flag;
        TID tid;
        Requirements req = Singleton<Requirements>.Instance;


        foreach (SpellModel model in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {

            tid = model.getTID();
            // True only for spells not buildable at the current level but buildable at the next.
            // Example: a spell first allowed at level 3 with the building at level 2 gives
            // currLevel 3, so it is listed.
            flag = !req.canBuildSpell(tid, currLevel - 1) && req.canBuildSpell(tid, currLevel);

            if (flag)
            {
                item = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();

                item.transform.SetParent(list.transform);

                item.transform.localScale = Vector3.one;

                item.name = model.Name;

                // Spells and units pass an amount of 0, unlike buildings and traps, which pass the
                // number of extra copies.
                item.updateData(model, 0);
            }
        }
    }

    private void newUnitUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);

        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string resourcesPath = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(resourcesPath).GetComponent<GUINewItemAtUpgrade>();

        GUINewItemAtUpgrade item;
        int currLevel = _commonModel.getLevel() + 1;
        bool flag;
        TID tid;
        Requirements req = Singleton<Requirements>.Instance;

        ICommonModel unitModel;

        foreach (UnitModel model in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            unitModel = model;

            // The barrack lists only "Attack" units; the defense army variant lists only "Defense"
            // units.
            if (((UnitModel)unitModel).UnitType != "Attack") continue;

            tid = model.TID;
            // Same newly-unlocked test as for spells: blocked at the current level, allowed at the
            // next.
            flag = !req.canBuildUnit(tid, 1, currLevel - 1) && req.canBuildUnit(tid, 1, currLevel);

            if (flag)
            {
                item = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();

                item.transform.SetParent(list.transform);

                item.transform.localScale = Vector3.one;

                item.name = model.Name;

                item.updateData(model, 0);
            }
        }
    }

    private void newUnitUnlockedInDefArmy()
    {
        _unlockElements.gameObject.SetActive(true);

        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        string resourcesPath = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade prefab = Resources.Load<GameObject>(resourcesPath).GetComponent<GUINewItemAtUpgrade>();

        GUINewItemAtUpgrade item;
        int currLevel = _commonModel.getLevel() + 1;
        bool flag;
        TID tid;
        Requirements req = Singleton<Requirements>.Instance;

        ICommonModel unitModel;



        foreach (UnitModel model in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            unitModel = model;

            if (((UnitModel)unitModel).UnitType != "Defense") continue;

            tid = model.TID;
            flag = !req.canBuildUnit(tid, 1, currLevel - 1) && req.canBuildUnit(tid, 1, currLevel);

            if (flag)
            {
                item = Instantiate(prefab.gameObject).GetComponent<GUINewItemAtUpgrade>();

                item.transform.SetParent(list.transform);

                item.transform.localScale = Vector3.one;

                item.name = model.Name;

                item.updateData(model, 0);
            }
        }
    }

    public void reorderList()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();

        // After the list lays out and resizes its rows, the scroll position is reset to
        // Vector2.zero.
        list.Reposition(true);

        list.resize(0, 0);

        ScrollRect scrollRect = list.transform.parent.GetComponent<ScrollRect>();

        scrollRect.normalizedPosition = Vector2.zero;

        // Scrolling is disabled when the content is narrower than the scroll view, so a short list
        // cannot be dragged.
        if (list.GetComponent<RectTransform>().sizeDelta.x < scrollRect.GetComponent<RectTransform>().sizeDelta.x)
        {
            scrollRect.enabled = false;
        }
        else
        {
            scrollRect.enabled = true;
        }
    }

    private void updateUpgradeButton()
    {
        // Research passes the current level to getTotalUpgradeInSec, buildings the next one, e.g.
        // level 3 gives 3 for research and 4 for a building.
        int currLevel = _commonModel.getLevel() + 1;
        float timeForConstruction = 0;

        if (isFromResearchLab(_commonModel))
        {
            timeForConstruction = _commonModel.getTotalUpgradeInSec(currLevel - 1);
        }
        else
        {
            timeForConstruction = _commonModel.getTotalUpgradeInSec(currLevel);
        }

        _timeTextToUpgrade.text = TimeUtils.getTimeString(timeForConstruction);

        // main resource
        Sprite sprite = ResourceModel.getResourceIcon(_commonModel.getResourceCost());

        _imageUpgradeButtonResource.sprite = sprite;
        _costUpgradeButton.text = "" + _commonModel.getUpgradeCost();

        // Both flags start false on every refresh; the checks below can only turn _buttonBlock on.
        _buttonBlock = false;
        _noLevel = false;

        // An unaffordable main cost turns its text red and blocks the button.
        if (!correctResource())
        {
            blockResource(true);
            _noLevel = false;
        }
        else
        {
            blockResource(false);
        }

        // second resource
        if (_commonModel.getCost2() > 0)
        {
            _costUpgradeButton2.gameObject.SetActive(true);
            _imageUpgradeButtonResource2.gameObject.SetActive(true);

            sprite = ResourceModel.getResourceIcon(_commonModel.getResourceCost2());

            _imageUpgradeButtonResource2.sprite = sprite;
            _costUpgradeButton2.text = "" + _commonModel.getUpgradeCost2();

            if (!correctResource(false))
            {
                blockResource(true, false);
                _noLevel = false;
            }
            else
            {
                blockResource(false, false);
            }
        }
        else
        {
            _costUpgradeButton2.gameObject.SetActive(false);
            _imageUpgradeButtonResource2.gameObject.SetActive(false);
        }

        // A failed level check sets _noLevel and greys the button image.
        if (!correctLevel())
        {
            _noLevel = true;
            blockLevel(true);
        }
        else
        {
            blockLevel(false);
        }

        string _exp = string.Empty;

        // Research shows the XP of the current model, a building that of its next level, matching
        // the time and level checks above.
        if (isFromResearchLab(_commonModel))
            _exp = _commonModel.getConstructionXP().ToString();
        else
            _exp = _commonModel.getNextLevel().getConstructionXP().ToString();

        _expAmount.text = _exp;
    }

    private bool correctResource(bool mainResource = true)
    {
        // mainResource picks which cost pair is checked against the player's stock.
        if (mainResource) return Singleton<Requirements>.Instance.haveEnoughResource(_commonModel.getResourceCost(), _commonModel.getUpgradeCost());

        return Singleton<Requirements>.Instance.haveEnoughResource(_commonModel.getResourceCost2(), _commonModel.getUpgradeCost2());
    }



    private void blockResource(bool block, bool mainResource = true)
    {
        // Never clears the flag, so one failing cost keeps the button blocked even if the other
        // passes.
        _buttonBlock |= block;
        if (block)
        {
            if (mainResource)
                _costUpgradeButton.color = Color.red;
            else
                _costUpgradeButton2.color = Color.red;
        }
        else
        {
            if (mainResource)
                _costUpgradeButton.color = Color.white;
            else
                _costUpgradeButton2.color = Color.white;

        }
    }

    private bool correctLevel()
    {
        ICommonModel nextLevel = null;
        // Research checks the current model against the research lab's level; buildings check
        // their next level against the town hall.
        TID tid = TID.TID_BUILDING_TOWN_HALL;

        if (isFromResearchLab(_commonModel))
        {
            tid = TID.TID_BUILDING_RESEARCH_LAB;
            nextLevel = _commonModel;
        }
        else
        {
            nextLevel = _commonModel.getNextLevel();
        }

        return Singleton<Requirements>.Instance.haveEnoughBuildingLevel(nextLevel, tid);
    }

    private void blockLevel(bool block)
    {
        _buttonBlock |= block;

        if (block)
            _imageUpgradeButton.color = Color.grey;
        else
            _imageUpgradeButton.color = Color.white;
    }

    public void clickInUpgradeButton()
    {

        // A level shortage only shows a message. A resource-only block (_noLevel false) still goes
        // on to upgradeBuilding or checkForResearch.
        if (_buttonBlock && _noLevel)
        {
            int level = 0;
            TID tid;

            if (isFromResearchLab(_commonModel))
            {
                tid = TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL;
                // The message names the required town hall level: the model's own for research,
                // the next level's for a building.
                level = _commonModel.getTHLevel();
            }
            else
            {
                tid = TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL;
                level = _commonModel.getNextLevel().getTHLevel();
            }

            KeyValuePair<string, string> param1 = new KeyValuePair<string, string>("<level>", level.ToString());

            string text = TextModel.findByNameAndReplaceLbs(tid, param1);

            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
        }
        else
        {
            if (!isFromResearchLab(_commonModel))
            {
                // Buildings are handed to the GUI manager's upgrade and the dialog closes.
                _GUIManager.upgradeBuilding(true);
                hide();
            }
            else
            {
                checkForResearch();
            }
        }
    }

    private enum TypeCommonModel
    {
        UNIT,
        BUILDING,
        TRAP,
        SPELL
    }

    private void checkForResearch()
    {
        // Uses the first research lab on the map and expects at least one to exist.
        ResearchLab research = (ResearchLab)Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0];

        // Only one research may run at a time; another request is refused with a message.
        if (research.isResearchingOn())
        {
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_ALREADY_RESEARCHING);

            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);

            return;
        }


        int cost = _commonModel.getUpgradeCost();
        EResource resource = _commonModel.getResourceCost();

        // Chekc for missing resources.

        if (!Singleton<Requirements>.Instance.haveEnoughResource(resource, cost))
        {
            // If not enogh resources check for buying

            int resourceCount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
            // Gems are priced for the shortfall, e.g. a cost of 1000 with 700 held prices 300. The
            // result is kept in a field so the dialog's amount callback and
            // spendGemsAndStartResearch use the same figure.
            _gemsToResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForResource(resource, resourceCount);

            // The purchase is offered only when haveEnoughResourceMaximum passes; otherwise the
            // max-storage message appears and nothing starts.
            if (Singleton<Requirements>.Instance.haveEnoughResourceMaximum(resource, cost))
            {
                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();

                info.oneButton = true;

                info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
                info.mainText = TID.TID_BUY_MISSING_RESOURCE;
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", resource.ToString()));

                // Accepting runs spendGemsAndStartResearch, and the button amount is read through
                // getGemsToResearch.
                info.acceptMethod = spendGemsAndStartResearch;

                info.buttonAmountMethod = getGemsToResearch;

                Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
            }
            else
            {
                string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);

                Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            }

            return;
        }

        startResearch();
    }

    private void spendGemsAndStartResearch()
    {
        // The shortfall is added to the player's resource and research starts only if spending the
        // gems succeeds. The shortfall is recomputed from the current amount, e.g. 1000 minus 700
        // held adds 300.
        bool gemsSpent = Singleton<GUIManager>.Instance.spendGems(_gemsToResearch);

        if (gemsSpent)
        {
            int cost = _commonModel.getUpgradeCost();
            EResource resourceCost = _commonModel.getResourceCost();

            int resourceCount = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resourceCost);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resourceCost, resourceCount,null);

            startResearch();
        }
    }

    /// <summary>
    /// Gem price computed in checkForResearch and read when the purchase is confirmed.
    /// </summary>
    int _gemsToResearch = 0;

    private int getGemsToResearch()
    {
        return _gemsToResearch;
    }

    private void startResearch()
    {
        ResearchLab research = (ResearchLab)Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0];

        // Hands the current model to the research lab, then closes the dialog.
        research.startResearch(_commonModel);

        hide();
    }

    private bool isFromResearchLab(ICommonModel model)
    {
        // The result comes from _commonModel's TID, which is also what every caller passes.
        return (TIDExtensions.isSpellTid(_commonModel.getTID()) || TIDExtensions.isUnitTid(_commonModel.getTID()));
    }
}
