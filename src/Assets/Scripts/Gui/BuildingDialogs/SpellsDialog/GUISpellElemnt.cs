using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One spell of the spell book: shows the spell at its researched level, and is dragged onto a battle slot to equip it.
public class GUISpellElemnt : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    GUISpellSelection _spellSelection;
    SpellModel _model;

    Image _graphic;
    TextMeshProUGUI _level;
    GameObject _equipped;
    GameObject _locked;
    TextMeshProUGUI _lockedText;

    bool _available;
    bool _isEquipped;

    public void init(GUISpellSelection spellSelection)
    {
        _spellSelection = spellSelection;
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _equipped = transform.Find("Equipped").gameObject;
        _locked = transform.Find("Locked").gameObject;
        _lockedText = transform.Find("Locked/Text").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(SpellModel model, SpellHouse spellHouse, SpellEquipped spellEquipped)
    {
        _model = model;
        name = "Spell " + model.Name;
        _graphic.sprite = model.getUISprite();

        var levelDictionary = new System.Collections.Generic.KeyValuePair<string, string>("<level>", model.Level.ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelDictionary);

        _available = spellHouse.buildingModel.Level >= model.SpellHouseLevel;
        _locked.SetActive(!_available);
        if (!_available)
        {
            _lockedText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL) + " " + model.SpellHouseLevel;
        }

        _isEquipped = spellEquipped.isEquipped(model.TID);
        _equipped.SetActive(_isEquipped);
        _graphic.color = _available && !_isEquipped ? Color.white : Color.gray;
    }

    public SpellModel getModel()
    {
        return _model;
    }

    public void clickInInfo()
    {
        _spellSelection.clickInInfo(_model);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_available && !_isEquipped && !_spellSelection.isDragging())
        {
            _spellSelection.startDragging(gameObject);
        }
    }

    // The drag graphic follows the pointer by itself; this is here so that the drag reaches OnEndDrag.
    public void OnDrag(PointerEventData eventData)
    {
    }

    // Dropped outside every slot: the drag ends with no change.
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_spellSelection.isDragging())
        {
            _spellSelection.finishDragging();
        }
    }
}
