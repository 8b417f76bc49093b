/*
 * Fills the leaderboard tab of the rank dialog. init caches child widgets by path and waits for
 * the battle map scene; when it loads, the LeaderBoard is created and the row components under the
 * scroll content are collected. updateData shows a loading state, requests the board, and after a
 * short delay either handles the result or subscribes to its arrival event. Handling the result
 * fills the player's own rank, the last top three and the rows, and starts a once-per-second
 * countdown. Rows report clicks here, and the stored entry drives the popup menu's map and clan
 * buttons.
 */
using GarnoVik.LeaderBoard;
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;


public class GUIRankTabTopPlayers : MonoBehaviour
{
   
    private TextMeshProUGUI _rankText, _unRankText;
    private GameObject _rankImage;
    private TextMeshProUGUI _rankTime;

    private TextMeshProUGUI _topPlayer01Name, _topPlayer02Name, _topPlayer03Name;
    private TextMeshProUGUI _topPlayer01Rank, _topPlayer02Rank, _topPlayer03Rank;

    private List<GUIRankPlayerInfo> _allRankInfo;

    private CanvasGroup _leaderBoardMenu;
    private LBEntry _playerSelected;

    private Transform _list;
    private UIInfiniteScroll _scroll;
  
    private LeaderBoard _leaderBoard;
    private LBEntry[] _listPlayers;

    /// <summary>
    /// Number of entries the LeaderBoard is created with.
    /// </summary>
    private const int LEADER_BOARD_CAPACITY = 100;

    private GUIRankDialog _rankDialog;

    private GameObject _data;
    private LoadingImg _noData;
    private GameObject _botData;

    private float _leaderBoardMenuAnimationTime = 0.2f;

    /// <summary>
    /// Seconds between requesting the board and first checking whether it has arrived.
    /// </summary>
    private float _delay = 0.2f;


    /// <summary>
    /// Must run before the other methods. Each hard-coded path must exist in the hierarchy, or the
    /// chained GetComponent call on the null from Find throws.
    /// </summary>
    public void init(GUIRankDialog parent)
	{
        _rankDialog = parent;
        _rankText = transform.Find("Top/Data/MyRank/RankText").GetComponent<TextMeshProUGUI>();
        _unRankText = transform.Find("Top/Data/MyRank/UnRankText").GetComponent<TextMeshProUGUI>();
        _rankImage = transform.Find("Top/Data/MyRank/RankText/RewardImage").gameObject;
        _rankTime = transform.Find("Top/Data/MyRank/NextHonorTimeText").GetComponent<TextMeshProUGUI>();

        _topPlayer01Name = transform.Find("Top/Data/LastWeek/Player01NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Name = transform.Find("Top/Data/LastWeek/Player02NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Name = transform.Find("Top/Data/LastWeek/Player03NameText").GetComponent<TextMeshProUGUI>();

        _topPlayer01Rank = transform.Find("Top/Data/LastWeek/Player01RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Rank = transform.Find("Top/Data/LastWeek/Player02RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Rank = transform.Find("Top/Data/LastWeek/Player03RankText").GetComponent<TextMeshProUGUI>();

        _list = transform.Find("Bot/Scroll/Content");

        _data = transform.Find("Top/Data").gameObject;
        _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();

        _botData = transform.Find("Bot").gameObject;
        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

        // _leaderBoard stays null until the battle map has loaded, so updateData must not run
        // before then.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;

        _leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();
    }

    private void battleMapLoaded()
    {
        // Unsubscribes itself so the board and row list are built only once.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);

        generateRankInfo();
    }

    /// <summary>
    /// Every child of the scroll content must carry a GUIRankPlayerInfo. List order follows child
    /// order, so row i later shows board entry i.
    /// </summary>
    public void generateRankInfo()
    {
        _allRankInfo = new List<GUIRankPlayerInfo>();

        GUIRankPlayerInfo info;
        foreach (Transform child in _list.transform)
        {
            info = child.GetComponent<GUIRankPlayerInfo>();
            info.init();

            _allRankInfo.Add(info);
        }
    }

    public void updateData()
    {
        if (_leaderBoardMenu.gameObject.activeSelf)
        {
            _leaderBoardMenu.gameObject.SetActive(false);
        }

        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _noData.show(0);

        _botData.SetActive(false);

        _leaderBoard.reqLeaderBoard();

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(finishFadeIn), 0.2f);
    }

    void finishFadeIn()
    {
        if (_leaderBoard.doesReqArrived())
        {
            leaderboardUpdated();
        }
        else
        {
            // Removing before adding keeps a single subscription even if finishFadeIn runs several
            // times before the answer arrives.
            _leaderBoard.OnReqArrived -= leaderboardUpdated;
            _leaderBoard.OnReqArrived += leaderboardUpdated;
        }
    }

    private void leaderboardUpdated()
    {
        _leaderBoard.loadLeaderBoardSync();

        _data.SetActive(true);
        _noData.hide();
        _noData.gameObject.SetActive(false);
        _botData.SetActive(true);

        updateTopInfo();
        updateRankInfo();
    }

    private void updateRankInfo()
    {
        _listPlayers = _leaderBoard.getPlayers();

        // Row i shows board entry i, and an entry with an empty playerId hides its row.
        // _listPlayers must have at least as many entries as there are rows.
        for (int i = 0; i < _allRankInfo.Count; i++)
        {
            if (!string.IsNullOrEmpty(_listPlayers[i].playerId))
            {
                if (!_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(true);
                }
                updateRankInfo(_allRankInfo[i].gameObject, i);
            }
            else
            {
                if (_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(false);
                }
            }
        }

        // Finds the last filled entry. The decrement also runs on the hit. With entries 0 to 9
        // filled in a 100-entry board, the loop stops at 8 and 8 + 3 = 11 is passed on. With no
        // filled entry it ends at -1, giving 2.
        int lastPosSpotUnactive = _listPlayers.Length - 1;
        var find = false;
        while (!find && lastPosSpotUnactive >= 0)
        {
            if (!string.IsNullOrEmpty(_listPlayers[lastPosSpotUnactive].playerId))
            {
                find = true;
            }
            lastPosSpotUnactive--;
        }

        _scroll.SetNumElements(lastPosSpotUnactive + 3);
        _scroll.moveTop();
    }

    /// <summary>
    /// Passes a 1-based rank, so entry 0 shows as rank 1; indexes past the end of the board are
    /// ignored.
    /// </summary>
    public void updateRankInfo(GameObject rankInfo, int posData)
    {
        if(_listPlayers.Length > posData)
        {
            rankInfo.GetComponent<GUIRankPlayerInfo>().updateData(this, _listPlayers[posData], posData + 1);
        }
    }

    private void updateTopInfo()
    {
        // Converted to 1-based: a returned 4 shows as rank 5, and any result that leaves
        // playerRank at 0 or less selects the unranked display below.
        var playerRank = _leaderBoard.getPlayerRank() + 1;
        var honorPayout = Singleton<GUIManager>.Instance.getGUIElementyByName("HonorPayoutDialog");
        if (honorPayout != null)
        {
            // The honor payout dialog receives the rank even when it is 0 or less.
            honorPayout.GetComponent<GUIHonorPayoutDialog>().setLastLeague(playerRank);
        }

        if (playerRank > 0)
        {
            var league = HonorPayoutModel.getHonorPayout(playerRank);
            var current = new KeyValuePair<string, string>("<current>", playerRank.ToString());
            var level = new KeyValuePair<string, string>("<level>", league.HonorPayout.ToString());

            _rankText.gameObject.SetActive(true);
            // Fills the <current> and <level> placeholders of the reward text with the rank and
            // its league payout.
            _rankText.text = TextModel.findByNameAndReplaceLbs(TID.TID_RANK_RANK_REWARD , current, level);

            _unRankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(true);
        }
        else
        {
            _unRankText.gameObject.SetActive(true);
            _rankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(false);
        }

        // Refreshes the countdown every second from now on; hide cancels it.
        InvokeRepeating("updateTime", 0f, 1f);

        // Indexes 0 to 2 are read, so at least three entries are expected.
        var topPlayers = _leaderBoard.getLastTopThreePlayers();

        _topPlayer01Name.text = "1) " + topPlayers[0].name;
        _topPlayer02Name.text = "2) " + topPlayers[1].name;
        _topPlayer03Name.text = "3) " + topPlayers[2].name;

        _topPlayer01Rank.text = topPlayers[0].crows.ToString();
        _topPlayer02Rank.text = topPlayers[1].crows.ToString();
        _topPlayer03Rank.text = topPlayers[2].crows.ToString();
    }

    private void updateTime()
    {
        // Shows the seconds left until the board's next honor payout time, formatted by TimeUtils.
        _rankTime.text = TimeUtils.getTimeString(SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.getNextHonorPayoutCt()), false, 3);
    }

