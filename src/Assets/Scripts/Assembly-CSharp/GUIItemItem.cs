/*
 * Base behaviour shared by the normal, lock and empty slot views: it keeps the owning dialog and
 * the slot index, and shows or hides an optional selection highlight.
 */
using UnityEngine;
using C5;
using UnityEngine.UI;
using TMPro;

public class GUIItemItem : MonoBehaviour
{

    protected GUIItemDialog _itemDialog;
    protected GameObject _imageSelection;

    /// <summary>
    /// Stays at -1 until init runs; GUIItemItemNormal.clickInItem treats a negative value as "not
    /// initialised".
    /// </summary>
    protected int _index = -1;

    public virtual void init(GUIItemDialog itemDialog, int index)
    {
        _itemDialog = itemDialog;
        _index = index;


        // The "Selection" child is optional. Without it _imageSelection stays null and setSelected
        // does nothing.
        Transform selectionTransform = transform.Find("Selection");
        if (selectionTransform != null)
        {
            _imageSelection = selectionTransform.gameObject;
        }
        setSelected(false);
    }

    /// <summary>
    /// An empty hook; subclasses override it and call it first.
    /// </summary>
    public virtual void updateData(ItemModel item)
    {

    }

    public virtual void setSelected(bool selected)
    {
        if (_imageSelection != null)
        {
            _imageSelection.SetActive(selected);
        }
    }
}
