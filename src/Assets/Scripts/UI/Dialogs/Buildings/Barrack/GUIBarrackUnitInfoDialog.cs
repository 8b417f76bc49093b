/*
 * Shows a unit's stats panel. updateUnitData sets the header, icon, three stat bars and localized
 * description for one UnitModel at a given level. updateLeftTop, updateRightTop and updateBot are
 * virtual, so derived dialogs can replace each section. GUIBuildingDialogINFO is a serializable
 * pair that links a building button type to a dialog type.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBarrackUnitInfoDialog : GUIBuildingDialog
{
    protected TextMeshProUGUI _description;
    protected Image _image;
    protected GUIFieldBarForDialogs[] _bar;
    protected int _barIndex;
    protected bool _isUpgrade;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        _description = transform.Find("Dialog/Content/Bot/Description").GetComponent<TextMeshProUGUI>();

        _image = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();

        // Exactly three bars exist, and the loops and the _barIndex check in updateRightTop rely
        // on this size.
        _bar = new GUIFieldBarForDialogs[3];
        _bar[0] = transform.Find("Dialog/Content/RightTop/Counter1").GetComponent<GUIFieldBarForDialogs>();
        _bar[1] = transform.Find("Dialog/Content/RightTop/Counter2").GetComponent<GUIFieldBarForDialogs>();
        _bar[2] = transform.Find("Dialog/Content/RightTop/Counter3").GetComponent<GUIFieldBarForDialogs>();

        _bar[0].init();
        _bar[1].init();
        _bar[2].init();
    }

    public void updateUnitData(UnitModel infoUnit, int level)
    {
        if (_headerText != null)
        {
            // The header uses infoUnit.Name with a fixed " ( Level n )" wording instead of a
            // localized TID.
            _headerText.text = infoUnit.Name + " ( Level " + level + " )";
        }

        updateLeftTop(infoUnit);

        updateRightTop(infoUnit, level);

        updateBot(infoUnit);

        string infoString = TextModel.findByNameAndReplaceLbs(infoUnit.InfoTID);
        _description.text = infoString;
    }

    public virtual void updateLeftTop(UnitModel infoUnit)
    {
        SpriteInfo info = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("gui_all");
        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(infoUnit.IconExportName, info.fileName);
    }

    /// <summary>
    /// Re-enables all bars and fills them in order (Hitpoints, Damage, Cost) by advancing
    /// _barIndex. Each bar gets the value of infoUnit, the value at the requested level, and, as
    /// its maximum, the value from the last entry returned by getAllLevelsByTID.
    /// </summary>
    public virtual void updateRightTop(UnitModel infoUnit, int level)
    {
        for (int i = 0; i < 3; i++)
        {
            _bar[i].gameObject.SetActive(true);
        }

        _barIndex = 0;

        List<UnitModel> _models = BaseModel<UnitModel>.getAllLevelsByTID(infoUnit.TID);
        // Needs at least one level row; an empty list gives index -1 and throws.
        UnitModel maxLevelInfo = _models[_models.Count - 1];

        UnitModel model = BaseModel<UnitModel>.getByTID(infoUnit.TID, level);


        string nameIcon = "gui/Dialogs/Icons/Hp";
        int currentValue = infoUnit.Hitpoints;
        int currentLvl = model.Hitpoints;
        int maxValue = maxLevelInfo.Hitpoints;
        string enpoints = "Hitpoints:";

        _bar[_barIndex++].updateData(enpoints, nameIcon, currentValue, maxValue, currentLvl, _isUpgrade, " ");

        nameIcon = "gui/Dialogs/Icons/atk";
        // For example, an attack speed of 1.5 with damage 20 shows 30. The level value passed
        // alongside stays the raw Damage of the requested level.
        currentValue = Mathf.RoundToInt(infoUnit.AttackSpeed * infoUnit.Damage); // Patch to show DPS
        currentLvl = model.Damage;
        maxValue = Mathf.RoundToInt(maxLevelInfo.AttackSpeed * maxLevelInfo.Damage); // Patch to show DPS
        enpoints = "Damage:";
        _bar[_barIndex++].updateData(enpoints, nameIcon, currentValue, maxValue, currentLvl, _isUpgrade, " DPS");

        nameIcon = "gui/resources/" + infoUnit.TrainingResource.ToLower();
        currentValue = infoUnit.TrainingCost;
        // Cost has no per-level comparison value, so 0 is passed.
        currentLvl = 0;
        maxValue = maxLevelInfo.TrainingCost;
        enpoints = "Cost:";
        _bar[_barIndex++].updateData(enpoints, nameIcon, currentValue, maxValue, currentLvl, _isUpgrade, " ");


        // With all three bars filled above, _barIndex reaches 3 and nothing is hidden here.
        if (_barIndex < 3)
        {
            for (int i = _barIndex; i < 3; i++)
            {
                _bar[i].gameObject.SetActive(false);
            }
        }
    }

    public void updateRightTopByBuilding(UnitModel infoUnit)
    {
    }

    /// <summary>
    /// Empty by default; a derived dialog overrides it to fill the bottom section.
    /// </summary>
    public virtual void updateBot(UnitModel infoUnit)
    {

    }
}

[System.Serializable]
public class GUIBuildingDialogINFO
{
    public GUIBuildingButtonsManager.TYPE_BUTTON buttonType;
    public GUIBuildingDialog.DIALOG_TYPE dialogType;
}
