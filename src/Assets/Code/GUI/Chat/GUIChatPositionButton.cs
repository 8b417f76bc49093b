/*
 * Holds one clickable coordinate label and its "x,y" text. Clicks go to
 * GUIChatFullMessage.clickInPosButton, and callers can set the button's width while its height
 * stays the same.
 */
using TMPro;
using UnityEngine;

public class GUIChatPositionButton : MonoBehaviour
{
	private GUIChatFullMessage _parent;
	private string _text;
	private RectTransform _rectTr;
	public void updateData(GUIChatFullMessage parent, string text)
	{
		_parent = parent;
		_text = text;
		base.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = _text;
		// Both updateData and setWidth fetch the RectTransform lazily, so either one may be called
		// first.
		if (_rectTr == null)
		{
			_rectTr = GetComponent<RectTransform>();
		}
	}
	public void clickInPos()
	{
		_parent.clickInPosButton(_text);
	}
	public void setWidth(float width)
	{
		if (_rectTr == null)
		{
			_rectTr = GetComponent<RectTransform>();
		}
		_rectTr.sizeDelta = new Vector2(width, _rectTr.sizeDelta.y);
	}
}
