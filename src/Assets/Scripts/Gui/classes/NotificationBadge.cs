/*
 * Small badge whose visibility and NotificationText label are set by callers; it starts hidden on
 * Awake.
 */
using UnityEngine;
using Logic;

public class NotificationBadge : MonoBehaviour {

    private void Awake()
    {
        this.setVisible(false);
    }

	public void setVisible(bool visible, string text)
	{
        // Text is updated only when showing, so hiding keeps the previous label.
        if(visible)
        {
		    this.setText(text);
        }

        this.setVisible(visible);
	}
	public void setVisible(bool visible)
	{
		SwapVisibilityHelper.setVisibleRecursive(this.transform, visible);
	}

	public void setText(string text)
	{
		this.transform.Search<TMPro.TextMeshProUGUI>("NotificationText").text = text;
	}
}
