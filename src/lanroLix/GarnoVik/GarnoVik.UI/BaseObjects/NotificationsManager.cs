using UnityEngine;

// Whether the game may send the player notifications. The choice is kept in SaveSys; the player is
// asked once, after his first daily quest, and can switch it in the settings.
public class NotificationsManager : MonoBehaviour
{
	private const string ENABLED_KEY = "NOTIFICATION_ENABLED";
	private const string ASKED_KEY = "NOTIFICATION_ASKED";

	public static bool NOTIFICATION_ENABLED
	{
		get { return SaveSys.getString(ENABLED_KEY, "1", SaveSys.Mode.Local) == "1"; }
	}

	public static void setNotificationEnable()
	{
		SaveSys.setString(ENABLED_KEY, "1", SaveSys.Mode.Local);
	}

	public static void setNotificationDisable()
	{
		SaveSys.setString(ENABLED_KEY, "0", SaveSys.Mode.Local);
	}

	public void showNotificationDialog()
	{
		if (SaveSys.getString(ASKED_KEY, string.Empty, SaveSys.Mode.Local) == "1")
		{
			return;
		}
		SaveSys.setString(ASKED_KEY, "1", SaveSys.Mode.Local);

		ModalPanel.Instance.ChoiceTwoButton("Notifications",
			"Do you want to be told when your troops and buildings are ready?",
			TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OK),
			TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CANCEL),
			setNotificationEnable, setNotificationDisable);
	}
}
