/*
 * Slot view for an empty slot; clicking it clears the dialog's selection.
 */
using UnityEngine;

public class GUIItemItemEmpty : GUIItemItem
{

    public override void init(GUIItemDialog itemDialog, int index)
    {
        base.init(itemDialog, index);

    }

    public override void updateData(ItemModel item)
    {
        base.updateData(item);
    }

    public void onClick()
    {
        _itemDialog.unselectAll();
    }

}
