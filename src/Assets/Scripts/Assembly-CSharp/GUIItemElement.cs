/*
 * Shows one inventory slot in one of three states: normal, locked or empty. The element holds a
 * child view for each state and keeps exactly one of them active. init must run first: it passes
 * the dialog and slot index to all three views and clears the remembered state. After that,
 * updateData picks the view and forwards the model to it, and setSelected forwards to all three
 * views.
 */
using UnityEngine;

public class GUIItemElement : MonoBehaviour
{

    public GUIItemItemEmpty _empty;
    public GUIItemItemLock _lock;
    public GUIItemItemNormal _normal;
    /// <summary>
    /// Remembers the last state applied, so a repeated update of the same state skips the three
    /// SetActive calls.
    /// </summary>
    private ItemElementType _current;

    public enum ItemElementType
    {
        NORMAL,
        LOCK,
        EMPTY,
        NONE
    };

    /// <summary>
    /// Sets _current to NONE so that the first updateData with a real state always runs the full
    /// activate and deactivate pass.
    /// </summary>
    public void init(GUIItemDialog itemDialog, int index)
    {
        _empty.init(itemDialog, index);
        _lock.init(itemDialog, index);
        _normal.init(itemDialog, index);
        _current = ItemElementType.NONE;
    }

    /// <summary>
    /// Passing NONE matches no case, so the visibility of the views is left as it was. _current
    /// still becomes NONE, which forces the next real state to toggle all three views again.
    /// </summary>
    public void updateData(ItemModel model, ItemElementType type)
    {
        switch(type)
        {
            case ItemElementType.NORMAL:
                if (_current != type)
                {
                    _empty.gameObject.SetActive(false);
                    _lock.gameObject.SetActive(false);
                    _normal.gameObject.SetActive(true);
                }
                _normal.updateData(model);
                break;
            case ItemElementType.LOCK:
                if (_current != type)
                {
                    _normal.gameObject.SetActive(false);
                    _empty.gameObject.SetActive(false);
                    _lock.gameObject.SetActive(true);
                }
                _lock.updateData(model);
                break;
            case ItemElementType.EMPTY:
                if (_current != type)
                {
                    _normal.gameObject.SetActive(false);
                    _lock.gameObject.SetActive(false);
                    _empty.gameObject.SetActive(true);
                }
                _empty.updateData(model);
                break;
        }
        _current = type;
    }



    /// <summary>
    /// Sent to all three views, not only the visible one, so a hidden view already has the right
    /// selection when it is shown.
    /// </summary>
    public void setSelected(bool selected)
    {
        _normal.setSelected(selected);
        _lock.setSelected(selected);
        _empty.setSelected(selected);
    }

   
}
