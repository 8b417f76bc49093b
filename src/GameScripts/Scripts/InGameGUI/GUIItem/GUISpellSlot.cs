/*
 * Spell slot that works as a drop target. While the parent GUISpellSelection reports a drag,
 * pointer enter and exit set or clear the selected slot, and a drop ends the drag. The index and
 * slot type are set in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class GUISpellSlot : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler,IDropHandler {

    public int _indexSlot;

    public enum SlotType
    {
        SPELL_BOOK,
        SLOT
    };

    public SlotType _slotType;

    private GUISpellSelection _selectionSpell;

    void Awake()
    {
        // Every handler below uses this reference, so the slot must be placed under an object that
        // has a GUISpellSelection.
        _selectionSpell = GetComponentInParent<GUISpellSelection>();
    }

    #region IPointerEnterHandler implementation

    /// <summary>
    /// While a drag is running, this slot becomes the target; events outside a drag are ignored.
    /// </summary>
    public void OnPointerEnter (PointerEventData eventData)
    {
		if (_selectionSpell.isDragging())
		{
            _selectionSpell.setSelectedSlot(this);
        }
    }
    #endregion

    #region IPointerExitHandler implementation

    /// <summary>
    /// Leaving clears the target to null, so a drop outside any slot happens with no slot selected.
    /// </summary>
    public void OnPointerExit (PointerEventData eventData)
    {
        if (_selectionSpell.isDragging())
        {
            _selectionSpell.setSelectedSlot(null);
        }
    }
    #endregion

    #region IDropHandler implementation
    public void OnDrop (PointerEventData eventData)
    {
        if (_selectionSpell.isDragging())
        {
            _selectionSpell.finishDragging();
        }
    }


    public int getIndex()
    {
        return _indexSlot;
    }
    public SlotType getSlot()
    {
        return _slotType;
    }
    #endregion
}
