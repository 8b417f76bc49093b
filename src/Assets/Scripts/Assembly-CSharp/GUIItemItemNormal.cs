/*
 * Fills a normal slot from an ItemModel: artwork, quality label and colour, level text, and an
 * optional badge. Clicks are reported to the dialog by slot index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using C5;


public class GUIItemItemNormal : GUIItemItem
{

    private Image _selection;



    public override void init(GUIItemDialog itemDialog, int index)
    {
        base.init(itemDialog, index);

    }

    public override void updateData(ItemModel item)
    {
        base.updateData(item);

        // The children are looked up by name on every update, so these four child names must exist
        // under the slot. NotificationBadge is the only optional one.
        Image graphic = transform.Find("Graphic").GetComponent<Image>();
        TextMeshProUGUI quality = transform.Find("QualityText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        Transform notificationBadgeTransform = transform.Find("NotificationBadge");

        // The badge is shown only for items whose isChestOrBox() returns true, and it is hidden
        // again for any other item.
        if (notificationBadgeTransform != null)
        {
            GameObject notificationBadge = notificationBadgeTransform.gameObject;

            if (item.isChestOrBox())
            {
                notificationBadge.SetActive(true);
            }
            else
            {
                notificationBadge.SetActive(false);
            }
        }
        // Fills the "<level>" placeholder of the localised level string with the item's level.
        KeyValuePair<string, string> replacedText = new KeyValuePair<string, string>("<level>", item.Level.ToString());
        level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, new KeyValuePair<string, string>[] { replacedText });
        quality.color = ItemModel.colorByQuality(item.Type);
        // The key is built from the type's string form in upper case; a type named rare gives the
        // key TID_ITEM_QUALITY_RARE.
        string textQuality = TextModel.findByNameAndReplaceLbs("TID_ITEM_QUALITY_" + item.Type.ToString().ToUpper());
        quality.text = textQuality;
        Sprite spriteGraphic = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(item.InCardImage);
        graphic.sprite = spriteGraphic;

        // Every refresh clears the highlight, so a caller that wants the slot selected must call
        // setSelected(true) after updateData.
        setSelected(false);


    }

    public void clickInItem()
    {

        // Clicks that arrive before init has set both the index and the dialog are ignored.
        if (_index >= 0 && _itemDialog != null)
        {
            _itemDialog.clickInItem(_index);
        }
        else
        {
        }

    }

}
