/*
 * Shows one clan member as a row of a member list. `init` must run once before anything else,
 * because it looks up every child widget by hierarchy path and caches it. After that, `updateData`
 * fills the row from a member record and keeps the record and the owning tab for later calls.
 * `updateRole` can then refresh the role alone, and `click` hands the row back to the tab that
 * filled it.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIClanUserInfo : MonoBehaviour {
    /// <summary>
    /// Makes repeated `init` calls do nothing. Every widget field stays null until `init` has run,
    /// so `updateData` depends on it.
    /// </summary>
    private bool _initialized = false;

    // graphic components
    private TextMeshProUGUI _position;
    private Image _bg;
    private Image _playerLeague;
    private Image _playerBadge;
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _playerLevel;
    private TextMeshProUGUI _playerTitle;
    private TextMeshProUGUI _clanRole;
    private Image _clanRoleIcon;
    private TextMeshProUGUI _troopDonationAmount;
    private TextMeshProUGUI _crownsAmount;

    private GUIClanInfoTab _parent;

    // user
    private ClanInfo.ClanMemberInfo _userInfo;


    /// <summary>
    /// `Transform.Find` returns null for a path that does not exist, so any renamed child in the
    /// prefab makes the `GetComponent` call on that line throw.
    /// </summary>
    public void init() {
        if ( _initialized ) { return; }

        _bg = this.transform.Find( "BG" ).GetComponent<Image>();
        _position = this.transform.Find( "Position" ).GetComponent<TextMeshProUGUI>();
        _playerLeague = this.transform.Find( "Player/LeagueIcon" ).GetComponent<Image>();
        _playerBadge = this.transform.Find( "Player/BadgeIcon" ).GetComponent<Image>();
        _playerName = this.transform.Find( "Player/PlayerName" ).GetComponent<TextMeshProUGUI>();
        _playerLevel = this.transform.Find( "Player/PlayerLevel" ).GetComponent<TextMeshProUGUI>();
        _playerTitle = this.transform.Find( "Player/PlayerTitle" ).GetComponent<TextMeshProUGUI>();
        _clanRole = this.transform.Find( "ClanRole/ClanRoleText" ).GetComponent<TextMeshProUGUI>();
        _clanRoleIcon = this.transform.Find( "ClanRole/ClanRoleIcon" ).GetComponent<Image>();
        _troopDonationAmount = this.transform.Find( "TropDonation/TropDonationAmount" ).GetComponent<TextMeshProUGUI>();
        _crownsAmount = this.transform.Find( "Crowns/CrownsAmount" ).GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }


    /// <summary>
    /// Stores the tab and the member record so that `click`, `getUserInfo` and `updateRole` can use
    /// them later. The position gets a trailing dot, so 3 shows as "3.". The caller chooses the
    /// `dark` shade.
    /// </summary>
    public void updateData( GUIClanInfoTab gUIClanInfoDialog, ClanInfo.ClanMemberInfo clanMemberInfo, int position, bool dark ) {
        _parent = gUIClanInfoDialog;
        _userInfo = clanMemberInfo;

        _position.text = position + ".";

        if ( dark ) {
            _bg.color = Color.gray;
        } else {
            _bg.color = Color.white;
        }

        // update league
        LeaguesModel lm = LeaguesModel.getByCrowns( _userInfo.crowns );
        // The league icon is picked from the member's crown count, not from a stored league.
        _playerLeague.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( lm.ExportName );

        // update honor
        HonorModel honorModel = HonorModel.getHonorModel( _userInfo.honor );

        _playerBadge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( honorModel.LevelBadgeExportName );
        // `SetNativeSize` sets the badge to the sprite's pixel size. The next lines shrink that to
        // 60%, so 100x80 becomes 60x48. Because the size is reset first on every call, calling
        // `updateData` again does not shrink the badge further.
        _playerBadge.SetNativeSize();

        RectTransform rt = _playerBadge.GetComponent<RectTransform>();
        float newSize = 0.6f;
        rt.sizeDelta = new Vector2( rt.sizeDelta.x * newSize, rt.sizeDelta.y * newSize );

        // update clanRole
        updateRole( _userInfo.role );

        // update player name
        _playerName.text = _userInfo.name;
        _playerLevel.text = _userInfo.level.ToString();

        // update honor title
        if ( !string.IsNullOrEmpty( honorModel.TitleText ) ) {
            _playerTitle.text = TextModel.findByNameAndReplaceLbs( honorModel.TitleText );
            // The model stores channels as 0–255 and Unity expects 0–1, so 255, 128, 0 becomes 1,
            // about 0.502, 0.
            _playerTitle.color = new Color( honorModel.RedColor / 255f, honorModel.GreenColor / 255f, honorModel.BlueColor / 255f );
        } else {
            // Clears any title left by an earlier `updateData` call on this row.
            _playerTitle.text = string.Empty;
        }

        // update player donations
        _troopDonationAmount.text = _userInfo.donatedHousingSpace.ToString();

        // update player crowns
        _crownsAmount.text = _userInfo.crowns.ToString();
    }

    /// <summary>
    /// Writes the role into the stored member record, then rebuilds the text by putting the
    /// localized role name into the `&lt;current&gt;` placeholder of the role template.
    /// `updateData` calls it, and it can also be called alone afterwards to refresh only the role.
    /// </summary>
    public void updateRole( int role ) {
        _userInfo.role = role;

        string roleName = TextModel.findByNameAndReplaceLbs( ClanRoleModel.getRoleByID( role ).ClanRoleName );
        KeyValuePair<string, string> pair = new KeyValuePair<string, string>( "<current>", roleName );

        _clanRole.text = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_CLAN_ROLE_ROLE, pair );

        _clanRoleIcon.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( ClanRoleModel.getRoleByID( role ).IconSWF );
    }

    /// <summary>
    /// Relies on `updateData` having set `_parent`.
    /// </summary>
    public void click() {
        _parent.clickInClanUserInfo( this );
    }

    public ClanInfo.ClanMemberInfo getUserInfo() {
        return _userInfo;
    }
}
