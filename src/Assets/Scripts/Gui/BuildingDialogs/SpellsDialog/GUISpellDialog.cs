using TMPro;
using UnityEngine;

// The spell house dialog: the spell book with the spells equipped for battle, and the mana recharge.
public class GUISpellDialog : GUIBuildingDialog
{
    SpellHouse _spellHouse;
    GUISpellSelection _spellSelection;

    TextMeshProUGUI _manaText;

    bool _enableInfo = true;

    protected override void Awake()
    {
        base.Awake();
        _spellSelection = transform.Find("Dialog/Content/SpellSelection").GetComponent<GUISpellSelection>();
        _spellSelection.init(this);
        _manaText = transform.Find("Dialog/Content/Mana/Text").GetComponent<TextMeshProUGUI>();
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
