/*
 * Renders one full chat message row: league icon, level badge, clan flag and tag, honor title,
 * player name, time-ago label and message text, or a localized status line for special messages.
 * updateData stores the message, builds the row through setMsg and then refreshes the time text.
 * For normal messages, setMsg scans the text for coordinate pairs, underlines and colors each
 * valid one, and records its Point in _positions; GUIChatBubble reads these through getAllPoints
 * to build its buttons. The fields _sourceText, _tempText and _lastIndex are shared between setMsg
 * and replaceWithPositionButton during one pass. init must run first, because it caches every
 * child component used.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChatFullMessage : MonoBehaviour
{
	private GUIChat _chat;
	private Image _leagueIconImage;
	private Image _levelBadgeImage;
	private TextMeshProUGUI _levelText;
	private GameObject _clanIcon;
	private Image _clanHonorImage;
	private Image _clanBgImage;
	private Image _clanSymbolImage;
	private TextMeshProUGUI _clanNameText;
	private TextMeshProUGUI _titleText;
	private TextMeshProUGUI _playerNameText;
	private TextMeshProUGUI _mainText;
	private TextMeshProUGUI _timeAgoText;
	private Transform _rightSizeTrans;
	private List<Point> _positions;
	private ChatMessageInfo _message;
	private bool _clickable;
	/// <summary>
	/// Matches 1 to 4 digits, one separator (comma, period, x, X or whitespace), then 1 to 4
	/// digits, for example "120,45" or "7x300".
	/// </summary>
	private Regex _positionRegularExp = new Regex("\\d{1,4}[,\\.xX\\s]\\d{1,4}");
	public bool _setTime;
	private int _lastIndex;
	private int _modIndex;
	private string _tempText;
	private string _sourceText;
	public void init(GUIChat chat)
	{
		_chat = chat;
		_leagueIconImage = base.transform.Find("LeftSize/LeagueIcon").GetComponent<Image>();
		_levelBadgeImage = base.transform.Find("LeftSize/LevelBadge").GetComponent<Image>();
		_levelText = base.transform.Find("LeftSize/LevelBadge/LevelText").GetComponent<TextMeshProUGUI>();
		_clanIcon = base.transform.Find("RightSize/ClanAndName/ClanImage").gameObject;
		_clanHonorImage = base.transform.Find("RightSize/ClanAndName/ClanImage/ClanHonor").GetComponent<Image>();
		_clanBgImage = base.transform.Find("RightSize/ClanAndName/ClanImage/ClanBanner").GetComponent<Image>();
		_clanSymbolImage = base.transform.Find("RightSize/ClanAndName/ClanImage/ClanSymbol").GetComponent<Image>();
		_clanNameText = base.transform.Find("RightSize/ClanAndName/ClanName").GetComponent<TextMeshProUGUI>();
		_titleText = base.transform.Find("RightSize/ClanAndName/PlayerTitle").GetComponent<TextMeshProUGUI>();
		_playerNameText = base.transform.Find("RightSize/ClanAndName/PlayerName").GetComponent<TextMeshProUGUI>();
		_mainText = base.transform.Find("RightSize/Text").GetComponent<TextMeshProUGUI>();
		_timeAgoText = base.transform.Find("RightSize/TimeAgo").GetComponent<TextMeshProUGUI>();
		_rightSizeTrans = base.transform.Find("RightSize");
		_positions = new List<Point>();
	}
	public void updateData(ChatMessageInfo message, TextFilter filter)
	{
		_message = message;
		setMsg(filter);
		updateTime();
	}
	private void setMsg(TextFilter filter)
	{
		if (_message.isSpecial())
		{
			setSpecialMessage();
			return;
		}
		// Each element is switched on only if it is off, since setSpecialMessage may have hidden
		// it for an earlier message shown in this row.
		if (!_leagueIconImage.gameObject.activeSelf)
		{
			_leagueIconImage.gameObject.SetActive(true);
		}
		// The league icon is picked from the crown count; the level badge and title come from the
		// honor model.
		_leagueIconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(LeaguesModel.getByCrowns(_message.crown).ExportName);
		HonorModel honorModel = HonorModel.getHonorModel(_message.honor);
		if (!_levelBadgeImage.gameObject.activeSelf)
		{
			_levelBadgeImage.gameObject.SetActive(true);
		}
		_levelBadgeImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
		if (!_levelText.gameObject.activeSelf)
		{
			_levelText.gameObject.SetActive(true);
		}
		_levelText.text = _message.level.ToString();
		if (!string.IsNullOrEmpty(_message.clanId))
		{
			if (!_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(true);
			}
			ClanHonorModel honorModel2 = ClanHonorModel.getHonorModel(_message.clanHonor);
			if (honorModel2 != null)
			{
				_clanHonorImage.gameObject.SetActive(true);
				Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel2.LevelBadgeExportName);
				_clanHonorImage.sprite = sprite;
				_clanHonorImage.SetNativeSize();
				// Moves the clan honor badge up by the model's OffsetY, multiplied by the badge's
				// world y scale and divided by its parent's local y scale.
				_clanHonorImage.transform.localPosition = Vector3.up * honorModel2.OffsetY * _clanHonorImage.transform.lossyScale.y / _clanHonorImage.transform.parent.localScale.y;
			}
			else
			{
				_clanHonorImage.gameObject.SetActive(false);
			}
			_clanBgImage.color = ClanFlagModel.getColor(_message.clanBannerColor);
			_clanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.clanIcon);
			_clanSymbolImage.color = ClanFlagModel.getColor(_message.clanColor);
			if (!_clanNameText.gameObject.activeSelf)
			{
				_clanNameText.gameObject.SetActive(true);
			}
			// The clan tag is escaped before it goes into the localized tag text, and the result
			// is wrapped in a fixed color tag.
			string text = "<color=#B77AC9FF>";
			KeyValuePair<string, string> replaceValue = new KeyValuePair<string, string>("<current>", escapeRichText(_message.clanTag));
			text += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, new KeyValuePair<string, string>[1] { replaceValue });
			text += "</color>";
			_clanNameText.text = text;
		}
		else
		{
			if (_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(false);
			}
			if (_clanNameText.gameObject.activeSelf)
			{
				_clanNameText.gameObject.SetActive(false);
			}
		}
		if (!string.IsNullOrEmpty(honorModel.TitleText))
		{
			if (!_titleText.gameObject.activeSelf)
			{
				_titleText.gameObject.SetActive(true);
			}
			_titleText.text = TextModel.findByNameAndReplaceLbs(honorModel.TitleText, new KeyValuePair<string, string>[0]);
			// Honor RGB values run from 0 to 255 and are divided by 255 to fit Unity's 0 to 1
			// Color range.
			_titleText.color = new Color(honorModel.RedColor / 255f, honorModel.GreenColor / 255f, honorModel.BlueColor / 255f);
		}
		else if (_titleText.gameObject.activeSelf)
		{
			_titleText.gameObject.SetActive(false);
		}
		if (!_playerNameText.gameObject.activeSelf)
		{
			_playerNameText.gameObject.SetActive(true);
		}
		_playerNameText.text = escapeRichText(_message.playerName);
		// A null filter leaves the text as it is. Otherwise bad words are replaced before display
		// and before the coordinate scan, so _sourceText and all match indexes refer to the
		// filtered text.
		if (filter != null)
		{
			_sourceText = filter.replaceBadWordsIfNecesary(_message.text);
		}
		else
		{
			_sourceText = _message.text;
		}
		// The plain escaped text is shown by default and is replaced below only if at least one
		// coordinate becomes a link.
		_mainText.text = escapeRichText(_sourceText);
		// flag stays true until some match is turned into a link.
		bool flag = true;
		_modIndex = 0;
		_tempText = string.Empty;
		_lastIndex = 0;
		_positions = new List<Point>();
		foreach (Match item in _positionRegularExp.Matches(_sourceText))
		{
			flag &= !replaceWithPositionButton(item);
		}
		// Example: for "go 12,34 now" the one valid match produces "go " plus the underlined
		// "12,34" and sets _lastIndex to 8; this line then appends the escaped tail " now".
		if (!flag)
		{
			_tempText += escapeRichText(_sourceText.Substring(_lastIndex, _sourceText.Length - _lastIndex));
			_mainText.text = _tempText;
		}
	}
	private bool replaceWithPositionButton(Match match)
	{
		// The match holds exactly one separator, so the split gives two parts of 1 to 4 digits
		// each, which int.Parse accepts.
		string text = _sourceText.Substring(match.Index, match.Length);
		string[] array = Regex.Split(text, "[,\\.xX\\s]");
		Point point = new Point(int.Parse(array[0]), int.Parse(array[1]));
		// A pair outside the big map grid stays plain text: _lastIndex does not move, so its
		// characters are emitted with the next escaped chunk.
		if (!GridExtensions.validCell(point.x, point.y, Constants.BIG_MAP_LIMIT_SPACE))
		{
			return false;
		}
		_positions.Add(point);
		// Escapes the plain text between the previous link and this match. The match itself holds
		// only digits and one separator, so it is appended without escaping.
		_tempText += escapeRichText(_sourceText.Substring(_lastIndex, match.Index - _lastIndex));
		_tempText += "<u><color=#00F4FFFF>";
		_tempText += _sourceText.Substring(match.Index, match.Length);
		_tempText += "</color></u>";
		_lastIndex = match.Index + match.Length;
		return true;
	}
	public void updateTime()
	{
		// remainingTimeSec of a past timestamp is negative, so the value is negated to give the
		// elapsed time shown in the time-ago text.
		double t = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(_message.timeMsg);
		string timeString = TimeUtils.getTimeString(0.0 - t, false, 1);
		KeyValuePair<string, string> replaceValue = new KeyValuePair<string, string>("<current>", timeString);
		_timeAgoText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, new KeyValuePair<string, string>[1] { replaceValue });
	}
	private void setSpecialMessage()
	{
		if (_leagueIconImage.gameObject.activeSelf)
		{
			_leagueIconImage.gameObject.SetActive(false);
		}
		if (_levelBadgeImage.gameObject.activeSelf)
		{
			_levelBadgeImage.gameObject.SetActive(false);
		}
		if (_levelText.gameObject.activeSelf)
		{
			_levelText.gameObject.SetActive(false);
		}
		if (_clanIcon.gameObject.activeSelf)
		{
			_clanIcon.gameObject.SetActive(false);
		}
		if (_clanNameText.gameObject.activeSelf)
		{
			_clanNameText.gameObject.SetActive(false);
		}
		if (_titleText.gameObject.activeSelf)
		{
			_titleText.gameObject.SetActive(false);
		}
		if (_playerNameText.gameObject.activeSelf)
		{
			_playerNameText.gameObject.SetActive(false);
		}
		KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("<current>", escapeRichText(_message.playerName));
		// Every special message fills "<current>" in its TID text with the escaped player name. A
		// clan role change also fills "<number>" with the localized role name.
		if (_message.getTID() != TID.TID_CHAT_MSG_CLAN_ROLE_CHANGE)
		{
			_mainText.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.getTID(), new KeyValuePair<string, string>[1] { keyValuePair });
			return;
		}
		string text = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.clanRole).ClanRoleName, new KeyValuePair<string, string>[0]);
		KeyValuePair<string, string> replaceValue = new KeyValuePair<string, string>("<number>", text);
		string text2 = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.getTID(), new KeyValuePair<string, string>[2] { keyValuePair, replaceValue });
		_mainText.text = text2;
	}
	public void clickInPosButton(string text)
	{
		_chat.openHalf();
		// Splits on commas only and takes the first two parts as x and y.
		string[] array = text.Split(',');
		Point point = new Point(int.Parse(array[0]), int.Parse(array[1]));
		TouchController.Instance.getTouchOnBigMap().selectNodeAt(point);
		// From the village or quest scene, the target cell is stored before the big map scene
		// loads; otherwise the view moves straight to the cell.
		if (SceneManager.Instance.isVillage() || SceneManager.Instance.isQuestGuy())
		{
			BigMap.Instance.gotoCellWhenBigMapOpens(point);
			SceneManager.Instance.loadBigMapScene();
		}
		else
		{
			BigMapExtensions.moveToCell(point);
		}
	}
	public List<Point> getAllPoints()
	{
		return _positions;
	}
	public ChatMessageInfo getMessage()
	{
		return _message;
	}
	public bool isClickable()
	{
		return _clickable;
	}
	private static string escapeRichText(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		// Each "<" is wrapped in noparse tags, so TextMeshPro shows it as a character instead of
		// starting a tag.
		return value.Replace("<", "<noparse><</noparse>");
	}
}
