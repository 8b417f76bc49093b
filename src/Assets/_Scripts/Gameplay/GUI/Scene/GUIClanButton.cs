/*
 * A clan button that shows only once the main player is near the clan unlock level and opens the
 * clan dialog when that level is reached. It extends GUISceneActivation, so the base scene-list
 * check still applies. Awake listens for player loads; for the main player it hooks level-ups, and
 * these rerun sceneLoaded once the level reaches the threshold. sceneLoaded caches the clan
 * dialog, then shows or hides the button and tints it through checkAvailable. onClick either opens
 * the dialog or shows a message naming the required level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIClanButton : GUISceneActivation
{
    private bool _available;

    private GUIClanDialog _clanDialog;

    /// <summary>
    /// -1 means the threshold has not been read yet. Once read, it is one below the global unlock
    /// level, so the button appears one level early, greyed out.
    /// </summary>
    private int LEVEL_TO_SHOW = -1;

    protected override void Awake()
    {
        base.Awake();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
    }

    private void onPlayerLoad(Player p, bool mainP)
    {
        if (mainP)
        {
            // Removing before adding keeps a single subscription when the main player is loaded
            // more than once.
            p.OnPlayerLevelUp -= onPlayerLevelUp;
            p.OnPlayerLevelUp += onPlayerLevelUp;
        }
    }

    private void onPlayerLevelUp(int level)
    {
        if (LEVEL_TO_SHOW < 0)
        {
            LEVEL_TO_SHOW = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue - 1;
        }
        // A level-up can only trigger a refresh here; hiding is left to the checks inside
        // sceneLoaded.
        if (LEVEL_TO_SHOW <= level)
        {
            sceneLoaded();
        }
    }

    override public void sceneLoaded()
    {
        base.sceneLoaded();
        
        // The dialog is looked up by name once and cached; it stays null while no GUI element
        // named "ClanDialog" exists.
        if (_clanDialog == null)
        {
            GUIElement guiElement = Singleton<GUIManager>.Instance.getGUIElementyByName("ClanDialog");
            if (guiElement != null)
            {
                _clanDialog = guiElement.GetComponent<GUIClanDialog>();
            }
        }
        
        if (showInCurrentScene())
        {
            this.gameObject.SetActive(true);
            checkAvailable();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    override protected bool showInCurrentScene()
    {
        // Without a main player the button is hidden, whatever the scene.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
        {
            return false;
        }
        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();

        if (LEVEL_TO_SHOW < 0)
        {
            LEVEL_TO_SHOW = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue - 1;
        }
        // For example, with an unlock level of 10, the threshold is 9: level 8 hides the button,
        // level 9 shows it grey, and level 10 shows it white.
        if (playerLevel < LEVEL_TO_SHOW)
        {
            return false;
        }

        // The level gate runs first, so the base scene-list check only applies to players past the
        // threshold.
        return base.showInCurrentScene();
    }

	
    public void checkAvailable()
    {
        int val = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        // Unlike the visibility check, availability compares against the full unlock level,
        // without the -1.
        _available = val <= playerLevel;

        if (!_available)
        {
            GetComponent<Image>().color = Color.gray;
        }
        else
        {
            GetComponent<Image>().color = Color.white;
        }
    }
		
	public void onClick()
	{
		// Clicks are ignored while the dialog is still waiting on a request.
		if (_clanDialog.isRequesting())
		{
			return;
		}
		if (_available)
		{
			string id = string.Empty;
			if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
			{
				id = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id;
			}
			Singleton<GUIManager>.Instance.openDialog(GUIManager.Dialogs.ClanDialog);
		}
		else
		{
			int val = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
			// Replaces "<level>" in the message with the unlock level.
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_MSG_CLAN_BUTTON_REACH_LEVEL, UnityEngine.Color.red, new string[] { "<level>", val.ToString() });
		}
	}

    protected override void OnDestroy()
    {
        // During a reload or quit, all cleanup is skipped, including the base class's scene-event
        // unsubscription.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        
        base.OnDestroy();

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;
    }
}
