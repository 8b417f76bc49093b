/*
 * Card for a shield: shows duration and cost, and can flip to an info panel. The flip shrinks the
 * card's X scale to 0 over 0.2 s, swaps the panel at the midpoint, grows it back over 0.2 s, then
 * toggles _showingInfo. While the info side is up, a click flips back instead of buying.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopShieldElement : GUIShopElement
{
	private TextMeshProUGUI _textTime;
	public GameObject _infoPanel;
	public bool _showingInfo;
	public bool _doingAnimation;
	public TextMeshProUGUI _infoNameText;
	public TextMeshProUGUI _infoDescText;

	public override void init ()
	{
		base.init ();
		_textTime = transform.Find("Footer/Time").GetComponent<TextMeshProUGUI>();
		_infoPanel = transform.Find("Info").gameObject;
		_infoNameText = transform.Find("Info/Name").GetComponent<TextMeshProUGUI>();
		_infoDescText = transform.Find("Info/Description").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData (IShopElementData info)
	{
		base.updateData (info);
		string time = _data.getTimeBuiltStr(false);
		_textTime.text = time;
		_showingInfo = false;
		_infoPanel.SetActive(false);
		_infoNameText.text = info.getName();
		_infoDescText.text = info.getDescription();
		_costResourceImage.sprite = _data.getCostResourceImage();
		_costTextButton.text = string.Empty + _data.getCost();

		// The price turns red when Requirements reports too little of the cost resource; the click
		// itself is not blocked here.
		if(!Singleton<GUIManager>.Instance.getGUIShop().checkResource(_data.getCostResource(), (int)_data.getCost()))
		{
			_costTextButton.color = Color.red;
		}
		else
		{
			_costTextButton.color = Color.white;
		}
	}

	public override void click ()
	{
		if(_doingAnimation)
			return;
		if(!_showingInfo)
		{
			base.click();
		}
		else
		{
			startFlipAnimation();
		}
	}

	public void clickInInfo()
	{
		if(_doingAnimation)
			return;
		startFlipAnimation();
	}

	public void startFlipAnimation()
	{
		float dur = 0.2f;
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), dur, new InvokeTimeFinish(secondFlipAnimation), 1.0f);
		Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(dur, 0, 1f), transform, false);
	}

	public void secondFlipAnimation()
	{
		// _showingInfo still holds the old side here, since it changes only in
		// finishFlipAnimation, so the panel appears if it was hidden and hides if it was shown.
		_infoPanel.SetActive(!_showingInfo);

		float dur = 0.2f;
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), dur, new InvokeTimeFinish(finishFlipAnimation), 1.0f);
		Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(dur, 1f, 1f), transform, false);
	}

	public void finishFlipAnimation()
	{
		_showingInfo = !_showingInfo;
	}
}
