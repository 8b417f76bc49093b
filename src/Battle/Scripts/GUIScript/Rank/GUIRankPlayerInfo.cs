/*
 * Fills one row of the top-players leaderboard from a leaderboard entry: position, league icon by
 * crowns, honor level badge and optional title, name and level, clan tag and emblem when the
 * player has a clan, the honor payout for that position, and the crown total. `init` caches the
 * child references once and must run before `updateData`. `click` reports the entry and an anchor
 * point below the row to the owning tab.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using GarnoVik.LeaderBoard;
using UnityEngine.UI;

public class GUIRankPlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Guards `init` so that repeated calls reuse the cached references.
    /// </summary>
    private bool _initialized;
    private TextMeshProUGUI _position;

    private Image _playerLeague;
    private Image _playerBadge;
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _playerLevel;
    private TextMeshProUGUI _playerTitle;
    private TextMeshProUGUI _playerClanName;
    private Image _playerClanHonorImage;
    private Image _playerClanIconBg;
    private Image _playerClanIconSymbol;

    private TextMeshProUGUI _honorAmount;
    private TextMeshProUGUI _rankAmount;

    /// <summary>
    /// Kept so that `click` can pass the displayed entry back to the tab.
    /// </summary>
    private LBEntry _playerData;

    private GUIRankTabTopPlayers _parent;

    public void init()
    {
        if(_initialized)
        {
            return;
        }

        _position = transform.Find("Position").GetComponent<TextMeshProUGUI>();

        _playerLeague = transform.Find("Player/LeagueIcon").GetComponent<Image>();
        _playerBadge = transform.Find("Player/BadgeIcon").GetComponent<Image>();
        _playerName = transform.Find("Player/PlayerName").GetComponent<TextMeshProUGUI>();
        _playerLevel = transform.Find("Player/PlayerLevel").GetComponent<TextMeshProUGUI>();
        _playerTitle = transform.Find("Player/PlayerTitle").GetComponent<TextMeshProUGUI>();
        _playerClanName = transform.Find("Player/ClanName").GetComponent<TextMeshProUGUI>();
        _playerClanHonorImage = transform.Find("Player/ClanIcon/ClanHonorImage").GetComponent<Image>();
        _playerClanIconBg = transform.Find("Player/ClanIcon/ClanIconBg").GetComponent<Image>();
        _playerClanIconSymbol = transform.Find("Player/ClanIcon/ClanIconSymbol").GetComponent<Image>();

        _honorAmount = transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>();
        _rankAmount = transform.Find("RankAmount").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public void updateData(GUIRankTabTopPlayers parent, LBEntry playerData, int position)
    {
        _parent = parent;
        _playerData = playerData;

        _position.text = position + ".";

        // League and honor level are both derived from the entry's numbers: crowns select the
        // league icon, and honor points select the honor row whose badge and title are shown.
        LeaguesModel lm = LeaguesModel.getByCrowns(playerData.crows);
        _playerLeague.sprite = GarnoVikSpriteCache.Instance.getGUISprite(lm.ExportName);

        HonorModel hm = HonorModel.getHonorModel(playerData.honor);

        _playerBadge.sprite = GarnoVikSpriteCache.Instance.getGUISprite(hm.LevelBadgeExportName);
        // The badge is first set to its sprite's native size and then scaled to 60%. Example: a
        // 100×80 sprite ends up 60×48.
        _playerBadge.SetNativeSize();

        RectTransform rt = _playerBadge.GetComponent<RectTransform>();
        float imageScale = 0.6f;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x * imageScale, rt.sizeDelta.y*imageScale);

        _playerName.text = playerData.name;
        _playerLevel.text = playerData.level.ToString();

        // A title is shown only when the honor row has one. Its colour comes from 0–255 components
        // scaled to 0–1. Otherwise the text is cleared, so a reused row does not keep an earlier
        // player's title.
        if(!string.IsNullOrEmpty(hm.TitleText))
        {
            _playerTitle.text = TextModel.findByNameAndReplaceLbs(hm.TitleText);
            _playerTitle.color = new Color(hm.RedColor / 255f, hm.GreenColor / 255f, hm.BlueColor / 255f);
        }
        else
        {
            _playerTitle.text = string.Empty;
        }

        // An empty clan id means no clan. In that case the clan text and all three emblem parts
        // are cleared or hidden, so that a reused row shows nothing from a previous entry.
        if(!string.IsNullOrEmpty(playerData.clanId))
        {
            // Only the clan tag is shown, wrapped in a TextMeshPro rich-text colour tag. The tag
            // text is produced by substituting `<current>` in a localized template.
            string playerClan = "<color=#B77AC9FF>";
            KeyValuePair<string, string> lcTag = new KeyValuePair<string, string>("<current>", playerData.clanTag);
            playerClan += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, lcTag);
            playerClan += "</color>";
            _playerClanName.text = playerClan;
            _playerClanHonorImage.gameObject.SetActive(true);
            _playerClanIconBg.gameObject.SetActive(true);
            _playerClanIconSymbol.gameObject.SetActive(true);
            
            // Clan honor points select a clan honor row. With no matching row, the honor image
            // stays hidden while the emblem background and symbol are still shown.
            ClanHonorModel chm = ClanHonorModel.getHonorModel(playerData.clanHonor);

            if(chm != null)
            {
                _playerClanHonorImage.gameObject.SetActive(true);
                Sprite playerClanHonorImage = GarnoVikSpriteCache.Instance.getGUISprite(chm.LevelBadgeExportName);
                _playerClanHonorImage.sprite = playerClanHonorImage;
                _playerClanHonorImage.SetNativeSize();
                // Places the badge vertically by the row's `OffsetY`. The offset is multiplied by
                // the image's world y scale and divided by its parent's local y scale, so the
                // shift is converted into the parent's local units.
                _playerClanHonorImage.transform.localPosition = Vector3.up * chm.OffsetY * _playerClanHonorImage.transform.lossyScale.y / _playerClanHonorImage.transform.parent.localScale.y;
            }
            else
            {
                _playerClanHonorImage.gameObject.SetActive(false);
            }

            // Banner colour, symbol sprite and symbol colour are all looked up by the ids stored
            // in the entry.
            _playerClanIconBg.color = ClanFlagModel.getColor(playerData.clanBannerColor);
            _playerClanIconSymbol.sprite = ClanFlagModel.getIconUI(playerData.clanIconSymbol);
            _playerClanIconSymbol.color = ClanFlagModel.getColor(playerData.clanIconSymbolColor);
        }
        else
        {
            _playerClanName.text = string.Empty;
            _playerClanHonorImage.gameObject.SetActive(false);
            _playerClanIconBg.gameObject.SetActive(false);
            _playerClanIconSymbol.gameObject.SetActive(false);
        }

        // The honor figure is the payout for this leaderboard position, not the player's own honor
        // points.
        _honorAmount.text = HonorPayoutModel.getHonorPayout(position).HonorPayout.ToString();
        _rankAmount.text = playerData.crows.ToString();
    }

    /// <summary>
    /// The offset uses the x component of `lossyScale` for both axes and sits half the scaled
    /// height below `transform.position`. With a centred pivot, that point is the row's bottom
    /// edge.
    /// </summary>
    public void click()
    {
        Vector3 sizeDeltaScale = GetComponent<RectTransform>().sizeDelta * transform.lossyScale.x;
        _parent.clickInRankObject(_playerData, transform.position - Vector3.up * sizeDeltaScale.y * 0.5f);
    }
}
