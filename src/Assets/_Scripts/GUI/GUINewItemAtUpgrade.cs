/*
 * Fills an upgrade preview tile with a model's UI sprite and a label: "XN" for a positive amount,
 * or "New" when the amount is zero or negative, zero being the default.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUINewItemAtUpgrade : MonoBehaviour {

    public GUINewItemAtUpgrade()
    {

    }

    public void updateData(ICommonModel model, int amount = 0)
    {
        if (amount > 0)
        {
            setText("X" + amount.ToString());
        }
        else
        {
            setText("New");
        }
		Sprite sprt = model.getUISprite();
        transform.Find("Image").GetComponent<Image>().sprite = sprt;
    }

    public void setText(string text)
    {
        transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text = text;
    }
}
