/*
 * Slot view for a locked slot; it can show an unlock button with its cost and reports unlock
 * clicks by slot index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using C5;

public class GUIItemItemLock : GUIItemItem
{
    private GameObject _buttonUnlock;
    private TextMeshProUGUI _unlockAmountText;
    public override void init(GUIItemDialog itemDialog, int index)
    {
        base.init(itemDialog, index);
        _buttonUnlock = transform.Find("ButtonUnlock").gameObject;
        _unlockAmountText = transform.Find("ButtonUnlock/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void updateData(ItemModel item)
    {
        base.updateData(item);

        // Whether the button shows depends on dialog state that this branch changes itself through
        // setFirstLock(). The order in which the lock slots are updated therefore decides which
        // slot shows the unlock price.
        if (_itemDialog.isFirstLock())
        {
            _buttonUnlock.SetActive(false);
        }
        else
        {
            _buttonUnlock.SetActive(true);
            _unlockAmountText.text = "" + _itemDialog.getFirstUnlockAmount();
            _itemDialog.setFirstLock();
        }
    }

    public void clickInBody()
    {
        _itemDialog.unselectAll();
    }

    public void clickInUnlock()
    {
        _itemDialog.clickInUnlockItem(_index);
    }
}
