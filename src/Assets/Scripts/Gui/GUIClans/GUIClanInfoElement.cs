/*
 * Fills one row of a clan search list from a ClanInfo: flag colors and symbol, honor badge, tag
 * and name, country with required crowns, member count against the global cap, and total crowns.
 * init must run once before updateData, because it resolves the child components by path. click
 * hands the row back to the GUISearchClanTab given in the last updateData call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GUIClanInfoElement : MonoBehaviour
{
	private bool _initialized;

	private TextMeshProUGUI _position;

	private Image _honorBg;

	private Image _iconBg;

	private Image _iconSymbol;

	private TextMeshProUGUI _clanNameAndTag;

	private TextMeshProUGUI _countryAndCrown;

	private TextMeshProUGUI _memberAmount;

	private TextMeshProUGUI _crownsAmount;

	private GUISearchClanTab _parent;

	private ClanInfo _clanInfo;

	/// <summary>
	/// Resolves child components by hierarchy path only once; later calls do nothing because
	/// _initialized is already set.
	/// </summary>
	public void init()
	{
		if (!_initialized)
		{
			_honorBg = base.transform.Find("ClanFlag/HonorBg").GetComponent<Image>();
			_iconBg = base.transform.Find("ClanFlag/IconBg").GetComponent<Image>();
			_iconSymbol = base.transform.Find("ClanFlag/IconSymbol").GetComponent<Image>();
			_clanNameAndTag = base.transform.Find("ClanData/ClanNameAndTag").GetComponent<TextMeshProUGUI>();
			_countryAndCrown = base.transform.Find("ClanData/CountryAndCronws").GetComponent<TextMeshProUGUI>();
			_memberAmount = base.transform.Find("Members/MemberAmount").GetComponent<TextMeshProUGUI>();
			_crownsAmount = base.transform.Find("Crowns/CrownsAmount").GetComponent<TextMeshProUGUI>();
			_initialized = true;
		}
	}

	public void updateData(GUISearchClanTab guiJoinClanDialog, ClanInfo clanInfo)
	{
		_parent = guiJoinClanDialog;
		_clanInfo = clanInfo;
		ClanHonorModel honorModel = ClanHonorModel.getHonorModel(_clanInfo.honor);
		// With no honor model for the clan's honor value, the badge object is hidden rather than
		// filled.
		if (honorModel != null)
		{
			_honorBg.gameObject.SetActive(true);
			_honorBg.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
			_honorBg.SetNativeSize();
			// The offset is scaled by the badge's world scale and divided by the parent's local
			// scale; e.g. OffsetY 10, lossyScale.y 0.5 and parent scale 1 give a local y of 5.
			_honorBg.transform.localPosition = Vector3.up * (float)honorModel.OffsetY * _honorBg.transform.lossyScale.y / _honorBg.transform.parent.localScale.y;
		}
		else
		{
			_honorBg.gameObject.SetActive(false);
		}
		_iconBg.color = ClanFlagModel.getColor(_clanInfo.iconBannerColor);
		_iconSymbol.sprite = ClanFlagModel.getIconUI(_clanInfo.iconSymbol);
		_iconSymbol.color = ClanFlagModel.getColor(_clanInfo.iconSymbolColor);
		// The "<current>" placeholder in the tag text is replaced with the clan tag, and the
		// result is colored before the name is appended.
		KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("<current>", _clanInfo.tag);
		string text = "<color=#B77AC9FF>";
		text += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, keyValuePair);
		text += "</color>";
		text = text + " " + _clanInfo.name;
		_clanNameAndTag.text = text;
		// The clan's country field is used as the key into the parent's country table.
		text = _parent.getCountries().getCountries()[_clanInfo.country];
		text = text + " - " + _clanInfo.reqCrowns;
		text = text + " " + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CROWNS_NEEDED);
		_countryAndCrown.text = text;
		int numberValue = BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS", 1).NumberValue;
		_memberAmount.text = _clanInfo.numMembers + "/" + numberValue;
		_crownsAmount.text = _clanInfo.crowns.ToString();
	}

	public void click()
	{
		_parent.clickInClanInfoElements(this);
	}

	public ClanInfo getClanInfo()
	{
		return _clanInfo;
	}
}
