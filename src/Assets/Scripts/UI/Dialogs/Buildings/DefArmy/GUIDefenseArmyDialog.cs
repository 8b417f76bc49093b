/*
 * Lets the player pick which unit a defense army building fields. updateData builds the left list
 * from unit rows chosen by the building's TID, pads it with placeholder tiles up to six, sets up
 * scrolling and the header, and then selects the unit the building currently uses. Clicking a unit
 * calls selectUnit, which moves the highlight and fills the right panel with the image,
 * description, choose button and level requirement. clickInChoose hands the selection to
 * DefenseArmy.changeUnitModel and hides the dialog. OnDisable destroys the list children and
 * clears the dictionary, so updateData rebuilds the list after each reopening.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIDefenseArmyDialog : GUIBuildingDialog
{
    public GUIDefenseArmyElemnt _prefabElemnt;
    public GameObject _prefabCommingSoonUnit;
    DefenseArmy _defArmy;
    UIList _list;

    /// <summary>
    /// Keyed by UnitModel reference, so a model at another level is a different key; selectUnit
    /// falls back to matching TIDs.
    /// </summary>
    Dictionary<UnitModel, GUIDefenseArmyElemnt> _elements;
    GUIBarrackUnitInfoDialog _unitInfoDialog;
    /// <summary>
    /// The element currently highlighted; clickInUnit and updateData unselect it before making a
    /// new selection.
    /// </summary>
    GUIDefenseArmyElemnt _unitSelected;

    /// <summary>
    /// _unitModelSelected is the unit shown in the right panel, while _defArmyUnitInfoSelected is
    /// the one the building already uses; clickInChoose compares the two.
    /// </summary>
    UnitModel _unitModelSelected;

    UnitModel _defArmyUnitInfoSelected;

    Image _unitImage;
    TextMeshProUGUI _unitDescription;
    TextMeshProUGUI _chooseButtonText;
    TextMeshProUGUI _defArmyLevelRequired;
    Image _chooseButton;

    /// <summary>
    /// Set by selectUnit from the unlock level and read by clickInChoose.
    /// </summary>
    bool _canChoose;

    List<Transform> _elementsCoomingSoon;

    protected override void Awake()
    {
        base.Awake();

        _elementsCoomingSoon = new List<Transform>();

        _list = transform.Find("Dialog/Content/LeftPanel/Scroll/List").GetComponent<UIList>();

        _elements = new Dictionary<UnitModel, GUIDefenseArmyElemnt>();

        _unitImage = transform.Find("Dialog/Content/RightPanel/BigImage").GetComponent<Image>();
        _unitDescription = transform.Find("Dialog/Content/RightPanel/UnitDesc").GetComponent<TextMeshProUGUI>();
        _chooseButtonText = transform.Find("Dialog/Content/RightPanel/ChooseButton/Text").GetComponent<TextMeshProUGUI>();
        _chooseButton = transform.Find("Dialog/Content/RightPanel/ChooseButton").GetComponent<Image>();
        _defArmyLevelRequired = transform.Find("Dialog/Content/RightPanel/DefenseArmyLevelRequired").GetComponent<TextMeshProUGUI>();
    }

    void generateUnits()
    {
        // Regular defense army: takes first-level rows that pass showInResearchLab and have type
        // "Defense". Each row is swapped for the row at the player's researched level when that
        // level is above 1, so the dictionary key is that level's model.
        if (_defArmy.buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
        {
            List<UnitModel> _models = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
            for (int i = 0; i < _models.Count; i++)
            {
                UnitModel model = _models[i];
                bool showModel = model.showInResearchLab() && model.UnitType.CompareTo("Defense") == 0;
                if (showModel)
                {
                    int unitLevel = DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(_models[i].TID);
                    if (unitLevel > 1)
                    {
                        model = BaseModel<UnitModel>.getByTID(_models[i].TID, unitLevel);
                    }
                    // Dictionary.Add throws if the same model object is added twice.
                    _elements.Add(model, generateElement(model, _list.transform));
                }
            }
        }
        else if (_defArmy.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
        {
            // PvE defense army: takes every row from getAllExcelRows, not only first-level ones,
            // whose type is "Monster", with no research lookup.
            List<UnitModel> _models = BaseModel<UnitModel>.getAllExcelRows();
            for (int i = 0; i < _models.Count; i++)
            {
                UnitModel model = _models[i];
                bool showModel = model.UnitType.CompareTo("Monster") == 0;
                if (showModel)
                {
                    _elements.Add(model, generateElement(model, _list.transform));
                }
            }
        }
    }

    GUIDefenseArmyElemnt generateElement(UnitModel info, Transform parent)
    {
        GUIDefenseArmyElemnt element = Object.Instantiate(_prefabElemnt);
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;

        element.init(this, info);
        return element;
    }

    void generateCommingSoonUnits()
    {
        // Pads the list to six tiles; six or more units add none.
        int length = 6 - _elements.Count;
        for (int i = 0; i < length; i++)
        {
            _elementsCoomingSoon.Add(generateCommingSoonElement(_list.transform));
        }
    }


    Transform generateCommingSoonElement(Transform parent)
    {
        Transform element = Object.Instantiate(_prefabCommingSoonUnit).transform;
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;
        // An anchor and pivot of (0,1) place each placeholder from its top-left corner inside the
        // list.
        element.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        element.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        element.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        return element;
    }

    public override void updateData(BattleMapGameEntity entity)
    {
        // The cast assumes a DefenseArmy; generateUnits reads _defArmy, so it is set first.
        _defArmy = (DefenseArmy)entity;

        generateUnits();

        generateCommingSoonUnits();

        // Reposition and resize run before the size comparison below, so sizeDelta reflects the
        // new content.
        _list.Reposition();
        _list.resize(0, 0);


        // If the parent viewport is taller than the list content, vertical scrolling is turned
        // off. Otherwise scrolling is enabled and reset to the top, where a normalized position of
        // 1 means top.
        if (_list.transform.parent.GetComponent<RectTransform>().sizeDelta.y > _list.transform.GetComponent<RectTransform>().sizeDelta.y)
        {
            _list.transform.parent.GetComponent<ScrollRect>().vertical = false;
        }
        else
        {
            _list.transform.parent.GetComponent<ScrollRect>().vertical = true;
            _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }

        string newText = TextModel.findByNameAndReplaceLbs(entity.getCommonModel().getNameTID());
        newText += " (" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL) + " ";
        newText += entity.getCommonModel().getLevel() + ")";
        _headerText.text = newText;

        // The elements and selectUnit read _bmEntity only after base.updateData has run.
        base.updateData(entity);

        foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> pair in _elements)
        {
            pair.Value.updateData(_bmEntity);
        }

        if (_unitSelected != null)
        {
            _unitSelected.setSelected(false);
        }
        // The building's current unit serves both as the reference for the "already chosen" text
        // and as the first selection.
        _defArmyUnitInfoSelected = _defArmy.getUnitModel();
        selectUnit(_defArmyUnitInfoSelected);
    }
    /// <summary>
    /// Unity calls this when the dialog is disabled. It forwards to base.onDisable, then destroys
    /// every child of the list, both units and placeholders, and clears the dictionary.
    /// </summary>
    void OnDisable()
    {
        base.onDisable();
        if (_list != null)
        {
            foreach (Transform child in _list.transform)
            {
                Destroy(child.gameObject);
            }
            _elements.Clear();
        }
    }

    public override void hide()
    {
        base.hide();
    }

    void selectUnit(UnitModel unitInfo)
    {
        _unitModelSelected = unitInfo;

        // Handles the case where the exact model is not a key, for example when the building uses
        // a level other than the one listed. The element with the same TID is used instead, and if
        // its level differs it is re-initialised with the row at the requested level; its
        // dictionary key stays the old model.
        if (!_elements.ContainsKey(unitInfo))
        {
            foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> pair in _elements)
            {
                if (unitInfo.TID == pair.Key.TID)
                {
                    if (unitInfo.Level == pair.Key.Level)
                    {
                        _unitSelected = pair.Value;
                        _unitSelected.updateData(_bmEntity);
                    }
                    else
                    {
                        _elements[pair.Key].init(this, BaseModel<UnitModel>.getByTID(pair.Key.TID, unitInfo.Level));
                        _unitSelected = _elements[pair.Key];
                        _unitSelected.updateData(_bmEntity);
                    }
                }
            }
        }
        else
        {
            _unitSelected = _elements[unitInfo];
        }


        _unitSelected.setSelected(true);

        _unitImage.sprite = unitInfo.getUIBigSprite();
        _unitDescription.text = TextModel.findByNameAndReplaceLbs(unitInfo.InfoTID);

        // Reference comparison: the button reads "already chosen" only for the exact model object
        // the building returned.
        if (_defArmyUnitInfoSelected == unitInfo)
        {
            TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_ALREADY_CHOOSE;
            _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
        }
        else
        {
            TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_CHOOSE;
            _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
        }


        // A unit whose BuildingUnlockLevel exceeds the building level hides the choose button and
        // shows the required level; for example, unlock level 3 on a level-2 building is locked.
        if (unitInfo.BuildingUnlockLevel > _bmEntity.getCommonModel().getLevel())
        {
            _chooseButton.gameObject.SetActive(false);
            _canChoose = false;
            _defArmyLevelRequired.gameObject.SetActive(true);
            KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", unitInfo.BuildingUnlockLevel.ToString());
            _defArmyLevelRequired.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, level);
        }
        else
        {
            _chooseButton.gameObject.SetActive(true);
            _chooseButton.color = Color.white;
            _canChoose = true;
            _defArmyLevelRequired.gameObject.SetActive(false);
        }
    }

    public void clickInUnit(UnitModel unitInfo)
    {
        if (_unitSelected != null)
        {
            _unitSelected.setSelected(false);
        }
        selectUnit(unitInfo);
    }

    public void clickInInfo(UnitModel unitInfo)
    {
        _GUIManager.openDialog("GUIInfoDataDialog", unitInfo);
    }

    /// <summary>
    /// Uses _canChoose and _unitModelSelected from the last selectUnit call. Choosing the current
    /// unit again, or choosing a locked unit, shows a red message and changes nothing.
    /// </summary>
    public void clickInChoose()
    {
        if (_canChoose)
        {
            if (_unitModelSelected == _defArmyUnitInfoSelected)
            {
                string error = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_UNIT_ALREADY_SELECTED);
                Singleton<BothGUIManager>.Instance.showMessage(error, Color.red);
            }
            else
            {
                _defArmy.changeUnitModel(_unitModelSelected);
                hide();
            }
        }
        else
        {
            string error = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_CANNOT_EQUIP_UNIT);
            Singleton<BothGUIManager>.Instance.showMessage(error, Color.red);
        }
    }
}
