/*
 * Settings dialog that mirrors audio, notification and cloud sign-in state onto toggle buttons.
 * updateData reads each manager and paints a button's sprite and label from the same boolean; each
 * click flips the state and repaints the same way. Language changes go through a confirmation.
 * Achievements, sign-in and links run through the time planner. While sign-in or a link is
 * pending, the event system is disabled to block input, and the completion paths turn it back on.
 * After sign-in, cloud save data is compared with the local client ID to decide between switching
 * account, saving locally or running a pending action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using GarnoVik.Game;
using GarnoVik.Loading;

public class GUISettings : GUIDialog
{
	public delegate void VoidMethod();

	/// <summary>
	/// These are the destinations for the open buttons, each handed to openLink.
	/// </summary>
	private string _termsOfService = "http://www.gamestudio.example/#!terms-of-use/hkqpa";
	private string _customerService = "http://www.gamestudio.example/#!customer-support-1/c87ed";
	private string _credits = "";
	private string _privacyPolicy = "http://www.gamestudio.example/#!privacy-policy/rvrrn";

	GameObject _musicButton;
	GameObject _soundEffectButton;
	GameObject _languageButton;
	GameObject _languageScroll;
	string _languageSelected;
	GameObject _notificationButton;
	GameObject _googleButton;
	/// <summary>
	/// Action to rerun once a sign-in ends with matching cloud data; it is set when achievements
	/// are requested while signed out.
	/// </summary>
	VoidMethod _methodWhenLogin;
	/// <summary>
	/// Link opened by the parameterless openLink when the time planner fires it.
	/// </summary>
	private string _lastLink;
	private EventSystem _eventSystem;

	protected override void Awake( )
	{
		base.Awake( );
		_musicButton = this.transform.Find("Dialog/Content/TopButtons/Music/Button").gameObject;
		_soundEffectButton = this.transform.Find("Dialog/Content/TopButtons/SoundEffect/Button").gameObject;
		_languageButton = this.transform.Find("Dialog/Content/TopButtons/Language/Button").gameObject;
		_languageScroll = _languageButton.transform.parent.Find("Scroll").gameObject;
		_eventSystem = EventSystem.current;
		_notificationButton = this.transform.Find("Dialog/Content/BotButtons/Notifications").gameObject;
		_googleButton = this.transform.Find("Dialog/Content/MiddleButtons/GooglePlay/Button").gameObject;
	}

	public override void updateData( )
	{
		// Fetched again when Awake found no current event system.
		if (_eventSystem == null)
		{
			_eventSystem = EventSystem.current;
		}

		bool mute = AudioManager.Instance.isMuteMusic();
		setButtonColor(_musicButton, mute ? Color.red : Color.green);
		// The label id follows the same boolean as the color, so sprite and text agree.
		setText(_musicButton, (TID)(mute ? 130186 : 130187));
		
		mute = AudioManager.Instance.isMuteSFX();
		setButtonColor(_soundEffectButton, mute ? Color.red : Color.green);
		setText(_soundEffectButton, (TID)(mute ? 130186 : 130187));
		
		// The language list starts closed on each refresh.
		_languageScroll.SetActive(false);
		
		bool not = NotificationsManager.NOTIFICATION_ENABLED;
		setButtonColor(_notificationButton, not ? Color.green : Color.red);
		setText(_notificationButton, (TID)(not ? 130187 : 130186));
		
		bool google = GoogleSDKManager.Instance.isSignInSuccessful();
		setButtonColor(_googleButton, google ? Color.green : Color.red);
		setText(_googleButton, (TID)(google ? 130190 : 130189));
	}

	private void setButtonColor(GameObject go, Color color)
	{
		// Only Color.red and Color.green pick a sprite name; the sprite goes to the first Image
		// among the button's children.
		string green = "";
		if (color == Color.red)
			green = "gui_long_red_button";
		if (color == Color.green)
			green = "gui_long_green_button";
		
		var sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(green);
		go.GetComponentInChildren<Image>().sprite = sprite;
	}

	public void setText(GameObject go, TID tidText)
	{
		// The localized text for the id is written to the first TMP text among the children.
		string text = TextModel.findByNameAndReplaceLbs(tidText);

		go.GetComponentInChildren<TextMeshProUGUI>().text = text;
	}

	public void clickInMusicButton()
	{
		bool mute = AudioManager.Instance.isMuteMusic();
		// Flips the stored setting, then repaints from the new value using updateData's mapping.
		mute = !mute;
		AudioManager.Instance.setMuteMusic(mute);

		setButtonColor(_musicButton, mute ? Color.red : Color.green);
		setText(_musicButton, (TID)(mute ? 130186 : 130187));
	}

	public void clickInSoundEffectButton()
	{
		bool mute = AudioManager.Instance.isMuteSFX();
		mute = !mute;
		AudioManager.Instance.setMuteSFX(mute);

		setButtonColor(_soundEffectButton, mute ? Color.red : Color.green);
		setText(_soundEffectButton, (TID)(mute ? 130186 : 130187));
	}

	public void clickInLanguageButton()
	{
	}

    public void clickInSomeLanguageButton(string language)
    {
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.acceptMethod = clickAcceptInLanguageButton;
		info.cancelMethod = clickCancelInLanguageButton;
		info.headerText = TID.TID_SETTINGS_CHANGE_LANGUAGE_HEADER;
		info.mainText = TID.TID_SETTINGS_CHANGE_LANGUAGE;
		info.oneButton = false;
		BothGUIManager.Instance.showConfirmationDialog(info);
		// Kept for the accept callback, which parses it as a GameInfo.Language name; Enum.Parse is
		// case-sensitive and throws if the string names no member.
		_languageSelected = language;
    }

	private void clickAcceptInLanguageButton()
	{
		_languageScroll.SetActive( false );
		var newLanguage= (GameInfo.Language)Enum.Parse(typeof(GameInfo.Language), _languageSelected);
		GameInfo.Instance.gameLanguage = newLanguage;
	}

	private void clickCancelInLanguageButton()
	{
	}

	public void clickInAchievements()
	{
		// Scheduled on the time planner with a fresh id rather than called directly; the delayed
		// method does the work.
		GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(new Battle(clickInAchievementsDelayed)), 0.2f);
	}

	void clickInAchievementsDelayed()
	{
		if (GoogleSDKManager.Instance.isSignInSuccessful())
		{
			GoogleSDKManager.Instance.getAchievementMan().showAchievementsUI();
		}
		else 
		{
			// Not signed in: remember this method so finishLoadFromGoogle runs it once after a
			// sign-in with matching data, then start sign-in directly.
			_methodWhenLogin = clickInAchievementsDelayed;
			clickInGooglePlayButtonDelayed();
		}
	}

	void signInAtAchievement(bool success)
	{
		if (success)
		{
			clickInAchievementsDelayed();
		}
	}

	public void clickInGooglePlayButton()
	{
		GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(new Battle(clickInGooglePlayButtonDelayed)), 0.2f);
	}

	void clickInGooglePlayButtonDelayed()
	{
		bool google = GoogleSDKManager.Instance.isSignInSuccessful();
		// Acts as a toggle. When signed in, it signs out and reports failure, which repaints the
		// button and restores input; otherwise, input stays disabled until the sign-in callback.
		if (google)
		{
			GoogleSDKManager.Instance.signOut();
			signInFinish(false);
		} 
		else
		{
			_eventSystem.enabled = false;
			GoogleSDKManager.Instance.signIn(signInFinish);
		}
	}

	void signInFinish(bool success)
	{
		setButtonColor(_googleButton, success ? Color.green : Color.red);
		setText(_googleButton, (TID)(success ? 130190 : 130189));
		
		// Success continues to the cloud read; failure signs out and restores input.
		if (success)
		{
			GoogleSDKManager.Instance.cloudReadGameData(finishLoadFromGoogle);
		} 
		else 
		{
			GoogleSDKManager.Instance.signOut();
			_eventSystem.enabled = true;
		}
	}

	void finishLoadFromGoogle(bool sucessful)
	{
		if (sucessful)
		{
			// si tengo savegrames tengo que ver si me quedo con estos o con unos guardados de antes
			// Options: replace or don't replace
			if (GoogleSDKManager.Instance.isOpenSaveDataSuccessful())
			{	
				// Cloud data exists, and its ID is compared with the local client's to detect a
				// save from another account.
				if (GoogleSDKManager.Instance.hasGoogleData())
				{
					if (GoogleSDKManager.Instance.getGoogleDataID() != Client.getClientSingleton().getID())
					{
						string headText = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_HEAD);
						KeyValuePair<string, string> login = new KeyValuePair<string, string>("<current>", GoogleSDKManager.Instance.getGoogleDataName());
						KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", GoogleSDKManager.Instance.getGoogleDataLevel());
						string bodyText = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_BODY, login, level);
						string replay = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OK);
						string dontReplay = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CANCEL);

						// OK switches to the cloud account: input is disabled and a reload is
						// scheduled on the time planner, and the credentials and stored
						// preferences are written in the same callback. Cancel is handled as a
						// failed sign-in.
						ModalPanel.Instance.ChoiceTwoButton(headText, bodyText, replay, dontReplay, delegate
						{
							_eventSystem.enabled = false;
							GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, delayedReload, 0.2f);
					
							string user_id = GoogleSDKManager.Instance.getGoogleDataID();
							string user_token = GoogleSDKManager.Instance.getGoogleDataFbToken();
							Client.getClientSingleton().setCredentials(user_token, user_id);
							GoogleSDKManager.Instance.saveDataGoogleInPlayerPref();
						}, delegate
						{
							DEBUGShowSavedCredentials();
							signInFinish(false);
							Invoke("DEBUGShowSavedCredentials", 11f);
						});
						// Input is re-enabled right after the panel is shown so its buttons work,
						// and the return skips the rest.
						_eventSystem.enabled = true;
						return;
					}
					else
					{
						// Same account: run the pending action once and clear it, then check
						// achievements.
						if (_methodWhenLogin != null)
						{
							_methodWhenLogin();
							_methodWhenLogin = null;
						}

						GoogleSDKManager.Instance.getAchievementMan().checkAllAchievement();
					}
				}
				else 
				{
					//guardo en google
					GoogleSDKManager.Instance.getAchievementMan().checkAllAchievement();
					// With no cloud data yet, the local game is saved to the cloud after the
					// achievement check.
					GoogleSDKManager.Instance.cloudSaveGameData();
				}
			}
			else 
			{
				//no me dejo trabajar con google 
				signInFinish(false);
				// Returns early after restoring input; the other branches fall through to the
				// final enable.
				_eventSystem.enabled = true;
				return;
			}
		}
		else 
		{
			//no me dejo trabajar con google 
			signInFinish(false);
		}
		_eventSystem.enabled = true;
	}

	public void delayedReload() 
	{
		_eventSystem.enabled = true;
		// Input is restored before the game flow reloads.
		StartGameFlow.Instance.reload();
	}

	public void clickInNotification()
	{
		bool enable = NotificationsManager.NOTIFICATION_ENABLED;
	
		if (enable) 
			NotificationsManager.setNotificationDisable();
		else
			NotificationsManager.setNotificationEnable();
	
		// Repaints from the flipped local value rather than rereading NOTIFICATION_ENABLED.
		enable = !enable;
		setButtonColor(_notificationButton, enable ? Color.green : Color.red);
		setText(_notificationButton, (TID)(enable ? 130187 : 130186));
	}

	public void openTermsOfService( )
	{
		openLink(_termsOfService);
	}

	public void openCustomerService( )
	{
		openLink(_customerService);
	}
	public void openCredits( )
	{
		openLink(_credits);
	}

	public void openPrivacyPolicy( )
	{
		openLink(_privacyPolicy);
	}

	private void openLink(string link)
	{
		// A null or empty link does nothing. Otherwise the link is kept in _lastLink, the overload
		// below is scheduled on the time planner with 0.15, and input is disabled until it runs.
		if (!string.IsNullOrEmpty(link)) 
		{
			_lastLink = link;
			GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 150 / 1000f, openLink, 150 / 1000f);

			if (_eventSystem == null)
			{
				_eventSystem = EventSystem.current;
			}
			_eventSystem.enabled = false;
		}
	}

	void openLink()
	{
		if (_eventSystem == null)
		{
			_eventSystem = EventSystem.current;
		}
		_eventSystem.enabled = true;
		// Input is restored before the stored link goes to Application.OpenURL.
		Application.OpenURL(_lastLink);
	}

	void DEBUGShowSavedCredentials()
	{
		// Logs the user ID kept in the local save under LOGIN_USER_ID.
		Debug.Log("Player Credentials: " + SaveSys.getString("LOGIN_USER_ID", "", SaveSys.Mode.Local));
	}
}
