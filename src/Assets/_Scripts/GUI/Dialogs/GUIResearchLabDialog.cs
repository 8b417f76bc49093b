/*
 * Builds a research lab dialog whose scrollable list holds one element per researchable unit and
 * spell, then refreshes those elements and a production panel from a ResearchLab entity. Awake
 * finds the child widgets and fills the list once. updateData binds the dialog to a lab,
 * subscribes to its OnResearchStart event and shows either the production panel or the idle
 * placeholder. Clicking an element records which unit or spell was picked and whether the lab
 * level suffices, then opens the upgrade data dialog unless the item is already at its last level.
 * canResearch reads that recorded state, so it only gives a meaningful answer after a
 * clickInElement call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIResearchLabDialog : GUIBuildingDialog
{
    public GUIResearchLabDialogElemnt _prefabElemnt;
    /// <summary>
    /// Filled in list order by generateElement; updateData refreshes every entry in it.
    /// </summary>
    public List<GUIResearchLabDialogElemnt> _allElements;
    UIList _list;

    GUIResearchLabProduction _production;
    GameObject _noProduction;
    GUIResearchLabItemInfoDialog _itemInfoDialog;

    SpellModel _spellModel;
    UnitModel _unitModel;
    ResearchLab _researchLab;
    EResource _res;
    int _remainignCost;
    int _gemsToResearch;
    /// <summary>
    /// Cached by updateData; canResearch reports an active research from this value instead of
    /// asking the lab again.
    /// </summary>
    bool _researching;
    /// <summary>
    /// Set by either clickInElement overload: true when the item's required lab level is at most
    /// the lab building's level.
    /// </summary>
    bool _enoughtLabLevel;

    protected override void Awake()
    {
        base.Awake();
        _allElements = new List<GUIResearchLabDialogElemnt>();
        _list = transform.Find("Dialog/Content/Bot/Scroll/List").GetComponent<UIList>();
        _production = transform.Find("Dialog/Content/Top/Production").GetComponent<GUIResearchLabProduction>();
        _noProduction = transform.Find("Dialog/Content/Top/NoProduction").gameObject;
        // The list is built once per dialog instance, before any lab is bound, so the elements
        // only receive lab data later through updateData.
        generateItems();
    }

    /// <summary>
    /// List order is attack units as the rows arrive, then defense units, then spells flagged for
    /// the lab. Defense units are gathered first and appended after the loop so they follow every
    /// attack unit. Units with a null or unrecognised type are logged and left out.
    /// </summary>
    void generateItems()
    {
        int i = 1;
        List<UnitModel> defensiveUnits = new List<UnitModel>();

        foreach (UnitModel aux in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            UnitModel unit = aux;
            if (unit.showInResearchLab())
            {
                if (unit.UnitType != null)
                {
                    if (unit.UnitType.CompareTo("Attack") == 0)
                    {
                        generateElement(unit);
                    }
                    else if (unit.UnitType.CompareTo("Defense") == 0)
                    {
                        defensiveUnits.Add(unit);
                    }
                    else
                    {
                        Debug.Log(unit.TID + " is category " + unit.UnitType + " not found, we only chek if Attack or Defense");
                    }
                }
                else
                {
                    Debug.Log(aux.TID + " doesnt have unit type in character excel");
                }
            }
        }
        foreach (UnitModel defensiveUnit in defensiveUnits)
        {
            UnitModel unit = defensiveUnit;
            generateElement(unit);
        }
        foreach (SpellModel aux in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {
            SpellModel spell = aux;
            if (spell.ShowInResearchLab)
            {
                generateElement(spell);
            }
        }
        // Runs only after every element has been parented, so the layout and size cover the whole
        // list.
        _list.Reposition();
        _list.resize(0, 0);
    }


    /// <summary>
    /// SetParent keeps the world transform and can leave a scaled local value, so the local scale
    /// is reset to one before init.
    /// </summary>
    GUIResearchLabDialogElemnt generateElement<T>(T t) where T : BaseModel<T>
    {
        GUIResearchLabDialogElemnt element = Instantiate(_prefabElemnt);
        element.transform.SetParent(_list.transform);
        element.transform.localScale = Vector3.one;
        element.init(this, t);
        _allElements.Add(element);
        return element;
    }

    public override void updateData(BattleMapGameEntity entity)
    {
        _researchLab = (ResearchLab)entity;

        _researching = _researchLab.isResearchingOn();
        // Removing before adding keeps exactly one subscription when updateData runs again for the
        // same lab, as onResearchStart does.
        _researchLab.OnResearchStart -= onResearchStart;
        _researchLab.OnResearchStart += onResearchStart;
        // Elements receive TID_NONE when nothing is being researched.
        TID tidResearch = TID.TID_NONE;
        if (_researching)
        {
            tidResearch = _researchLab.getElementResearching().getTID();
        }
        for (int i = 0; i < _allElements.Count; i++)
        {
            _allElements[i].updateData(_researchLab, _researching, tidResearch);
        }
        if (_researching)
        {
            _noProduction.SetActive(false);
            _production.gameObject.SetActive(true);
            // The lab's time planning id selects the TimePlanner from the global planner; the
            // panel is initialised with the researched element before it reads that timer.
            int timeID = _researchLab.getTimePlanningID();

            TimePlanner timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(timeID);
            _production.init(this, _researchLab.getElementResearching());
            _production.updateData(timePlanner);
        }
        else
        {
            _noProduction.SetActive(true);
            _production.gameObject.SetActive(false);
        }
    }

    public override void hide()
    {
        base.hide();
        // Needs updateData to have bound a lab first, since _researchLab is only set there.
        _researchLab.OnResearchStart -= onResearchStart;
    }

    /// <summary>
    /// Ignores the event arguments and rebuilds the whole view from the bound lab.
    /// </summary>
    void onResearchStart(TID tid, TimePlanner time)
    {
        updateData(_researchLab);
    }


    public void clickInElement(UnitModel unitInfo)
    {
        // After a click only one of _unitModel and _spellModel is non-null; canResearch picks the
        // level field from whichever one it is.
        _unitModel = unitInfo;
        _spellModel = null;
        _enoughtLabLevel = (unitInfo.ResearchLabLevel <= _researchLab.buildingModel.Level);
        // Example: a unit with 5 level rows at level 5 counts as maxed, so a red message is shown
        // and no dialog opens; at level 4 the upgrade dialog opens.
        bool maxedLevel = (BaseModel<UnitModel>.getLevelCount(_unitModel.TID) <= _unitModel.Level);
        if (maxedLevel)
        {
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_MAX_LEVEL);
            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            return;
        }
        _GUIManager.openDialog(GUIManager.Dialogs.UpgradeDataDialog, unitInfo);
    }

    /// <summary>
    /// Same flow as the unit overload, using the spell's LaboratoryLevel.
    /// </summary>
    public void clickInElement(SpellModel spellModel)
    {
        _spellModel = spellModel;
        _unitModel = null;
        _enoughtLabLevel = (spellModel.LaboratoryLevel <= _researchLab.buildingModel.Level);
        bool maxedLevel = (BaseModel<SpellModel>.getLevelCount(_spellModel.TID) <= _spellModel.Level);
        if (maxedLevel)
        {
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_MAX_LEVEL);
            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            return;
        }
        _GUIManager.openDialog(GUIManager.Dialogs.UpgradeDataDialog, spellModel);
    }

    /// <summary>
    /// Finishes the running research with the given gem spend, then redraws so the panels match the
    /// lab's new state.
    /// </summary>
    public void clickInFinishNow(int gemsSpended)
    {
        _researchLab.finishResearch(true, gemsSpended);
        updateData(_researchLab);
    }

    /// <summary>
    /// Checks run in order: an active research blocks first, then an insufficient lab level, whose
    /// message puts the required level in place of &lt;level&gt;. Relies on state set by updateData
    /// and the last clickInElement.
    /// </summary>
    public bool canResearch()
    {
        if (_researching)
        {
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_ALREADY_RESEARCHING);
            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            return false;
        }
        else if (!_enoughtLabLevel)
        {
            int level = _unitModel != null ? _unitModel.ResearchLabLevel : _spellModel.LaboratoryLevel;
            KeyValuePair<string, string> levelKey = new KeyValuePair<string, string>("<level>", level.ToString());
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL, levelKey);
            Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            return false;
        }
        return true;
    }
}
