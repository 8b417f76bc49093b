/*
 * Runs the ranking dialog, which has three tab panels (top players, the player's own honor track,
 * top clans) and a notification badge on the honor tab. Awake wires the panels and their header
 * images, shows only the top-players panel and records it as the current tab. The click handlers
 * switch `_currentTab`, refresh the chosen panel, then call `disableTabs` so that only that panel
 * and its header stay highlighted. `updateData` and `hide` both route back to the top-players tab.
 * The badge is recomputed from the main player's honor points against the honor table.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIRankDialog : GUIDialog
{
    private GUIRankTabTopPlayers _tabTopPlayers;
    private GUIRankTabMyHonor _tabMyHonor;
    private GUIRankTabTopClans _tabTopClans;

    /// <summary>
    /// Header tab images: the selected tab is tinted white and the others grey.
    /// </summary>
    private Image _tabTopPlayersImage;
    private Image _tabMyHonorImage;
    private Image _tabTopClansImage;

    /// <summary>
    /// The badge object that is shown or hidden is this text's parent, not the text itself.
    /// </summary>
    private TMPro.TextMeshProUGUI _notificationBadgeText;

    private int _capacity = 100;

    private ERankTabs _currentTab;
    /// <summary>
    /// ClanHonor has no panel or header of its own in this dialog; only the first three values are
    /// ever assigned to `_currentTab`.
    /// </summary>
    private enum ERankTabs
    {
        TopPlayers,
        MyHonor,
        TopClans,
        ClanHonor
    }

    #region awake
    /// <summary>
    /// Child lookups use fixed hierarchy paths, so renaming a child in the prefab makes `Find`
    /// return null and throws here. The starting state (top players visible and white, the others
    /// hidden and grey) must match `_currentTab = TopPlayers`. If it did not, the first click on
    /// top players would early-return and leave the wrong panel showing. `base.Awake` runs only
    /// after every reference is cached.
    /// </summary>
    protected override void Awake()
    {
        _tabTopPlayersImage = transform.Find("Dialog/Header/TabTopPlayer/TabTopPlayer").GetComponent<Image>();

        _tabMyHonorImage = transform.Find("Dialog/Header/TabMyHonor/TabMyHonor").GetComponent<Image>();
        _tabMyHonorImage.color = Color.gray;

        _tabTopClansImage = transform.Find("Dialog/Header/TabTopClans/TabTopClans").GetComponent<Image>();
        _tabTopClansImage.color = Color.gray;

        _tabTopPlayers = transform.Find("Dialog/TabTopPlayers").GetComponent<GUIRankTabTopPlayers>();
        _tabTopPlayers.init(this);

        _tabMyHonor = transform.Find("Dialog/TabMyHonor").GetComponent<GUIRankTabMyHonor>();
        _tabMyHonor.init(this);
        _tabMyHonor.gameObject.SetActive(false);

        _tabTopClans = transform.Find("Dialog/TabTopClans").GetComponent<GUIRankTabTopClans>();
        _tabTopClans.init(this);
        _tabTopClans.gameObject.SetActive(false);

        _notificationBadgeText = transform.Find("Dialog/Header/TabMyHonor/NotificationBadge/Text").GetComponent<TMPro.TextMeshProUGUI>();

        _currentTab = ERankTabs.TopPlayers;

        base.Awake();
    }
    #endregion

    /// <summary>
    /// When top players is already current, this refreshes it directly, because `clickTopPlayerTab`
    /// would return early without refreshing. Otherwise it switches to top players, which refreshes
    /// that panel as part of the switch.
    /// </summary>
    public override void updateData()
    {
        updateNotificationBadge();

        if (_currentTab == ERankTabs.TopPlayers)
        {
            _tabTopPlayers.updateData();
            disableTabs(_currentTab);
        }
        else
        {
            clickTopPlayerTab();
        }
    }

    /// <summary>
    /// Counts the gem-reward honor levels the player has passed but not yet collected. Example:
    /// with 250 points and rows at 100 (gems, uncollected), 200 (title) and 300 (gems), the loop
    /// visits the first two rows and the count is 1. A count of 0 hides the badge.
    /// </summary>
    public void updateNotificationBadge()
    {
        int alertsCount = 0;
        Honor playerHonors = DataPersistent.Instance.getMainPlayer().getHonor();
        int playerHonorsAmount = playerHonors.getPoints();

        List<HonorModel> honorModels = HonorModel.getAllExcelRows();
        // The loop stops at the first row whose Points are not strictly below the player's points,
        // so it relies on the rows being in ascending Points order. A level exactly equal to the
        // player's points is not counted.
        for(int i = 0; i < honorModels.Count && playerHonorsAmount > honorModels[i].Points; i++)
        {
            if(!honorModels[i].IsGemsType)
            {
                continue;
            }

            // A row's Name holds its integer honor index, which keys the collected-gems record; a
            // non-numeric Name would make `int.Parse` throw.
            if(!playerHonors.isGemsPackCollectedHonorIndx(int.Parse(honorModels[i].Name)))
            {
                alertsCount++;
            }
        }

        if(alertsCount == 0)
        {
            _notificationBadgeText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _notificationBadgeText.transform.parent.gameObject.SetActive(true);
            _notificationBadgeText.text = alertsCount.ToString();
        }
    }

    public void clickInHonorPayoutButton()
    {
        GUIManager.Instance.openDialog(GUIManager.Dialogs.HonorPayoutDialog);
    }

    public void clickInClanHonorPayoutButton()
    {
        GUIManager.Instance.openDialog(GUIManager.Dialogs.ClanHonorPayoutDialog);
    }

    /// <summary>
    /// Reselecting the current tab is a no-op, so the panel is not refreshed again. The same
    /// pattern is used by `clickMyHonor` and `clickTopClanTab`.
    /// </summary>
    public void clickTopPlayerTab()
    {
        if(_currentTab == ERankTabs.TopPlayers)
        {
            return;
        }

        _currentTab = ERankTabs.TopPlayers;
        _tabTopPlayers.updateData();
        disableTabs(_currentTab);
    }

    public void clickMyHonor()
    {
        if(_currentTab == ERankTabs.MyHonor)
        {
            return;
        }
        
        _currentTab = ERankTabs.MyHonor;
        _tabMyHonor.updateData();
        disableTabs(_currentTab);
    }

    public void clickTopClanTab()
    {
        if(_currentTab == ERankTabs.TopClans)
        {
            return;
        }

        _currentTab = ERankTabs.TopClans;
        _tabTopClans.updateData();
        disableTabs(_currentTab);
    }

    /// <summary>
    /// Despite the name, this activates the `except` panel and tints its header white, and
    /// deactivates and greys the other two.
    /// </summary>
    private void disableTabs(ERankTabs except)
    {
        _tabTopPlayers.gameObject.SetActive(except == ERankTabs.TopPlayers);
        _tabMyHonor.gameObject.SetActive(except == ERankTabs.MyHonor);
        _tabTopClans.gameObject.SetActive(except == ERankTabs.TopClans);

        _tabTopPlayersImage.color = except == ERankTabs.TopPlayers ? Color.white : Color.gray;
        _tabMyHonorImage.color = except == ERankTabs.MyHonor ? Color.white : Color.gray;
        _tabTopClansImage.color = except == ERankTabs.TopClans ? Color.white : Color.gray;
    }

    /// <summary>
    /// Only the current tab's panel gets its own hide call. Afterwards the visuals are reset to top
    /// players but `_currentTab` is left unchanged. The next `updateData` then sees a
    /// non-top-players tab and goes through `clickTopPlayerTab`, which refreshes that panel.
    /// </summary>
    public override void hide()
    {
        if(_currentTab == ERankTabs.TopPlayers)
        {
            _tabTopPlayers.hide();
        }

        if(_currentTab == ERankTabs.MyHonor)
        {
            _tabMyHonor.hide();
        }

        if(_currentTab == ERankTabs.TopClans)
        {
            _tabTopClans.hide();
        }

        disableTabs(ERankTabs.TopPlayers);
        
        base.hide();
    }

    /// <summary>
    /// After the base handling, this notifies the top-players and top-clans panels through their
    /// own `onDisable`.
    /// </summary>
    public void OnDisable()
    {
        base.OnDisable();
        _tabTopPlayers.onDisable();
        _tabTopClans.onDisable();
    }
}
