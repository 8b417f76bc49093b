/*
 * Shows a small action bubble beside a clicked full chat message, with a clan button and up to
 * three position buttons built from the coordinates found in that message. updateData fills in and
 * positions the bubble, then fades it in. Button clicks pass the message's player id, clan id or
 * chosen point on to the owning GUIChat. Showing and hiding run as canvas-group fade actions plus
 * GlobalTimePlanner timers, and _fading marks a hide whose deferred deactivation has not run yet.
 * init must be called first, because it caches the child buttons that every other method uses.
 */
using Cocos2D;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChatBubble : MonoBehaviour
{
	private GameObject _viewInMapButton;
	private GameObject _viewClanButton;
	private GameObject _pos1Button;
	private GameObject _pos2Button;
	private GameObject _pos3Button;
	private CanvasGroup _canvas;
	public float _timeAnimation = 0.2f;
	private int _invokeIdHide;
	private int _invokeIdShow;
	private bool _fading;
	private GUIChat _chat;
	private GUIChatFullMessage _messageClicked;
	public void init(GUIChat chat)
	{
		_chat = chat;
		_canvas = base.GetComponent<CanvasGroup>();
		_viewInMapButton = base.transform.Find("ViewInMap").gameObject;
		_viewClanButton = base.transform.Find("ViewClan").gameObject;
		_pos1Button = base.transform.Find("Position1").gameObject;
		_pos2Button = base.transform.Find("Position2").gameObject;
		_pos3Button = base.transform.Find("Position3").gameObject;
		// The bubble begins hidden: this call fades it out and deactivates it after
		// _timeAnimation.
		hide();
	}
	public void updateData(GUIChatFullMessage messageClicked)
	{
		_messageClicked = messageClicked;
		updatePos();
		int numberValue = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL").NumberValue;
		// The clan button appears only when the main player's level reaches the unlock value from
		// the globals table and the message carries a clan id.
		if (DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= numberValue)
		{
			if (string.IsNullOrEmpty(messageClicked.getMessage().clanId))
			{
				_viewClanButton.SetActive(false);
			}
			else
			{
				_viewClanButton.SetActive(true);
			}
		}
		else
		{
			_viewClanButton.SetActive(false);
		}
		List<Point> allPoints = messageClicked.getAllPoints();
		// Buttons fill in order. With two points, Position1 and Position2 get "x,y" labels and
		// Position3 is turned off; points past the third get no button.
		if (allPoints.Count > 0)
		{
			_pos1Button.SetActive(true);
			KeyValuePair<string, string> replaceValue = new KeyValuePair<string, string>("<current>", allPoints[0].x + "," + allPoints[0].y);
			string text = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[1] { replaceValue });
			_pos1Button.GetComponentInChildren<TextMeshProUGUI>().text = text;
			if (allPoints.Count > 1)
			{
				_pos2Button.SetActive(true);
				KeyValuePair<string, string> replaceValue2 = new KeyValuePair<string, string>("<current>", allPoints[1].x + "," + allPoints[1].y);
				string text2 = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[1] { replaceValue2 });
				_pos2Button.GetComponentInChildren<TextMeshProUGUI>().text = text2;
				if (allPoints.Count > 2)
				{
					_pos3Button.SetActive(true);
					KeyValuePair<string, string> replaceValue3 = new KeyValuePair<string, string>("<current>", allPoints[2].x + "," + allPoints[2].y);
					string text3 = TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_BUBBLE_GO_BUTTON, new KeyValuePair<string, string>[1] { replaceValue3 });
					_pos3Button.GetComponentInChildren<TextMeshProUGUI>().text = text3;
				}
				else
				{
					_pos3Button.SetActive(false);
				}
			}
			else
			{
				_pos2Button.SetActive(false);
				_pos3Button.SetActive(false);
			}
		}
		else
		{
			_pos1Button.SetActive(false);
			_pos2Button.SetActive(false);
			_pos3Button.SetActive(false);
		}
		show();
	}
	public void updatePosNextFrame()
	{
		// Repositions after a timer of about 0.02 s instead of immediately.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.019999999552965164, new InvokeTimeFinish(delegate
		{
			updatePos();
		}), 0.02f);
	}
	public void updatePos()
	{
		// Places the bubble at the message's position, then shifts it by half the message's size
		// times the bubble's world x scale, applied to both axes.
		Vector3 position = _messageClicked.transform.position;
		base.transform.position = position;
		base.transform.position += (Vector3)(_messageClicked.GetComponent<RectTransform>().sizeDelta * 0.5f * base.transform.lossyScale.x);
		// Once the bubble's anchored y goes above 1080, it is hidden.
		if (base.transform.GetComponent<RectTransform>().anchoredPosition.y > 1080f)
		{
			hide();
		}
	}
	public void clickInViewInMap()
	{
		_chat.clickInViewInMap(_messageClicked.getMessage().playerId);
	}
	public void clickInViewClan()
	{
		_chat.clickInViewClan(_messageClicked.getMessage().clanId);
	}
	public void clickInPos(int pos)
	{
		// pos is 1-based to match Position1 through Position3, so pos 1 reads point index 0.
		_chat.clickInPos(_messageClicked.getAllPoints()[pos - 1]);
	}
	public void show()
	{
		// If a hide is still fading, a second show is queued for after _timeAnimation, so the
		// bubble reappears once the pending hideDelayed has deactivated it. The fade-in below
		// still starts right away.
		if (_fading)
		{
			_invokeIdShow = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(delegate
			{
				show();
			}), _timeAnimation).id;
		}
		// Earlier fade actions on the canvas are cleared first, so a running fade-out does not
		// compete with the new fade-in.
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvas);
		base.gameObject.SetActive(true);
		_canvas.alpha = 0f;
		Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0f, 1f), _canvas, false);
	}
	public void hide()
	{
		_fading = true;
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvas);
		Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1f, 0f), _canvas, false);
		// Cancels any queued show, so it cannot reopen the bubble after this hide.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdShow);
		// Deactivation waits until the fade-out has finished; hideDelayed then clears _fading.
		_invokeIdHide = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish(delegate
		{
			hideDelayed();
		}), _timeAnimation).id;
	}
	public void hideDelayed()
	{
		_fading = false;
		base.gameObject.SetActive(false);
		// Position buttons are turned off along with the bubble; updateData turns the needed ones
		// back on.
		_pos1Button.SetActive(false);
		_pos2Button.SetActive(false);
		_pos3Button.SetActive(false);
	}
	public bool isHidden()
	{
		return !base.gameObject.activeSelf;
	}
	public bool isFading()
	{
		return _fading;
	}
	public bool isOpen()
	{
		// True only while the object is active and no hide is in progress.
		return base.gameObject.activeSelf && !isFading() && !isHidden();
	}
}
