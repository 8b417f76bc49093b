/*
 * Shows an item's name and description in its TextName and TextDescription children, looked up
 * again on each update, and passes the same item to the assigned _itemNormal view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIChestItemInfoPanel : GUIElement
{
    public GUIItemItemNormal _itemNormal;
    public void updateData(ItemModel item)
    {
        TextMeshProUGUI text = this.transform.Find("TextDescription").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI name = this.transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        string description = item.getDescription();
        text.text = description;
        string nameText = item.getName();
        name.text = nameText;
        _itemNormal.updateData(item);
    }
 
}
