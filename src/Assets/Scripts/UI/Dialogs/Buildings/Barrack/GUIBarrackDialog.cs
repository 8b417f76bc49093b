/*
 * Builds the barrack's training panel. On wake it fills a UIList with one button per first-level
 * unit row of type "Attack", then pads the list with placeholder tiles up to ten slots. updateData
 * binds the dialog to a Barrack and refreshes the header, the buttons and the production queue. It
 * also subscribes to every training resource, so button costs are rechecked when amounts change;
 * hide drops those subscriptions. The button elements call back into clickInUnit, clickInInfo,
 * clickInRemove and clickInFinishNow, which queue units, offer a gem purchase for missing
 * resources, or pass the request to the Barrack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIBarrackDialog : GUIBuildingDialog
{
    public GUIBarrackDialogElemnt _prefabElemnt;
    public GUIBarrackProductionElemnt _prefabProductionElemnt;
    public GameObject _prefabCommingSoonUnit;

    Barrack _barrack;

    /// <summary>
    /// Training buttons in list order; updateData, checkAllCost and finishHold all walk this list.
    /// </summary>
    List<GUIBarrackDialogElemnt> _elements;
    List<Transform> _elementsCoomingSoon;

    GUIBarrackProduction _barrackProduction;

    UnitModel _lastUnitModel;

    UIList _list;

    /// <summary>
    /// Holds the resource types parsed from each attack unit's TrainingResource, one entry per
    /// unit. A resource shared by several units therefore appears more than once and is subscribed
    /// once per entry.
    /// </summary>
    List<EResource> _listResToListen;

    protected override void Awake()
    {
        base.Awake();

        _list = transform.Find("Dialog/Content/UnitButtons/UnitList").GetComponent<UIList>();
        _barrackProduction = transform.Find("Dialog/Content/UnitProduction").GetComponent<GUIBarrackProduction>();
        // The production panel receives this dialog and the queue element prefab here, before any
        // updateData call reaches it.
        _barrackProduction.init(this, _prefabProductionElemnt);
        _elements = new List<GUIBarrackDialogElemnt>();
        _elementsCoomingSoon = new List<Transform>();

        _enableInfo = true;

        // Units are generated before the placeholders because the placeholder count depends on
        // _elements.Count.
        generateUnits();
        generateCommingSoonUnits();
    }

    void generateUnits()
    {
        List<UnitModel> _models = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
        _listResToListen = new List<EResource>();

        for (int i = 0; i < _models.Count; i++)
        {
            UnitModel model = _models[i];
            if (string.IsNullOrEmpty(model.UnitType) == false && model.UnitType.CompareTo("Attack") == 0)
            {
                _elements.Add(generateElement(model, _list.transform));
                // TrainingResource is upper-cased before parsing, so the row value must match an
                // EResource member name once in capitals; an unknown name makes Enum.Parse throw.
                EResource res = (EResource)System.Enum.Parse(typeof(EResource), model.TrainingResource.ToUpper());
                _listResToListen.Add(res);
            }
        }
        _list.Reposition(true);
    }

    void generateCommingSoonUnits()
    {
        // Fills the list up to ten tiles: seven attack units give three placeholders, and ten or
        // more give a zero or negative length and no placeholders.
        int length = 10 - _elements.Count;
        for (int i = 0; i < length; i++)
        {
            _elementsCoomingSoon.Add(generateCommingSoonElement(_list.transform));
        }
        _list.Reposition(true);
    }

    void clearAllUnits()
    {
        for (int i = 0; i < _elements.Count; i++)
        {
            Object.DestroyImmediate(_elements[i].gameObject);
        }
        _elements.Clear();

        for (int i = 0; i < _elementsCoomingSoon.Count; i++)
        {
            Object.DestroyImmediate(_elementsCoomingSoon[i].gameObject);
        }
        _elements.Clear();
        _elementsCoomingSoon.Clear();
    }

    public override void updateData(BattleMapGameEntity entity)
    {
        // The cast assumes the entity is a Barrack; any other entity type throws
        // InvalidCastException.
        _barrack = (Barrack)entity;
        base.updateData(entity);

        // The header reads as the localized building name, then the localized word for level and
        // the level number in parentheses.
        string newText = TextModel.findByNameAndReplaceLbs(_barrack.getCommonModel().getNameTID());
        newText += " (" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL);
        newText += " " + _barrack.getCommonModel().getLevel() + ")";
        _headerText.text = newText;

        int barrackLevel = _barrack.buildingModel.Level;
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i].updateData(barrackLevel, true);
        }
        _barrackProduction.updateData(entity);

        // Listeners are added on every updateData and removed in hide, so the two calls stay
        // paired; each entry of _listResToListen is registered separately.
        for (int i = _listResToListen.Count - 1; i >= 0; i--)
        {
            DataPersistent.Instance.getMainPlayer().getResourceM().addListener(_listResToListen[i], changeInResource);
        }

    }

    public override void hide()
    {
        base.hide();
        for (int i = _listResToListen.Count - 1; i >= 0; i--)
        {
            DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(_listResToListen[i], changeInResource);
        }
        _barrackProduction.removeListener();
    }

    Transform generateCommingSoonElement(Transform parent)
    {
        Transform element = Object.Instantiate(_prefabCommingSoonUnit).transform;
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;

        return element;
    }

    GUIBarrackDialogElemnt generateElement(UnitModel info, Transform parent)
    {
        GUIBarrackDialogElemnt element = Object.Instantiate(_prefabElemnt);
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;

        element.init(this, info);
        return element;
    }

    int _remainingRes;
    int _gems;
    /// <summary>
    /// Runs as the accept action of the gem confirmation dialog and uses the _gems and
    /// _remainingRes values stored by clickInUnit. Nothing happens if spendGems reports failure.
    /// </summary>
    void spendGemsAndCreateUnit()
    {
        if (_GUIManager.spendGems(_gems))
        {
            EResource res = (EResource)System.Enum.Parse(typeof(EResource), _lastUnitModel.TrainingResource.ToUpper());
            ResourceModel model = BaseModel<ResourceModel>.FindByName(_lastUnitModel.TrainingResource);
            // The missing amount is added to the player's resource locally. The same purchase is
            // then sent as a BuyResources command, carrying the resource model's numeric TID and
            // the amount, before the unit is queued.
            DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res, _remainingRes);
            GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.BuyResources, this, ((int)model.TID).ToString(), _remainingRes.ToString());
            createUnit();
        }
    }

    /// <summary>
    /// Capacity is tested again here because spendGemsAndCreateUnit reaches this method later than
    /// clickInUnit's own test. If the queue is full, the unit is not added and no message is shown.
    /// </summary>
    void createUnit()
    {
        if (_barrack.canAddToProduction(_lastUnitModel.HousingSpace))
        {
            _barrack.addUnitToProduction(_lastUnitModel);
            checkAllCost();
        }
    }

    void checkAllCost()
    {
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i].checkCost();
        }
    }

    /// <summary>
    /// Resource listener callback: the current and max values are ignored, and every button
    /// rechecks its cost.
    /// </summary>
    public void changeInResource(int current, int max)
    {
        checkAllCost();
    }

    /// <summary>
    /// Throttle state for red error messages, recording the time and the unit TID of the last
    /// message shown.
    /// </summary>
    float _lastTimeShowMessage;
    float _timeIntervalErrorMessage = 0.5f;

    TID _lastTimeTID;

    /// <summary>
    /// block selects the level-required message, and enoughtRes tells whether the full training
    /// cost is available. _lastUnitModel is stored first because createUnit and the gem purchase
    /// both read it.
    /// </summary>
    public void clickInUnit(UnitModel unitInfo, bool block, bool enoughtRes)
    {
        _lastUnitModel = unitInfo;
        if (!block)
        {
            if (_barrack.canAddToProduction(_lastUnitModel.HousingSpace))
            {
                if (enoughtRes)
                {
                    createUnit();
                }
                else
                {
                    EResource res = (EResource)System.Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
                    // Works out the shortfall: a cost of 100 with 60 in store gives _remainingRes
                    // 40, which gemsForResource converts into the gem price shown in the dialog.
                    _remainingRes = unitInfo.TrainingCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(res);
                    _gems = DataPersistent.Instance.getMainPlayer().getResourceM().gemsForResource(res, _remainingRes);

                    GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                    info.oneButton = false;
                    info.headerText = TID.TID_CONFIRMATION_GEMS_FOR_TRAIN_UNIT_HEADER;
                    info.mainText = TID.TID_CONFIRMATION_GEMS_FOR_TRAIN_UNIT;
                    info.mainTextParameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("<number>", _gems.ToString()));
                    info.acceptMethod = new GUIConfirmationDialog.AcceptButton(spendGemsAndCreateUnit);
                    Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
                }
            }
            else
            {
                // Evaluates as (same unit and more than 0.5 s since the last message) or (a
                // different unit). Repeated taps on one unit show at most one message per half
                // second, while switching to another unit shows it at once.
                if (Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage && _lastTimeTID == unitInfo.TID || _lastTimeTID != unitInfo.TID)
                {
                    _lastTimeShowMessage = Time.realtimeSinceStartup;
                    _lastTimeTID = unitInfo.TID;
                    string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BARRACK_CAPACITY_FULL);
                    Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
                }
                // A full barrack also ends any press-and-hold in progress on the buttons.
                finishHold();
            }
        }
        else if (Time.realtimeSinceStartup - _lastTimeShowMessage > _timeIntervalErrorMessage && _lastTimeTID == unitInfo.TID || _lastTimeTID != unitInfo.TID)
        {
            _lastTimeShowMessage = Time.realtimeSinceStartup;
            _lastTimeTID = unitInfo.TID;
            KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", unitInfo.BuildingUnlockLevel.ToString());
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, level);
            Singleton<BothGUIManager>.Instance.showMessage(message, Color.red);
        }
    }

    /// <summary>
    /// Stops at the first element whose GUIHoldElement.finish returns true, leaving later elements
    /// untouched.
    /// </summary>
    public void finishHold()
    {
        bool finish = false;
        for (int i = 0; finish == false && i < _elements.Count; i++)
        {
            finish = _elements[i].GetComponent<GUIHoldElement>().finish();
        }
    }

    bool _enableInfo;
    public void clickInInfo(UnitModel unitInfo)
    {
        if (!_enableInfo) return;
        // The dialog is refreshed from the bound entity before the info dialog opens;
        // enableInfoButton can switch this path off.
        updateData(_bmEntity);
        _GUIManager.openDialog("GUIInfoDataDialog", unitInfo);
    }
    public void clickInRemove(UnitModel unitInfo)
    {
        _barrack.removeUnitToProduction(unitInfo);
    }

    public void clickInFinishNow(int gemsToFinish)
    {
        _barrack.finishProduction(gemsToFinish);
    }

    public void enableInfoButton(bool setEnable)
    {
        _enableInfo = setEnable;
    }
}
