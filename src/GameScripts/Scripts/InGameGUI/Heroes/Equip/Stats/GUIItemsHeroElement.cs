/*
 * Shows one hero stat line: its name, an optional icon, the current value, and the change an item
 * would make. Each text is written to both a main label and its shadow. init caches the labels
 * once, and updateData formats and colours them.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class GUIItemsHeroElement : MonoBehaviour {

    private TextMeshProUGUI _name;
    private TextMeshProUGUI _nameShadow;
    private Image _image;
    private TextMeshProUGUI _currentValue;
    private TextMeshProUGUI _currentValueShadow;
    private TextMeshProUGUI _newValue;
    private TextMeshProUGUI _newValueShadow;

    public void init(GUIItemsHeroStats heroStats)
    {
        _name = transform.Find("Name/Text").GetComponent<TextMeshProUGUI>();
        _nameShadow = transform.Find("Name/Shadow").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Symbol").GetComponent<Image>();

        _currentValue = transform.Find("CurrentValue/Text").GetComponent<TextMeshProUGUI>();
        _currentValueShadow = transform.Find("CurrentValue/Shadow").GetComponent<TextMeshProUGUI>();
        _newValue = transform.Find("NewValue/Text").GetComponent<TextMeshProUGUI>();
        _newValueShadow = transform.Find("NewValue/Shadow").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(string name, float currentValue, bool affectedByObject, float newValue, bool percentage, bool unit, string imageRoute = "")
    {
        // Any name containing "criti", in any case, counts as a critical stat. Only for these
        // stats does the current value get a "%" suffix.
        bool isCritic = !string.IsNullOrEmpty(name) && name.ToLower().Contains("criti");

        // An empty or null name is shown as "All".
        string text = string.IsNullOrEmpty(name) ? "All": name;


        _nameShadow.text = text;
        _name.text = text;
        if (unit)
        {
            _name.color = new Color(1f, 0.5f, 0f);
        }
        // The icon is loaded only when a route is given; with an empty route the image keeps
        // whatever sprite it had before.
        if (!string.IsNullOrEmpty(imageRoute))
        {
            string route = "gui/Dialogs/Items/" + imageRoute;
            Sprite img = Resources.Load<Sprite>(route);
            _image.sprite = img;
            _image.SetNativeSize();
        }

        // The format "#0.##" keeps at least one integer digit and at most two decimals, so 3 shows
        // as "3" and 0.5 as "0.5".
        text = currentValue.ToString("#0.##") + (isCritic ? "%" : string.Empty);

        _currentValueShadow.text = text;
        _currentValue.text = text;

        if (affectedByObject)
        {
            _currentValue.color = Color.cyan;
        }
        else
        {
            _currentValue.color = Color.white;
        }

        // A positive change is green and a negative one is red, and the format keeps the minus
        // sign. For example, -2.5 with percentage set shows as "-2.5%".
        if (newValue != 0)
        {
            text = newValue.ToString("#0.##") + (percentage ? "%" : string.Empty);

            _newValueShadow.text = text;
            _newValue.text = text;
            if (newValue > 0)
            {
                _newValue.color = Color.green;
            }
            else
            {
                _newValue.color = Color.red;
            }
        }
        else
        {
            // A change of exactly zero shows as a white dash instead of a number.
            text = "-";

            _newValueShadow.text = text;
            _newValue.text = text;
            _newValue.color = Color.white;
        }


    }
}
