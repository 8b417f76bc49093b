/*
 * Shows a research-lab detail panel for a unit or a spell at a given level, with the upgrade cost,
 * time, experience and an upgrade button. updateUnitData and updateSpellData store the researching
 * and lab-level flags first, because the shared updateBot reads them when it colours the button.
 * Each then fills the header, picture, stat bars, bottom section and description. Awake must run
 * before either, because it finds every widget by a fixed child path under Dialog/Content and
 * initializes the three bars. Unit panels fill three stat bars measured against the unit's top
 * level, while spell panels hide all three.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabItemInfoDialog : GUIBuildingDialog
{

    protected TextMeshProUGUI _description;
    protected Image _image;
    protected GUIFieldBarForDialogs[] _bar;
    protected int _barIndex;

    protected bool _isUpgrade;
    protected TextMeshProUGUI _cost;
    protected Image _button;
    protected Image _resourceImage;
    protected TextMeshProUGUI _time;
    protected TextMeshProUGUI _exp;
    /// <summary>
    /// These two flags are set by the update methods before updateBot runs. The upgrade button
    /// turns grey when research is running or when the lab level is too low.
    /// </summary>
    protected bool _researching;
    protected bool _enoughLabLevel;

    protected override void Awake()
    {
        base.Awake();
        _time = transform.Find("Dialog/Content/Bot/TimeText").GetComponent<TextMeshProUGUI>();
        _cost = transform.Find("Dialog/Content/Bot/Button/Text").GetComponent<TextMeshProUGUI>();
        _resourceImage = transform.Find("Dialog/Content/Bot/Button/Image").GetComponent<Image>();
        _exp = transform.Find("Dialog/Content/Bot/Experience/ExpAmount").GetComponent<TextMeshProUGUI>();
        _button = transform.Find("Dialog/Content/Bot/Button").GetComponent<Image>();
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

    public void updateUnitData(UnitModel infoUnit, int level, bool researching, bool enoughLabLevel)
    {

        _researching = researching;
        _enoughLabLevel = enoughLabLevel;
        if (_headerText != null)
        {
            _headerText.text = infoUnit.Name + " ( Level " + level + " )";

        }

        updateUnitLeftTop(infoUnit);
        updateUnitRightTop(infoUnit, level);
        updateUnitBot(infoUnit);

        string description = TextModel.findByNameAndReplaceLbs(infoUnit.InfoTID);
        _description.text = description;
    }


    public virtual void updateUnitLeftTop(UnitModel infoUnit)
    {
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("gui_all");
        // Unit icons come from the "gui_all" sprite file by export name, while spell icons are
        // fetched with getGUISprite.
        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(infoUnit.IconExportName, spriteInfo.fileName);
    }



    public virtual void updateUnitRightTop(UnitModel infoUnit, int level)
    {

        foreach (GUIFieldBarForDialogs bar in _bar)
        {
            bar.gameObject.SetActive(true);
        }
        _barIndex = 0;

        List<UnitModel> allLvls = UnitModel.getAllLevelsByTID(infoUnit.TID);
        // The last level record is the top of the range for every bar maximum; an empty list would
        // throw on Count - 1.
        UnitModel maxLevel = allLvls[allLvls.Count - 1];
        UnitModel currentLevel = UnitModel.getByTID(infoUnit.TID, level);

        string iconName = "gui/Dialogs/Icons/Hp";
        int amount = infoUnit.Hitpoints;
        int currentValueBar = currentLevel.Hitpoints;
        int totalValueBar = maxLevel.Hitpoints;
        string description = "Hitpoints:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade);

        iconName = "gui/Dialogs/Icons/atk";
        // The amount is attack speed times damage rounded to the nearest int, e.g. 0.8 × 25 gives
        // 20 DPS.
        amount = Mathf.RoundToInt((infoUnit.AttackSpeed * infoUnit.Damage));
        currentValueBar = currentLevel.Damage;
        totalValueBar = Mathf.RoundToInt((maxLevel.AttackSpeed * maxLevel.Damage));
        description = "Damage:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade, " DPS");

        // The icon path is gui/resources/ followed by the lowercased training resource name.
        iconName = "gui/resources/" + infoUnit.TrainingResource.ToLower();
        amount = infoUnit.TrainingCost;
        currentValueBar = 0;
        totalValueBar = maxLevel.TrainingCost;
        description = "Cost:";
        _bar[_barIndex++].updateData(description, iconName, amount, totalValueBar, currentValueBar, _isUpgrade);

        if (_barIndex < 3)
        {
            for (int x = _barIndex; x < 3; x++)
            {
                _bar[x].gameObject.SetActive(false);
            }
        }
    }

    public void updateRightTopByBuilding(UnitModel infoUnit)
    {
    }

    public virtual void updateUnitBot(UnitModel infoUnit)
    {
        // The resource string is uppercased before it is matched against the EResource member
        // names, and Enum.Parse throws if no member matches.
        EResource resource = (EResource)Enum.Parse(typeof(EResource), infoUnit.UpgradeResource.ToUpper());
        // UpgradeTimeH holds hours; updateBot turns it into seconds.
        int time = infoUnit.UpgradeTimeH;
        int cost = infoUnit.UpgradeCost;
        int exp = infoUnit.UpgradeExp;

        updateBot(resource, cost, time, exp);

    }

    public void updateSpellData(SpellModel infoSpell, int level, bool researching, bool enoughLabLevel)
    {

        _researching = researching;
        _enoughLabLevel = enoughLabLevel;
        if (_headerText != null)
        {
            _headerText.text = infoSpell.Name + " ( Level " + level + " )";

        }

        updateSpellLeftTop(infoSpell);
        updateSpellRightTop(infoSpell, level);
        updateSpellBot(infoSpell);

        string description = TextModel.findByNameAndReplaceLbs(infoSpell.InfoTID);
        _description.text = description;
    }


    public virtual void updateSpellLeftTop(SpellModel infoSpell)
    {
        Sprite img = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(infoSpell.IconExportName);
        _image.sprite = img;
    }



    public virtual void updateSpellRightTop(SpellModel infoSpell, int level)
    {

        // Every bar is switched on here, but with _barIndex reset to 0 and no bar filled, the loop
        // below switches all three off again, so spell panels show no stat bars.
        foreach (GUIFieldBarForDialogs bar in _bar)
        {
            bar.gameObject.SetActive(true);
        }
        _barIndex = 0;

        if (_barIndex < 3)
        {
            for (int x = _barIndex; x < 3; x++)
            {
                _bar[x].gameObject.SetActive(false);
            }
        }
    }

    public void updateSpellRightTopByBuilding(SpellModel infoSpell)
    {
    }

    public virtual void updateSpellBot(SpellModel infoSpell)
    {
        EResource resource = (EResource)Enum.Parse(typeof(EResource), infoSpell.UpgradeResource.ToUpper());
        int time = infoSpell.UpgradeTimeH;
        int cost = infoSpell.UpgradeCost;
        int exp = infoSpell.UpgradeExp;

        updateBot(resource, cost, time, exp);

    }

    /// <summary>
    /// Shared by the unit and spell paths. It loads the resource icon and writes the cost and
    /// experience. It then colours the cost red when the player can't afford it and the button grey
    /// when research is running or the lab is too low.
    /// </summary>
    public void updateBot(EResource resource, int cost, int time, int exp)
    {
        // Lowercasing the enum name gives the Resources path of the icon, in the same
        // gui/resources/ form used for the cost bar.
        Sprite resourceImage = Resources.Load<Sprite>("gui/resources/" + resource.ToString().ToLower());
        _resourceImage.sprite = resourceImage;

        _cost.text = cost.ToString();
        _exp.text = exp.ToString();
        if (!Requirements.Instance.haveEnoughResource(resource, cost))
        {
            _cost.color = Color.red;
        }
        else
        {
            _cost.color = Color.white;
        }
        // Hours are multiplied by 3600 to give seconds before formatting, e.g. 2 hours become 7200
        // seconds.
        _time.text = TimeUtils.getTimeString(time * 3600,false,2);

        if (_researching || !_enoughLabLevel)
        {
            _button.color = Color.gray;
        }
        else
        {
            _button.color = Color.white;
        }
    }

    public void clickInUpgrade()
    {

    }
}
