/*
 * Shows one clan's details and member list, and handles what the viewer can do with it. updateData
 * shows a loading view and picks the clan id: the one set through setClanIdRequesting, or else the
 * player's own clan. After a short timer it requests that clan from the server. onClanAnswer
 * parses the reply, stores it as the player's clan when the ids match, computes the join flags,
 * and redraws the header and the pooled member rows. Button state and the join, leave, promote,
 * demote and kick handlers depend on the viewer's role taken from the member list. Join, leave and
 * kick requests mark the owning GUIClanDialog as busy, and their callbacks clear that mark.
 */
using System;
using System.Collections.Generic;
using GarnoVik.Game;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIClanInfoTab : MonoBehaviour
{
	private const int LEADER_BOARD_CAPACITY = 100;

	private GUIClanDialog _clanDialog;

	private Image _clanHonorImage;

	private Image _clanIconBg;

	private Image _clanIconSymbol;

	private TextMeshProUGUI _clanTagAndName;

	private TextMeshProUGUI _honorAmountText;

	private TextMeshProUGUI _totalCrownsText;

	private TextMeshProUGUI _countryText;

	private TextMeshProUGUI _crownsReqText;

	private TextMeshProUGUI _numMembersText;

	private TextMeshProUGUI _descriptionText;

	private GameObject _clanSettingsButton;

	private GameObject _clanJoinButton;

	private GameObject _clanLeaveButton;

	private List<GUIClanUserInfo> _allUserInfo;

	private UIInfiniteScroll _scroll;

	private GameObject _data;

	private GameObject _botData;

	private LoadingImg _noData;

	private GUIPlayerInfoMenu _playerInfoMenu;

	/// <summary>
	/// Clan to load next. It is set from outside before updateData and cleared by hide, so the next
	/// load falls back to the player's own clan.
	/// </summary>
	private string _clanIdRequesting;

	private ClanInfo _clanInfo;

	private Countries _countries;

	private List<ClanInfo.ClanMemberInfo> _clanMembers;

	/// <summary>
	/// Viewer's role in the shown clan, or null when the viewer is not a member; it is passed to
	/// the player info menu along with the tapped row.
	/// </summary>
	private ClanRoleModel _myRole;

	/// <summary>
	/// Member picked for kicking, kept until the confirmation dialog's accept callback runs.
	/// </summary>
	private ClanInfo.ClanMemberInfo _clanMemberTemp;

	private bool _showBackButton;

	private bool _dragging;

	private bool _hasClan;

	/// <summary>
	/// These three flags are computed in onClanAnswer. They are read both to gray the join button
	/// and to choose the message in clickInJoinClan.
	/// </summary>
	private bool _enoughCrowns;

	private bool _clanFull;

	/// <summary>
	/// Row chosen for promotion to role 4, read later by confirmChangeLeader.
	/// </summary>
	private GUIClanUserInfo _userInfoToPromote;

	/// <summary>
	/// Wait before the clan request is sent, passed to the time planner in updateData.
	/// </summary>
	private float _delay = 0.2f;

	private string _myId;

	/// <summary>
	/// Must run before any other method, since it resolves every child by path and builds the row
	/// pool.
	/// </summary>
	public void init(GUIClanDialog clanDialog)
	{
		_clanDialog = clanDialog;
		_clanTagAndName = base.transform.Find("Top/Data/ClanName").GetComponent<TextMeshProUGUI>();
		_clanHonorImage = base.transform.Find("Top/Data/ClanIcon/ClanHonorIcon").GetComponent<Image>();
		_clanIconBg = base.transform.Find("Top/Data/ClanIcon/ClanIconBackground").GetComponent<Image>();
		_clanIconSymbol = base.transform.Find("Top/Data/ClanIcon/ClanIconSymbol").GetComponent<Image>();
		_honorAmountText = base.transform.Find("Top/Data/Rank/Honor/HonorAmount").GetComponent<TextMeshProUGUI>();
		_totalCrownsText = base.transform.Find("Top/Data/Rank/Crowns/CrownsAmount").GetComponent<TextMeshProUGUI>();
		_countryText = base.transform.Find("Top/Data/Rank/Country/CountryAmount").GetComponent<TextMeshProUGUI>();
		_crownsReqText = base.transform.Find("Top/Data/Rank/CrownsReq/CrownsReqAmount").GetComponent<TextMeshProUGUI>();
		_numMembersText = base.transform.Find("Top/Data/Rank/Members/MembersAmount").GetComponent<TextMeshProUGUI>();
		_descriptionText = base.transform.Find("Top/Data/DescAndButtons/Description").GetComponent<TextMeshProUGUI>();
		_clanSettingsButton = base.transform.Find("Top/Data/DescAndButtons/ClanSettingButton").gameObject;
		_clanJoinButton = base.transform.Find("Top/Data/DescAndButtons/JoinButton").gameObject;
		_clanLeaveButton = base.transform.Find("Top/Data/DescAndButtons/LeaveButton").gameObject;
		_scroll = base.transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();
		_playerInfoMenu = base.transform.Find("Bot/PlayerInfoMenu").GetComponent<GUIPlayerInfoMenu>();
		_playerInfoMenu.init(this);
		_data = base.transform.Find("Top/Data").gameObject;
		_botData = base.transform.Find("Bot").gameObject;
		_noData = base.transform.Find("Top/NoData").GetComponent<LoadingImg>();
		_countries = new Countries();
		initClanUserInfo();
	}

	/// <summary>
	/// Collects every row already under the scroll content into a fixed pool. Rows are reused and
	/// never created here.
	/// </summary>
	public void initClanUserInfo()
	{
		_allUserInfo = new List<GUIClanUserInfo>();
		foreach (Transform item in _scroll.content.transform)
		{
			GUIClanUserInfo component = item.GetComponent<GUIClanUserInfo>();
			component.init();
			_allUserInfo.Add(component);
		}
	}

	public void updateData()
	{
		// Cached so updateUserInfo can mark the viewer's own row.
		_myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		setLoading(true);
		// An empty id means no clan was chosen from outside, so the player's own clan is shown.
		if (string.IsNullOrEmpty(_clanIdRequesting))
		{
			_clanIdRequesting = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id;
		}
		// The request is delayed by _delay through the global time planner; finishFadeIn then
		// sends it.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, delegate
		{
			finishFadeIn();
		}, 0.2f);
	}

	private void finishFadeIn()
	{
		// If no id is available, only an error is logged and no request goes out.
		if (!string.IsNullOrEmpty(_clanIdRequesting))
		{
			GarnoVik.Game.Client.sendCmd(CMD.RequestClanInfo, onClanAnswer, new string[1] { _clanIdRequesting });
		}
		else
		{
			Debug.LogError("not clan id setted");
		}
	}

	private void onClanAnswer(ClientAction clientAction)
	{
		if (!clientAction.success())
		{
			return;
		}
		setLoading(false);
		JSONNode response = clientAction.getResponse();
		// The clan object sits under the key "c" of the response.
		_clanInfo = new ClanInfo(response["c"]);
		// When the viewed clan is the player's own, this reply replaces the stored clan info.
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan() && _clanInfo.id == Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);
		}
		_clanMembers = _clanInfo.members;
		_hasClan = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan();
		_enoughCrowns = _clanInfo.reqCrowns <= Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
		// Full once the member count reaches the CLAN_MAX_MEMBERS global; e.g. with a cap of 30,
		// 30 members already count as full.
		_clanFull = _clanInfo.numMembers >= BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS", 1).NumberValue;
		updateTopInfo();
		updatePlayerListInfo();
	}

	private void updateTopInfo()
	{
		ClanHonorModel honorModel = ClanHonorModel.getHonorModel(_clanInfo.honor);
		// For the player's own clan, the badge uses the stored clan info's honor, which
		// onClanAnswer set from this same reply.
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan() && _clanInfo.id == Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id)
		{
			honorModel = ClanHonorModel.getHonorModel(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().honor);
		}
		if (honorModel != null)
		{
			_clanHonorImage.gameObject.SetActive(true);
			_clanHonorImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
			_clanHonorImage.SetNativeSize();
			// Same placement as the search row: OffsetY times world scale over parent scale, e.g.
			// 10 × 0.5 / 1 = 5.
			_clanHonorImage.transform.localPosition = Vector3.up * (float)honorModel.OffsetY * _clanHonorImage.transform.lossyScale.y / _clanHonorImage.transform.parent.localScale.y;
		}
		else
		{
			_clanHonorImage.gameObject.SetActive(false);
		}
		_clanIconBg.color = ClanFlagModel.getColor(_clanInfo.iconBannerColor);
		_clanIconSymbol.sprite = ClanFlagModel.getIconUI(_clanInfo.iconSymbol);
		_clanIconSymbol.color = ClanFlagModel.getColor(_clanInfo.iconSymbolColor);
		_clanTagAndName.text = "<color=#CB95FFFF>[" + _clanInfo.tag + "]</color> " + _clanInfo.name;
		_honorAmountText.text = _clanInfo.honor.ToString();
		_totalCrownsText.text = _clanInfo.crowns.ToString();
		_countryText.text = _countries.getCountries()[_clanInfo.country];
		_crownsReqText.text = _clanInfo.reqCrowns.ToString();
		int numberValue = BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS", 1).NumberValue;
		_numMembersText.text = _clanInfo.numMembers + "/" + numberValue;
		_descriptionText.text = _clanInfo.description;
		string playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		int role;
		// Membership comes from the member list, not from the player's stored clan. Viewing
		// another clan therefore shows Join even while the player is in a clan.
		if (isInClan(playerID, _clanInfo.members, out role))
		{
			_myRole = ClanRoleModel.getRoleByID(role);
			if (!_clanLeaveButton.activeSelf)
			{
				_clanLeaveButton.SetActive(true);
			}
			// A role-4 member with others still in the clan gets a grey Leave button;
			// clickInLeaveClan blocks that case with a message.
			if (_clanInfo.numMembers > 1 && role == 4)
			{
				_clanLeaveButton.GetComponent<Image>().color = Color.grey;
			}
			else
			{
				_clanLeaveButton.GetComponent<Image>().color = Color.white;
			}
			if (_clanJoinButton.activeSelf)
			{
				_clanJoinButton.SetActive(false);
			}
			// The settings button is shown only when the role model allows modifying settings.
			if (_myRole.CanModifySettings)
			{
				if (!_clanSettingsButton.activeSelf)
				{
					_clanSettingsButton.SetActive(true);
				}
			}
			else if (_clanSettingsButton.activeSelf)
			{
				_clanSettingsButton.SetActive(false);
			}
		}
		else
		{
			_myRole = null;
			if (_clanSettingsButton.activeSelf)
			{
				_clanSettingsButton.SetActive(false);
			}
			if (_clanLeaveButton.activeSelf)
			{
				_clanLeaveButton.SetActive(false);
			}
			if (!_clanJoinButton.activeSelf)
			{
				_clanJoinButton.SetActive(true);
			}
			// Join stays clickable but grey when the player already has a clan, lacks the required
			// crowns, or the clan is full; clickInJoinClan then explains which case applies.
			if (_hasClan || !_enoughCrowns || _clanFull)
			{
				_clanJoinButton.GetComponent<Image>().color = Color.gray;
			}
			else
			{
				_clanJoinButton.GetComponent<Image>().color = Color.white;
			}
		}
	}

	/// <summary>
	/// Scans the members from last to first and returns the role of the first match. When the id is
	/// absent it returns false with role -1.
	/// </summary>
	private bool isInClan(string playerId, List<ClanInfo.ClanMemberInfo> members, out int role)
	{
		role = -1;
		for (int num = members.Count - 1; num >= 0; num--)
		{
			if (members[num].id == playerId)
			{
				role = members[num].role;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Activates and fills the first members.Count pooled rows and hides the rest, then sets the
	/// scroll's element count and jumps to the top.
	/// </summary>
	private void updatePlayerListInfo()
	{
		for (int i = 0; i < _allUserInfo.Count; i++)
		{
			if (i < _clanMembers.Count)
			{
				if (!_allUserInfo[i].gameObject.activeSelf)
				{
					_allUserInfo[i].gameObject.SetActive(true);
				}
				updateUserInfo(_allUserInfo[i].gameObject, i);
			}
			else if (_allUserInfo[i].gameObject.activeSelf)
			{
				_allUserInfo[i].gameObject.SetActive(false);
			}
		}
		int num = _clanMembers.Count - 1;
		_scroll.SetNumElements(num + 1);
		_scroll.moveTop();
	}

	public void updateUserInfo(GameObject userInfo, int posData)
	{
		if (_clanInfo.members.Count > posData)
		{
			if (!userInfo.gameObject.activeSelf)
			{
				userInfo.gameObject.SetActive(true);
			}
			// The rank passed to the row is one-based (index 0 shows as 1), and the last argument
			// marks the viewer's own row.
			userInfo.GetComponent<GUIClanUserInfo>().updateData(this, _clanInfo.members[posData], posData + 1, _myId == _clanInfo.members[posData].id);
		}
		else if (userInfo.gameObject.activeSelf)
		{
			userInfo.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clearing the requested id makes the next updateData load the player's own clan, unless
	/// setClanIdRequesting is called again.
	/// </summary>
	public void hide()
	{
		_noData.hide();
		_playerInfoMenu.hide();
		_showBackButton = true;
		_clanIdRequesting = string.Empty;
		base.gameObject.SetActive(false);
	}

	public void onDisable()
	{
		// Puts the scroll back at the top (normalized position 1).
		_scroll.verticalNormalizedPosition = 1f;
	}

	public void clickInBack()
	{
		hide();
	}

	public void clickInClanSettings()
	{
		_clanDialog.clickInClanSettings();
	}

	public void clickInJoinClan()
	{
		// Checks are ordered: having a clan wins over lacking crowns, which wins over a full clan,
		// so only one message shows.
		if (_hasClan || !_enoughCrowns || _clanFull)
		{
			if (_hasClan)
			{
				Singleton<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_LEAVE_CLAN_FIRST, Color.red);
			}
			else if (!_enoughCrowns)
			{
				Singleton<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_CLAN_NOT_ENOUGH_CROWN, Color.red);
			}
			else if (_clanFull)
			{
				Singleton<BothGUIManager>.Instance.showMessage(TID.TID_MESSAGE_CLAN_FULL, Color.red);
			}
		}
		else if (!_clanDialog.isRequesting())
		{
			setLoading(false);
			GarnoVik.Game.Client.sendCmd(CMD.JoinClan, onJoinClan, _clanInfo.id, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo()
				.getPlayerName(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo()
				.getCrowns()
				.ToString(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo()
				.getHonor()
				.ToString(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo()
				.getPlayerLevel()
				.ToString());
			// The dialog stays busy until onJoinClan clears it, on success or failure.
			_clanDialog.setRequesting(requesting: true);
		}
	}

	private void onJoinClan(ClientAction cl)
	{
		if (cl.success())
		{
			// The _clanInfo from the last load becomes the player's clan; then the experience
			// counter and the dialog are refreshed.
			Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);
			GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();
			_clanDialog.updateData();
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_JOIN, Color.white, "<current>", _clanInfo.name);
		}
		_clanDialog.setRequesting(requesting: false);
	}

	public void clickInLeaveClan()
	{
		// A role-4 member cannot leave while others remain; a lone member can.
		if (_clanInfo.numMembers > 1 && _myRole != null && _myRole.RoleID == 4)
		{
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_LEADER_LEAVE_MESSAGE, Color.red);
			return;
		}
		GUIConfirmationDialogInfo gUIConfirmationDialogInfo = new GUIConfirmationDialogInfo();
		gUIConfirmationDialogInfo.headerText = TID.TID_LEAVE_CLAN_CONFIRMATION_HEADER;
		gUIConfirmationDialogInfo.mainText = TID.TID_LEAVE_CLAN_CONFIRMATION;
		gUIConfirmationDialogInfo.acceptMethod = leaveClanConfirmation;
		gUIConfirmationDialogInfo.oneButton = false;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(gUIConfirmationDialogInfo);
	}

	private void leaveClanConfirmation()
	{
		// The leaving flag is set before the request and cleared in onLeaveClan whatever the
		// result.
		Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setLeavingClan(leaving: true);
		string playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		GarnoVik.Game.Client.sendCmd(CMD.LeaveClan, onLeaveClan, _clanInfo.id, playerID);
		_clanDialog.setRequesting(requesting: true);
		_playerInfoMenu.hide();
	}

	private void onLeaveClan(ClientAction cl)
	{
		if (cl.success())
		{
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_LEAVE, Color.white, "<current>", _clanInfo.name);
			// Clearing the stored clan info leaves the player clanless before the dialog
			// refreshes.
			Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(null);
			GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();
			_clanDialog.updateData();
		}
		_clanDialog.setRequesting(requesting: false);
		Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setLeavingClan(leaving: false);
	}

	public void clickInViewInMap(GUIClanUserInfo userInfo)
	{
		userInfo.getUserInfo().id.idToCellThenMove(onSuccessfulMoveTo);
	}

	private void onSuccessfulMoveTo(Point obj)
	{
		_clanDialog.hide();
	}

	public void clickInPromote(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		// The target role is one above the current. Reaching 4 needs a confirmation; any other
		// target is sent only when _clanInfo.canPromote allows it. The row shows the new role at
		// once, without waiting for a reply.
		int num = userInfo.getUserInfo().role + 1;
		if (num == 4)
		{
			replaceLeaderConfirmation();
			// Stored after the dialog opens; the accept callback reads it only when the player
			// confirms.
			_userInfoToPromote = userInfo;
		}
		else if (_clanInfo.canPromote(num))
		{
			GarnoVik.Game.Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, userInfo.getUserInfo().id, num.ToString());
			userInfo.updateRole(num);
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_PROMOTE, Color.white, "<current>", userInfo.getUserInfo().name, "<count>", ClanRoleModel.getRoleByID(num).Name);
		}
		else
		{
			Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_REACH_MAX_THIS_ROLE, Color.white);
		}
	}

	private void replaceLeaderConfirmation()
	{
		GUIConfirmationDialogInfo gUIConfirmationDialogInfo = new GUIConfirmationDialogInfo();
		gUIConfirmationDialogInfo.headerText = TID.TID_CONFIRMATION_PROMOTE_LEADER_HEADER;
		gUIConfirmationDialogInfo.mainText = TID.TID_CONFIRMATION_PROMOTE_LEADER_MAIN;
		gUIConfirmationDialogInfo.oneButton = false;
		gUIConfirmationDialogInfo.acceptMethod = confirmChangeLeader;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(gUIConfirmationDialogInfo);
	}

	private void confirmChangeLeader()
	{
		// Gives role 4 to the chosen member and sets the viewer to role 3, then reloads the
		// dialog. Both commands are sent without a callback.
		GarnoVik.Game.Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, _userInfoToPromote.getUserInfo().id, 4.ToString());
		string playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		GarnoVik.Game.Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, playerID, 3.ToString());
		_clanDialog.updateData();
		Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_PROMOTE, Color.white, "<current>", _userInfoToPromote.getUserInfo().name, "<count>", ClanRoleModel.getRoleByID(4).Name);
	}

	public void clickInDemote(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		// Starts one role below the current and keeps stepping down while canPromote rejects the
		// value, for at most five extra steps. E.g. role 3, with 2 rejected and 1 allowed, ends at
		// 1.
		int num = userInfo.getUserInfo().role - 1;
		int num2 = 4;
		while (!_clanInfo.canPromote(num) && num2-- >= 0)
		{
			num--;
		}
		GarnoVik.Game.Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, userInfo.getUserInfo().id, num.ToString());
		userInfo.updateRole(num);
		Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_DEMOTE, Color.white, "<current>", userInfo.getUserInfo().name, "<count>", ClanRoleModel.getRoleByID(num).Name);
	}

	public void clickInKickOut(GUIClanUserInfo userInfo)
	{
		_clanMemberTemp = userInfo.getUserInfo();
		_playerInfoMenu.hide();
		GUIConfirmationDialogInfo gUIConfirmationDialogInfo = new GUIConfirmationDialogInfo();
		gUIConfirmationDialogInfo.headerText = TID.TID_KICK_OUT_CLAN_CONFIRMATION_HEADER;
		gUIConfirmationDialogInfo.mainText = TID.TID_KICK_OUT_CLAN_CONFIRMATION;
		gUIConfirmationDialogInfo.oneButton = false;
		gUIConfirmationDialogInfo.acceptMethod = confirmKickOut;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog(gUIConfirmationDialogInfo);
	}

	public void confirmKickOut()
	{
		// Kicking reuses the leave command with the kicked member's id. The confirmation message
		// is shown before the reply arrives.
		GarnoVik.Game.Client.sendCmd(CMD.LeaveClan, onAnswerKickOut, _clanInfo.id, _clanMemberTemp.id);
		_clanDialog.setRequesting(requesting: true);
		Singleton<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_KICK, Color.white, "<current>", _clanMemberTemp.name);
		_playerInfoMenu.hide();
	}

	private void onAnswerKickOut(ClientAction cl)
	{
		if (cl.success())
		{
			_clanDialog.updateData();
		}
		_clanDialog.setRequesting(requesting: false);
	}

	public void onScrollMove(Vector2 scroll)
	{
		// Speeds within ±1 count as stopped. A drag closes the player menu once, at its start, and
		// the flag resets when the scroll slows.
		if (_scroll.velocity.y < -1f || _scroll.velocity.y > 1f)
		{
			if (!_dragging)
			{
				if (_playerInfoMenu.isVisible() && !_playerInfoMenu.isHidding())
				{
					_playerInfoMenu.hide();
				}
				_dragging = true;
			}
		}
		else
		{
			_dragging = false;
		}
	}

	public void clickInClanUserInfo(GUIClanUserInfo infoUser)
	{
		_playerInfoMenu.show();
		_playerInfoMenu.updateData(_myRole, infoUser);
	}

	public void setClanIdRequesting(string clanId)
	{
		// Must be called before updateData to show a clan other than the player's own.
		_clanIdRequesting = clanId;
	}

	public void setShowBackButton(bool showBackButton)
	{
		_showBackButton = showBackButton;
	}

	private void setLoading(bool loading)
	{
		// Loading swaps the data panels for the loading image and disables the join button; false
		// reverses this. Both cases close the player menu.
		if (loading)
		{
			_clanJoinButton.GetComponent<UIButton>().interactable = false;
			_playerInfoMenu.hide();
			_data.SetActive(false);
			_noData.show(0f);
			_noData.gameObject.SetActive(true);
			_botData.SetActive(false);
		}
		else
		{
			_clanJoinButton.GetComponent<UIButton>().interactable = true;
			_playerInfoMenu.hide();
			_data.SetActive(true);
			_noData.hide();
			_noData.gameObject.SetActive(false);
			_botData.SetActive(true);
		}
	}
}
