using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One of the slots of the spells taken to battle: empty, locked until the spell house is big enough, or holding a spell that can be dragged away.
public class GUISpellEquipElemnt : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    GUISpellSelection _spellSelection;
    int _index;
    SpellModel _model;
    bool _unlocked;

    Image _graphic;
    GameObject _locked;
    GameObject _selection;

    public void init(GUISpellSelection spellSelection, int index)
    {
        _spellSelection = spellSelection;
        _index = index;
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _locked = transform.Find("Locked").gameObject;
        _selection = transform.Find("Selection").gameObject;
        _selection.SetActive(false);
    }

    public void updateData(SpellHouse spellHouse, SpellModel model)
    {
        _model = model;
        _unlocked = _index < spellHouse.buildingModel.NumSpells;
        _locked.SetActive(!_unlocked);

        _graphic.gameObject.SetActive(model != null);
        if (model != null)
        {
            _graphic.sprite = model.getUISprite();
        }
    }

    public void setSelection(bool selected)
    {
        _selection.SetActive(selected);
    }

    public int getIndex()
    {
        return _index;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_unlocked && _model != null && !_spellSelection.isDragging())
        {
            _spellSelection.startDragging(gameObject);
        }
    }

    // The drag graphic follows the pointer by itself; this is here so that the drag reaches OnEndDrag.
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_spellSelection.isDragging())
        {
            _spellSelection.finishDragging();
        }
    }
}
