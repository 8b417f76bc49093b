/*
 * Runs the clan dialog with two tabs, an info tab for one clan and a clan search tab. updateData
 * picks the tab: a clan id set through setClanIdToRequest wins over the player's own clan, and
 * with neither the search tab opens. Picking a search result shows that clan in the info tab with
 * a back button. Switching to search or disabling the dialog clears the requested id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIClanDialog : GUIDialog
{
	//--------------------------------------------------
	private GUIClanInfoTab _tabMyClan;
	private GUISearchClanTab _tabClanSearch;

	private GameObject _backButton;

	private Image _tabMyClanImage;
	private Image _tabClanSearchImage;

	/// <summary>
	/// Tracks the tab last chosen through the tab methods; clickInClan and clickInBack leave it
	/// unchanged.
	/// </summary>
	private bool _tabMyClanOpen;
	private bool _hasClan = false;
	private bool _requesting = false;

	private string _currentClanId;
	private int _capacity = 100;
	private string _clanIDToRequest;
	//--------------------------------------------------
	protected override void Awake()
	{
		_backButton = transform.Find("Dialog/Header/BackButton").gameObject;

		_tabMyClanImage = transform.Find("Dialog/Header/TabMyClan/TabMyClan").GetComponent<Image>();
		_tabClanSearchImage = transform.Find("Dialog/Header/TabSearchClan/TabSearchClan").GetComponent<Image>();
		_tabClanSearchImage.color = Color.gray;

		_tabMyClan = transform.Find("Dialog/TabMyClan").GetComponent<GUIClanInfoTab>();
		_tabMyClan.init(this);

		_tabClanSearch = transform.Find("Dialog/TabSearchClan").GetComponent<GUISearchClanTab>();
		_tabClanSearch.init(this);
		_tabClanSearch.gameObject.SetActive(false);

		_tabMyClanOpen = true;
		base.Awake();
	}
	//--------------------------------------------------
	public override void updateData()
	{
		_backButton.SetActive(false);

		checkClan();

		if (_hasClan)
		{
			_tabMyClan.setClanIdRequesting(_currentClanId);
			clickMyClanTab(true);
		}
		else
		{
			clickSearchClan(true);
		}
		
	}

	//--------------------------------------------------
	private void checkClan()
	{
		_currentClanId = string.Empty;
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
			_currentClanId = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id;

		// A player in clan A with a requested clan B gets B; with no clan and no request, _hasClan
		// ends false.
		_currentClanId = !string.IsNullOrEmpty(_clanIDToRequest) ? _clanIDToRequest : _currentClanId;

		_hasClan = !string.IsNullOrEmpty(_currentClanId);
	}

	//--------------------------------------------------
	public void clickMyClanTab(bool force = false)
	{
		// Without force, the method refuses when there is no clan and does nothing when the tab is
		// already open.
		if (!force)
		{
			if (!_hasClan)
			{
				Singleton<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_JOIN_FIRST_A_CLAN, Color.red);
				return;
			}
			if (_tabMyClanOpen)
				return;
		}
		
		_backButton.gameObject.SetActive(false);
		_tabClanSearch.hide();
		_tabClanSearch.gameObject.SetActive(false);
		_tabMyClan.gameObject.SetActive(true);

		// Replaces the id set in updateData: the requested clan id when one is set, empty
		// otherwise.
		string idToSend = !string.IsNullOrEmpty(_clanIDToRequest) ? _clanIDToRequest : string.Empty;
		_tabMyClan.setClanIdRequesting(idToSend);
		_tabMyClan.updateData();
		_tabMyClanOpen = true;

		_tabMyClanImage.color = Color.white;
		_tabClanSearchImage.color = Color.gray;
		
	}


	//--------------------------------------------------
	public void clickSearchClan(bool force = false)
	{
		if (!force)
		{
			if (!_tabMyClanOpen)
				return;
		}
		_backButton.gameObject.SetActive(false);
		_tabMyClan.hide();
		_tabMyClan.gameObject.SetActive(false);
		_tabClanSearch.gameObject.SetActive(true);
		_tabClanSearch.updateData();
		_tabMyClanOpen = false;

		_tabClanSearchImage.color = Color.white;
		_tabMyClanImage.color = Color.gray;

		// Dropping the request and rechecking leaves _hasClan reflecting only the player's own
		// clan.
		_clanIDToRequest = string.Empty;
		checkClan();
	}

	//--------------------------------------------------
	public void clickInClan(string clanId)
	{
		// _tabMyClanOpen stays false, so hide still treats search as the open tab.
		_tabClanSearch.gameObject.SetActive(false);

		_tabMyClan.setClanIdRequesting(clanId);
		_tabMyClan.updateData();
		_tabMyClan.gameObject.SetActive(true);
		
		_backButton.SetActive(true);
	}
	//--------------------------------------------------
	public void clickInBack()
	{
		_tabClanSearch.gameObject.SetActive(true);
		_tabMyClan.hide();
		_backButton.SetActive(false);
	}

	//--------------------------------------------------
	public override void hide()
	{
		// When _hideCall is set and search was the open tab, the tab colours are reset and an info
		// tab opened from search results is deactivated.
		if (_hideCall)
		{
			if (_tabMyClanOpen)
			{
				_tabClanSearch.hide();
			}
			else
			{
				_tabClanSearch.hide();
				_tabClanSearchImage.color = Color.white;
				_tabMyClanImage.color = Color.gray;

				if (_tabMyClan.gameObject.activeSelf)
					_tabMyClan.gameObject.SetActive(false);
			}

		}
		
		base.hide();
	}

	//--------------------------------------------------
	public void OnDisable()
	{
		base.OnDisable();
		_tabMyClan.onDisable();
		// The next updateData then falls back to the player's own clan.
		_clanIDToRequest = string.Empty;
	}

	//--------------------------------------------------
	public void clickInCreateClan()
	{
		hide();
		Singleton<GUIManager>.Instance.openDialog("GUICreateClanDialog");
	}

	//--------------------------------------------------
	public void clickInClanSettings()
	{
		_tabClanSearch.setOpeninngCreateClan(true);

		// The create dialog is switched to settings mode before it opens; unlike
		// clickInCreateClan, this dialog is not hidden first.
		Singleton<GUIManager>.Instance.getGUIElementyByName(GUIManager.Dialogs.CreateClanDialog).GetComponent<GUICreateClanDialog>().setChangeSetting(true);
		Singleton<GUIManager>.Instance.openDialog(GUIManager.Dialogs.CreateClanDialog);
	}


	//--------------------------------------------------
	public void setRequesting(bool requesting)
	{
		_requesting = requesting;
	}
	//--------------------------------------------------
	public bool isRequesting()
	{
		return _requesting;
	}
	//--------------------------------------------------
	public void setClanIdToRequest(string clanIDToRequest)
	{
		_clanIDToRequest = clanIDToRequest;
	}
}
