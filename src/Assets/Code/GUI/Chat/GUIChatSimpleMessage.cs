/*
 * Renders a chat message as a single rich text line. A normal message becomes an optional
 * bracketed clan tag, the bracketed player name and the message text, each in GUIChat's colors. A
 * special message becomes a localized status line in the clan status color. Awake caches the Text
 * child, so it must run before updateData.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GUIChatSimpleMessage : MonoBehaviour
{
	private TextMeshProUGUI _text;
	private ChatMessageInfo _message;
	private string _msg;
	public void Awake()
	{
		_text = base.transform.Find("Text").GetComponent<TextMeshProUGUI>();
	}
	public void updateData(ChatMessageInfo message)
	{
		_message = message;
		// The line is rebuilt from empty on every call, so reusing the row for another message
		// leaves no old text behind.
		_msg = string.Empty;
		if (!_message.isSpecial())
		{
			setMsgStarter();
			setNormalMsg();
		}
		else
		{
			setSpecialMsg();
		}
		_text.text = _msg;
	}
	private void setMsgStarter()
	{
		if (!string.IsNullOrEmpty(_message.clanId))
		{
			_msg = _msg + "<color=" + GUIChat.CHAT_CLAN_COLOR + ">[" + escapeRichText(_message.clanTag) + "]</color>";
		}
		_msg = _msg + "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">[" + escapeRichText(_message.playerName) + "]:</color>";
	}
	private void setNormalMsg()
	{
		_msg = _msg + " " + escapeRichText(_message.text);
	}
	private void setSpecialMsg()
	{
		KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("<current>", escapeRichText(_message.playerName));
		// "<current>" gets the escaped player name; for a role change, "<number>" also gets the
		// localized role name.
		if (_message.getTID() != TID.TID_CHAT_MSG_CLAN_ROLE_CHANGE)
		{
			_msg = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.getTID(), new KeyValuePair<string, string>[1] { keyValuePair });
			return;
		}
		string text = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.clanRole).ClanRoleName, new KeyValuePair<string, string>[0]);
		KeyValuePair<string, string> replaceValue = new KeyValuePair<string, string>("<number>", text);
		_msg = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.getTID(), new KeyValuePair<string, string>[2] { keyValuePair, replaceValue });
	}
	public void updateTime()
	{
	}
	private static string escapeRichText(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		// Escaping "<" keeps names and message text from being read as TextMeshPro tags.
		return value.Replace("<", "<noparse><</noparse>");
	}
}