    public void hide()
    {
        CancelInvoke("updateTime");
    }

    /// <summary>
    /// Puts the tab back in its loading look and scrolls the list to the top, since 1 is the top
    /// for ScrollRect.verticalNormalizedPosition.
    /// </summary>
    public void onDisable()
    {
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _botData.SetActive(false);

        _list.transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;

        _leaderBoardMenu.gameObject.SetActive(false);
    }

    public void clickInHonorPayout()
    {
        Singleton<GUIManager>.Instance.openDialog("HonorPayoutDialog");
    }

    /// <summary>
    /// Opens the action menu at the clicked row and remembers the entry for the map and clan
    /// buttons. View clan shows only when the main player has reached the clan unlock level from
    /// GlobalsModel and the entry has a clanId.
    /// </summary>
    public void clickInRankObject(LBEntry playerData, Vector3 position)
    {
        _leaderBoardMenu.transform.position = position;
        _leaderBoardMenu.gameObject.SetActive(true);

        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_leaderBoardMenuAnimationTime, 0f, 1f), _leaderBoardMenu, false);
        var level = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
        if(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= level)
        {
            if (string.IsNullOrEmpty(playerData.clanId))
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
            }
            else
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(true);
            }
        }
        else
        {
            _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
        }


        _playerSelected = playerData;
    }

    public void onScrollMove(Vector2 scroll)
    {
        // Fades the menu out once the list scrolls faster than 0.1 in either direction. Alpha
        // above 0 skips a menu that is already faded, and the running-action check keeps a second
        // fade from stacking on one in progress.
        if (_scroll.velocity.y < -0.1f || _scroll.velocity.y > 0.1f)
        {
            if (_leaderBoardMenu.alpha > 0)
            {
                if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
                {
                    Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1f, 0f), _leaderBoardMenu, false);
                }
            }
        }
    }

    public void cliknInGoToMapButton()
    {
        // Acts on the entry stored by clickInRankObject; onSuccessfulMoveTo closes the rank dialog
        // once the move succeeds.
        _playerSelected.playerId.idToCellThenMove(onSuccessfulMoveTo);
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        _rankDialog.hide();
    }

    public void clickInViewClan()
    {
        var clanDialog = Singleton<GUIManager>.Instance.getGUIElementyByName("ClanDialog");
        if (clanDialog != null)
        {
            // The clan id is handed over before the dialog is opened.
            clanDialog.GetComponent<GUIClanDialog>().setClanIdToRequest(_playerSelected.clanId);
            Singleton<GUIManager>.Instance.openDialog("ClanDialog");
        }
    }
}
