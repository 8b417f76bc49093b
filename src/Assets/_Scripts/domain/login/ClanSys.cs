/*
 * Tracks the player's current clan and keeps a socket subscription to that clan's leave event,
 * named LeaveClan, a colon and the clan tag. setClanInfo is the single place the clan changes: it
 * moves the subscription from the old tag to the new one, fires a one-time first-join analytics
 * event for the registered player, then notifies OnClanInfoChangeEvent. A matching leave event for
 * this player clears the clan through the same path.
 */
using System;
using GarnoVik.Game;
using SocketIO;
using UnityEngine;

public class ClanSys
{
	public const string CLAN_LEAVE_SOCKET = "LeaveClan";
	public delegate void OnClanInfoChange(ClanInfo clanInfo);

	private bool _registered;
	private bool _firtsTimeJoin;
	private bool _leavingClan;
	private bool _isSuscribeToLeave;


	public ClanSys(bool isMainP)
	{
		if (isMainP) {
			_registered = true;
		} else {
			_registered = false;
		}
		// Set when the save key already exists, so the first-join event is sent only once across
		// sessions.
		_firtsTimeJoin = SaveSys.existKey ("JOIN_CLAN_FIRST_TIME", "");
	}

	public event OnClanInfoChange OnClanInfoChangeEvent;

	private ClanInfo _clanInfo;

	public bool hasClan(){
		return _clanInfo != null && !String.IsNullOrEmpty (_clanInfo.id);
	}

	public ClanInfo getClanInfo()
	{
		return _clanInfo;
	}

	public void setClanInfo(ClanInfo clanInfo){

	
		// Null drops the old subscription, a new tag replaces it, and an unchanged tag keeps the
		// existing one; with no previous clan, a subscription is added.
		if (clanInfo == null) {
			if (this._clanInfo != null) {
				Client.getSocketClientSingleton ().Off (
					CMD.LeaveClan.ToString () + ":" + this._clanInfo.tag,
					onLeaveClan
				);
			}
		} else {
			if (this._clanInfo != null) {			
				if (clanInfo.tag != this._clanInfo.tag) {
					Client.getSocketClientSingleton ().Off (
						CMD.LeaveClan.ToString () + ":" + this._clanInfo.tag,
						onLeaveClan
					);
					Client.getSocketClientSingleton ().On (
						CMD.LeaveClan.ToString () + ":" + clanInfo.tag,
						onLeaveClan
					);
				}
			} else {
				Client.getSocketClientSingleton ().On (
					CMD.LeaveClan.ToString () + ":" + clanInfo.tag,
					onLeaveClan
				);
			}
		}

		// Only the main player's instance reports the first join, and only for a clan with a
		// non-empty id.
		if (_registered && !_firtsTimeJoin && clanInfo!=null && !String.IsNullOrEmpty(clanInfo.id))
		{
            CustomEventsSystem.sendEvent_join_clan_first_time();
            SaveSys.setString("JOIN_CLAN_FIRST_TIME", "1", SaveSys.Mode.LocalGoogleCloud);
			this._firtsTimeJoin = true;
		}
		this._clanInfo = clanInfo;
        
        
		// Listeners are notified for null too, which happens when the clan is lost.
		if (OnClanInfoChangeEvent != null) {
			OnClanInfoChangeEvent (_clanInfo);
		}
	}


	private void onLeaveClan(SocketIO.SocketIOEvent obj)
	{
		// Ignored outside the village and big map scenes, without a clan, or while
		// setLeavingClan(true) marks a leave in progress.
		if (!SceneManager.Instance.isVillage () && !SceneManager.Instance.isBigMapScene ())
			return;
		if (!hasClan () || _leavingClan) {
			return;
		}

		string clanId = obj.dataNode ["ci"].Value;
		string kickedId = obj.dataNode ["pid"].Value;


		// Acts only when the event names this clan and the main player's ID; other members'
		// departures change nothing here.
		if (clanId == this._clanInfo.id && kickedId == DataPersistent.Instance.getMainPlayer ().getPlayerInfo ().getPlayerID ()) {
            BothGUIManager.Instance.showMessage (TID.TID_CLAN_KICKED_OUT_MESSAGE, Color.white, "<current>", this._clanInfo.name);
			setClanInfo (null);
            GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();
            var clanDialogName = "ClanDialog";
            if (GUIManager.Instance.getGUIElementyByName(clanDialogName).isVisible())
            {
                GUIManager.Instance.openDialog(clanDialogName);
            }
        }


	}

	public void DEBUGsomeOneKickOutYou()
	{
		// Runs the same steps as a matching leave event without any check, so it needs a current
		// clan.
		BothGUIManager.Instance.showMessage (TID.TID_CLAN_KICKED_OUT_MESSAGE, Color.white, "<current>", this._clanInfo.name);
		setClanInfo (null);
		GameObject.Find ("ExpCounter").GetComponent<PlayerExpCounter> ().updateData ();
		var clanDialogName = "ClanDialog";
		if (GUIManager.Instance.getGUIElementyByName (clanDialogName).isVisible ()) {
			GUIManager.Instance.openDialog (clanDialogName);
		}
	}

	private void requestClanInfo()
	{
		// Needs a current clan; a successful answer goes through setClanInfo, so subscriptions and
		// listeners update too.
		Client.sendCmd(CMD.RequestClanInfo , onClanAnswer, _clanInfo.id);
	}

	private void onClanAnswer(ClientAction cl)
	{
		if (cl.success ()) {
			setClanInfo(new ClanInfo(cl.getResponse()["c"]));
		}
	}

	public void setLeavingClan(bool leaving)
	{
		_leavingClan = leaving;
	}

	public void dispose(){
		// Call this before discarding the instance, so the socket stops calling onLeaveClan.
		if (this._clanInfo != null) {
			Client.getSocketClientSingleton ().Off (
				CMD.LeaveClan.ToString () + ":" + this._clanInfo.tag,
				onLeaveClan
			);
		}
	}

	public bool belongsToMyClan (string clanId) {
		return hasClan() && this._clanInfo.id.Equals(clanId);
	}
}
