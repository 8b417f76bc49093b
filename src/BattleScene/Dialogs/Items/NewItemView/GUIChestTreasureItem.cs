/*
 * Sets up one chest treasure entry's images and level text, with separate setup for hero items,
 * resources and consumables.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIChestTreasureItem : MonoBehaviour
{
    public void init(ItemModel elemnt, int index)
    {
        // A null element only logs the slot index and returns; a non-null one leaves the entry
        // unchanged.
        if(elemnt == null)
        {
            Debug.Log("empty " + index);
            return;
        }

    }

    private void initItemElemnt(ITreasureChestElement elemn)
    {
        Image background = this.transform.Find("Background").GetComponent<Image>();
        // The quality background is picked by the hero item's type, lowercased, plus Q; the cast
        // throws when the model is not a HeroItemModel.
        string backgroundImageNmae = "gui/Dialogs/Items/Qualities/" + ((HeroItemModel)elemn.getModel()).ItemType.ToLower() + "Q";
        Sprite image = Resources.Load<Sprite>(backgroundImageNmae);
        background.sprite = image;
        background = this.transform.Find("Graphic").GetComponent<Image>();
        backgroundImageNmae = "items/inventoryItems/" + ((HeroItemModel)elemn.getModel()).ExportName;
        // Resources.Load returns null for a missing path, leaving the image empty.
        image = Resources.Load<Sprite>(backgroundImageNmae);
        background.sprite = image;
        background.SetNativeSize();
    }

    private void initResourceElemnt(ITreasureChestElement elemn)
    {
        Image background = this.transform.Find("Background").GetComponent<Image>();
        string backgroundImageNmae = "gui/Dialogs/Items/Qualities/NormalQ";
        Sprite image = Resources.Load<Sprite>(backgroundImageNmae);
        background.sprite = image;
        background = this.transform.Find("Graphic").GetComponent<Image>();
        backgroundImageNmae = "gui/resources/" + elemn.getResourceName().ToLower();
        image = Resources.Load<Sprite>(backgroundImageNmae);
        background.sprite = image;
        // Resource icons get a fixed 80 by 95 size instead of their native size.
        background.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 95);
    }

    private void initConsumibleElemnt(ITreasureChestElement elemn)
    {
        this.transform.Find("Graphic").gameObject.SetActive(false);
        TextMeshProUGUI text = this.transform.Find("Texts/Level/Text").GetComponent<TextMeshProUGUI>();
        // Prefixes whatever the level label already holds with Con.
        text.text = "Con" + text.text;
    }
}
