/*
 * Shows a read-only info panel for a unit at a given level. updateUnitData writes the header, then
 * fills the picture, the three stat bars and the description from the unit's model. Awake must run
 * first, because it finds the description text, the image and the three bar components by fixed
 * child paths and initializes each bar. Each stat bar compares the shown unit with the record for
 * the requested level, and the last record in the unit's level list sets the bar's maximum.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabInfoDialog : GUIBuildingDialog
{

    protected TextMeshProUGUI _description;
    protected Image _image;
    /// <summary>
    /// Holds exactly three bars, created in Awake; updateRightTop fills them in order through
    /// _barIndex and hides any slot it leaves unused.
    /// </summary>
    protected GUIFieldBarForDialogs[] _bar;
    protected int _barIndex;

    protected bool _isUpgrade;


    protected override void Awake()
    {
        base.Awake();

        _description = transform.Find("Dialog/Content/Bot/Description").GetComponent<TextMeshProUGUI>();

        _image = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();

        _bar = new GUIFieldBarForDialogs[3];
        _bar[0] = transform.Find("Dialog/Content/RightTop/Counter1").GetComponent<GUIFieldBarForDialogs>();

        _bar[0].init();

        _bar[1] = transform.Find("Dialog/Content/RightTop/Counter2").GetComponent<GUIFieldBarForDialogs>();

        _bar[1].init();
        _bar[2] = transform.Find("Dialog/Content/RightTop/Counter3").GetComponent<GUIFieldBarForDialogs>();

        _bar[2].init();
    }

    public void updateUnitData(UnitModel infoUnit, int level)
    {
        if (_headerText != null)
        {
            _headerText.text = infoUnit.Name + " ( Level " + level + " )";

        }

        updateLeftTop(infoUnit);
        updateRightTop(infoUnit,level);
        updateBot(infoUnit);

        string description = TextModel.findByNameAndReplaceLbs(infoUnit.InfoTID);
        _description.text = description;
    }


    public virtual void updateLeftTop(UnitModel infoUnit)
    {
        // The icon frame is found by the unit's export name inside the sprite file registered
        // under "gui_all".
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("gui_all");
        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(infoUnit.IconExportName, spriteInfo.fileName);
    }



    public virtual void updateRightTop(UnitModel infoUnit, int level)
    {

        foreach(GUIFieldBarForDialogs bar in _bar)
        {
            bar.gameObject.SetActive(true);
        }
        _barIndex = 0;

        List<UnitModel> allLvls = UnitModel.getAllLevelsByTID(infoUnit.TID);
        // The last entry of the level list is taken as the top level for every bar maximum. An
        // empty list would make Count - 1 equal -1 and throw.
        UnitModel maxLevel = allLvls[allLvls.Count -1];
        UnitModel currentLevel= UnitModel.getByTID(infoUnit.TID, level);

        string iconName = "gui/Dialogs/Icons/Hp";
        int amount = infoUnit.Hitpoints;
        int currentValueBar = currentLevel.Hitpoints;
        int totalValueBar = maxLevel.Hitpoints;
        string description = "Hitpoints:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade);

        iconName = "gui/Dialogs/Icons/atk";
        // The amount is damage per second, for example AttackSpeed 1.5 and Damage 20 give 30, and
        // it is shown with the " DPS" suffix.
        amount = Mathf.RoundToInt((infoUnit.AttackSpeed * infoUnit.Damage));
        currentValueBar = currentLevel.Damage;
        totalValueBar = Mathf.RoundToInt((maxLevel.AttackSpeed * maxLevel.Damage));
        description = "Damage:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade," DPS");

        iconName = "gui/resources/" + infoUnit.TrainingResource.ToLower();
        amount = infoUnit.TrainingCost;
        // The cost bar gets 0 as its current value, so only the amount and the top-level cost feed
        // it.
        currentValueBar = 0;
        totalValueBar = maxLevel.TrainingCost;
        description = "Cost:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade);

        // All three bars are written above, so _barIndex ends at 3 and this loop hides nothing
        // unless fewer bars are filled.
        if(_barIndex < 3)
        {
            for(int x= _barIndex; x<3; x++)
            {
                _bar[x].gameObject.SetActive(false);
            }
        }
    }

    public void updateRightTopByBuilding(UnitModel infoUnit)
    {
    }

    public virtual void updateBot(UnitModel infoUnit)
    {

    }
}
