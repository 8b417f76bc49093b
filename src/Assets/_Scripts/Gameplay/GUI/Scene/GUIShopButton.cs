/*
 * Shop button that the base class shows or hides by scene, with a notification badge whose count
 * another component sets through updateData. A positive amount shows the number; zero or less
 * hides the badge and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopButton : GUISceneActivation
{
    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationNumber;

    protected override void Awake()
    {
        base.Awake();
        _notificationBadge = transform.Find("NotificationBadge").gameObject;
        _notificationNumber = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
    }
	
	public void updateData(int amount)
    {
        if (amount > 0)
        {
            _notificationBadge.SetActive(true);
            _notificationNumber.text = amount.ToString();
        }
        else
        {
            _notificationBadge.SetActive(false);
            _notificationNumber.text = string.Empty;
        }
    }
}
