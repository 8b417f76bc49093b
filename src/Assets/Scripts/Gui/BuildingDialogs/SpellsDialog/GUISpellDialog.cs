/*
 * Awake looks up the child widgets by path and gives the spell selection a reference back to this
 * dialog. updateData must then be called with the spell house before Update does anything, because
 * Update refreshes the recharge row only once _spellHouse is set. updateData also subscribes
 * changeInMana to the player's mana changes, and hide removes that subscription. The click
 * handlers act on the spell house and then redraw the mana text or the recharge row at once,
 * rather than waiting for the next frame.
 */
using TMPro;
using UnityEngine;

// The spell house dialog: the spell book with the spells equipped for battle, and the mana recharge (finished now for gems or cancelled
// mana by mana while it runs).
public class GUISpellDialog : GUIBuildingDialog
{
    SpellHouse _spellHouse;
    GUISpellSelection _spellSelection;

    TextMeshProUGUI _manaText;
    GameObject _production;
    TextMeshProUGUI _finishNowCost;

    /// <summary>
    /// Starts true; enableInfoButton(false) makes clickInInfo ignore info clicks.
    /// </summary>
    bool _enableInfo = true;

    protected override void Awake()
    {
        base.Awake();
        _spellSelection = transform.Find("Dialog/Content/SpellSelection").GetComponent<GUISpellSelection>();
        _spellSelection.init(this);
        _manaText = transform.Find("Dialog/Content/Mana/Text").GetComponent<TextMeshProUGUI>();
        _production = transform.Find("Dialog/Content/Production").gameObject;
        _finishNowCost = transform.Find("Dialog/Content/Production/FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (_spellHouse != null)
        {
            updateProduction();
        }
    }

    // The recharge's buttons while it runs, finish now at the gems for all the time it has left.
    void updateProduction()
    {
        bool recharging = Singleton<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID());
        _production.SetActive(recharging);
        if (recharging)
        {
            _finishNowCost.text = gemsToFinish().ToString();
        }
    }

    int gemsToFinish()
    {
        var recharge = (Productions.ResourceProduction)Singleton<UnitProductionManager>.Instance.getProduction(_spellHouse.getID());
        // The unit in progress counts only its remaining seconds, and each other queued unit
        // counts a full period. With 3 units left, 4 s left on the current one and 10 s per unit,
        // time is 4 + 2 × 10 = 24 s, which the resource manager turns into gems.
        float time = recharge.remainingSecPerUnit + (recharge.nResourceUnits - 1) * recharge.secPerUnit;
        return DataPersistent.Instance.getMainPlayer().getResourceM().gemsForTime(time);
    }

    public void clickInFinishNow()
    {
        int gems = gemsToFinish();
        // The production is finished only if spendGems reports that the gems were taken, and the
        // same gem count is passed on to the spell house.
        if (_GUIManager.spendGems(gems))
        {
            _spellHouse.finishProduction(gems);
            updateProduction();
        }
    }

    public void clickInCancel()
    {
        _spellHouse.removeManaToProduction();
        updateProduction();
    }

    public override void updateData(BattleMapGameEntity entity)
    {
        _spellHouse = (SpellHouse)entity;
        base.updateData(entity);

        string newText = TextModel.findByNameAndReplaceLbs(_spellHouse.getCommonModel().getNameTID());
        newText += " (" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL);
        newText += " " + _spellHouse.getCommonModel().getLevel() + ")";
        _headerText.text = newText;

        _spellSelection.updateData(_spellHouse);
        updateMana();
        updateProduction();
        DataPersistent.Instance.getMainPlayer().getResourceM().addListener(EResource.MANA, changeInMana);
    }

    public override void hide()
    {
        base.hide();
        DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(EResource.MANA, changeInMana);
    }

    void updateMana()
    {
        ResourceManager resources = DataPersistent.Instance.getMainPlayer().getResourceM();
        _manaText.text = resources.getCurrentValue(EResource.MANA) + "/" + resources.getMaxValue(EResource.MANA);
    }

    public void changeInMana(int current, int max)
    {
        updateMana();
    }

    public void clickInRechargeMana()
    {
        // Nothing happens when the spell house has no mana left to recharge; a player who is short
        // of the resource is shown the gem dialog instead.
        if (_spellHouse.getRemainingMana() <= 0)
        {
            return;
        }
        if (_spellHouse.hasEnoughtResource())
        {
            _spellHouse.onProduceButtonHandler();
            updateMana();
        }
        else
        {
            _GUIManager.showGemDialog();
        }
    }

    public void clickInInfo(SpellModel spellInfo)
    {
        if (!_enableInfo)
        {
            return;
        }
        _GUIManager.openDialog("GUIInfoDataDialog", spellInfo);
    }

    public void enableInfoButton(bool setEnable)
    {
        _enableInfo = setEnable;
    }

    public bool isDragging()
    {
        return _spellSelection.isDragging();
    }
}
