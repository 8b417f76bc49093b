/*
 * Drives a labelled stat bar for dialogs: an icon, a text line and two bars whose scale is the
 * value divided by the maximum. init must run first to find the children; updateData then loads
 * the icon from Resources and writes the text and both bars.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class GUIFieldBarForDialogs : MonoBehaviour {
	Transform _bar;
	Transform _upgradeBar;
	TextMeshProUGUI _text;
	Image _image;
    string _frontText;
    private int _currentValue;
    public void init() {
		_bar = transform.Find("bar");
		_upgradeBar = transform.Find("UpgradeBar");
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Image").GetComponent<Image>();
	}
    public void updateData(string text, string graphicPath, int currentValue, int maxValue, int upgradeValue, bool isUpgrade, string auxText = "")
    {
		Sprite newSprite = Resources.Load<Sprite>(graphicPath);
        _image.sprite = newSprite;
        _frontText = text;

        // Without an upgrade and with extra text, the label reads text, value and extra. Otherwise
        // it shows value+gain for upgrades or value/max, so current 40 with upgrade 55 gives
        // 40+15.
        if (!isUpgrade && auxText != string.Empty)
        {
            _text.text = text + " " + currentValue.ToString() + " " + auxText;
        }
        else
        {
            _text.text = text + " " + (isUpgrade ? " " + currentValue.ToString() + "+" + (upgradeValue - currentValue).ToString() : " " + currentValue.ToString() + "/" + maxValue.ToString());
            _text.text += " " + auxText;
        }

		
        setCurrentValueBar(currentValue, maxValue);
		if(isUpgrade) {
			setUpgradeValueBar(upgradeValue, maxValue);
		}else{
			setUpgradeValueBar(0, maxValue);
		}
    }
	
	public void setCurrentValueBar(int currentValue, int maxValue) {
        _currentValue = currentValue;
        // Example: 30 of 120 gives a scale of 0.25 for the bar.
        float newScale = (float)currentValue / (float)maxValue;
		CSTransform.setScale(_bar, newScale, 1f);
	}
	
	/// <summary>
	/// Keeps the prefix stored by the last updateData and replaces everything after it.
	/// </summary>
	public void setText(string text) {
        _text.text = _frontText + text;
	}
	
	public void setUpgradeValueBar(int upgradeValue, int maxValue) {
        float newScale = (float)upgradeValue / (float)maxValue;
		CSTransform.setScale(_upgradeBar, newScale, 1f);
	}

    public int getCurrentValue()
    {
        return _currentValue;
    }
}
