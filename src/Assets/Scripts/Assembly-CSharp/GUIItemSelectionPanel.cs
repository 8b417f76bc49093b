/*
 * Shows details of the selected item, or a placeholder when nothing is selected. Chests and other
 * items get different layouts, and the panel reuses a normal slot view as the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIItemSelectionPanel : MonoBehaviour
{
    public GameObject _infoButton;
    public GameObject _noSelection;
    public GameObject _selection;
    public GUIItemItemNormal _itemNormal;

    public void showItem(Item item, bool canActivate)
    {
        _noSelection.SetActive(false);
        _selection.SetActive(true);

        Image image = _selection.transform.Find("typeIcon").GetComponent<Image>();
        TextMeshProUGUI textDescription = _selection.transform.Find("TextDescription").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI textName = _selection.transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI textSpaceItem = _selection.transform.Find("itemSpaceAmount").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI textUseToken = _selection.transform.Find("ButtonUseToken/Text").GetComponent<TextMeshProUGUI>();

        textDescription.text = item.getDescription();
        textName.text = item.getName();
        // Items whose model contains other items are treated as chests. The category icon, the
        // cost and the info button are all hidden, and the action button reads "open chest".
        if (item._model.ContainsItem)
        {
            textUseToken.text = "open chest";
            image.enabled = false;

            textSpaceItem.enabled = false;
            _infoButton.SetActive(false);
        }
        else
        {
            textUseToken.text = "Use token";
            image.enabled = true;
            image.sprite = item.getCategorySprite();

            textSpaceItem.enabled = true;
            textSpaceItem.text = "" + item.getCategoryCost();

            // The category cost is shown white when the item can be activated and red when it
            // cannot.
            if (canActivate)
            {
                textSpaceItem.color = Color.white;
            }
            else
            {
                textSpaceItem.color = Color.red;
            }
            _infoButton.SetActive(true);
        }
        // This preview also runs GUIItemItemNormal's refresh, which clears the preview's selection
        // highlight.
        _itemNormal.updateData(item.getModel());

    }

    /// <summary>
    /// Swaps back to the no-selection placeholder; the texts filled in by showItem are left as they
    /// are.
    /// </summary>
    public void hideItem()
    {
        _noSelection.SetActive(true);
        _selection.SetActive(false);
    }
}
