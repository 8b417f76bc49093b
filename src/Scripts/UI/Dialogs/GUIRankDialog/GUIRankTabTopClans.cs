/*
 * Shows the clan leaderboard: the main player's clan rank with its honor payout, a countdown to
 * the next payout, last week's top three clans, and a scrolling list of ranked clans. init caches
 * the UI and waits for the battle map load to build the LeaderBoard and collect the pooled list
 * items. updateData shows a loading state, requests the clan board and, after a short delay,
 * either fills the view at once or waits for the request's arrival event. Clicking a list entry
 * opens a small menu that can open the clan dialog for the stored entry; scrolling fades that menu
 * out.
 */
using UnityEngine;
using GarnoVik.LeaderBoard;
using TMPro;
using System.Collections.Generic;
using Cocos2D;

public class GUIRankTabTopClans : MonoBehaviour {
	/// <summary>
	/// Passed to the LeaderBoard constructor when the battle map loads.
	/// </summary>
	private const int LEADER_BOARD_CAPACITY = 100;
	
	private TextMeshProUGUI _rankText;
	private TextMeshProUGUI _unRankText;
	private GameObject _rankImage;
	private TextMeshProUGUI _rankTime;
	
	private TextMeshProUGUI _topClan01Name;
	private TextMeshProUGUI _topClan02Name;
	private TextMeshProUGUI _topClan03Name;
	private TextMeshProUGUI _topClan01Rank;
	private TextMeshProUGUI _topClan02Rank;
	private TextMeshProUGUI _topClan03Rank;
	
	private List<GUIRankClanInfo> _allRankInfo;
	private float _leaderBoardMenuAnimationTime = 0.2f;
	private CanvasGroup _leaderBoardMenu;
	private LBEntry _clanSelected;
	
	private Transform _list;
	UIInfiniteScroll _scroll;

	/// <summary>
	/// Seconds before finishFadeIn checks whether the leaderboard request has arrived.
	/// </summary>
	private float _delay = 0.2f;
	
	private LeaderBoard _leaderBoard;
	private LBEntry[] _listClans;
	
	private GUIRankDialog _rankDialog;
	
	private GameObject _data;
	private LoadingImg _noData;
	private GameObject _botData;
	
	public void init (GUIRankDialog parent) {
		_rankDialog = parent;
		_rankText = transform.Find("Top/Data/MyClanRank/RankText").GetComponent<TextMeshProUGUI>();
		_unRankText = transform.Find("Top/Data/MyClanRank/UnRankText").GetComponent<TextMeshProUGUI>();
		_rankImage = transform.Find("Top/Data/MyClanRank/RankText/RewardImage").gameObject;
		_rankTime = transform.Find("Top/Data/MyClanRank/NextHonorTimeText").GetComponent<TextMeshProUGUI>();
		
		_topClan01Name = transform.Find("Top/Data/LastWeek/Clan01NameText").GetComponent<TextMeshProUGUI>();
		_topClan02Name = transform.Find("Top/Data/LastWeek/Clan02NameText").GetComponent<TextMeshProUGUI>();
		_topClan03Name = transform.Find("Top/Data/LastWeek/Clan03NameText").GetComponent<TextMeshProUGUI>();
		_topClan01Rank = transform.Find("Top/Data/LastWeek/Clan01RankText").GetComponent<TextMeshProUGUI>();
		_topClan02Rank = transform.Find("Top/Data/LastWeek/Clan02RankText").GetComponent<TextMeshProUGUI>();
		_topClan03Rank = transform.Find("Top/Data/LastWeek/Clan03RankText").GetComponent<TextMeshProUGUI>();
		
		_list = transform.Find("Bot/Scroll/Content");
		
		_data = transform.Find("Top/Data").gameObject;
		_noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();
		_botData = transform.Find("Bot").gameObject;
		
		_scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();
		
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
		
		_leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();
	}
	
        /// <summary>
        /// Detaches itself, so the LeaderBoard is built and the list items collected only once;
        /// updateData needs both.
        /// </summary>
        private void battleMapLoaded(){
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		
		_leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);
		generateRankInfo();
	}
	
	//This method only create and save rankinfo objects
	public void generateRankInfo(){
		// Collects the pooled items under the scroll content in sibling order; item i later shows
		// the clan at index i.
		_allRankInfo = new List<GUIRankClanInfo>();
		GUIRankClanInfo info;
		foreach(Transform rankInfo in _list.transform){
			info = rankInfo.GetComponent<GUIRankClanInfo>();
			info.init();
			_allRankInfo.Add(info);
		}
		
	}
	
	/// <summary>
	/// Hides the entry menu and the data panels and shows the loading image until
	/// leaderboardUpdated swaps them back.
	/// </summary>
	public void updateData(){
		if(_leaderBoardMenu.gameObject.activeSelf){
			_leaderBoardMenu.gameObject.SetActive(false);
		}
		
		//Load data
		_data.SetActive(false);
		_noData.gameObject.SetActive(true);
		_noData.show(0);
		_botData.SetActive(false);
		_leaderBoard.reqClanLeaderBoard();
		
		// finishFadeIn is scheduled to run after _delay seconds under a freshly obtained ID.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, finishFadeIn, 0.2f);
	}
	
	/// <summary>
	/// If the reply is already there the view fills now; otherwise leaderboardUpdated waits on the
	/// arrival event.
	/// </summary>
	private void finishFadeIn(){
		if(_leaderBoard.doesReqArrived()){
			leaderboardUpdated();
		} else {
			// Removing before adding keeps repeated refreshes from attaching the handler more than
			// once.
			_leaderBoard.OnClanReqArrived -= leaderboardUpdated;
			_leaderBoard.OnClanReqArrived += leaderboardUpdated;
		}
	}
	
	/// <summary>
	/// Loads the received data, swaps the loading state for the data panels, then fills the header
	/// and the list.
	/// </summary>
	private void leaderboardUpdated(){
		//Load data
		_leaderBoard.loadClanLeaderBoardSync();
		
		//Update data
		
		_data.SetActive(true);
		_noData.hide();
		_noData.gameObject.SetActive(false);
		_botData.SetActive(true);
		
		updateTopInfo();
		updateRankInfo();
	}
	
	private void updateRankInfo(){
		// Pooled item i is shown only when clan i has a non-empty clanId; the loop reads
		// _listClans by the pooled item index.
		_listClans = _leaderBoard.getClans();
		
		for(int i=0; i<_allRankInfo.Count; i++){
			
			if(!string.IsNullOrEmpty(_listClans[i].clanId)){
				if(!_allRankInfo[i].gameObject.activeSelf){
					_allRankInfo[i].gameObject.SetActive(true);
				}
				updateRankInfo(_allRankInfo[i].gameObject, i);
			} else {
				if(_allRankInfo[i].gameObject.activeSelf){
					_allRankInfo[i].gameObject.SetActive(false);
				}
			}
		}
		
		// Walks back from the end to the last entry with a clanId. With clans at indexes 0 to 4 of
		// 100, the loop stops after finding index 4 and leaves num at 3, so num + 2 gives 5
		// elements. With no clan at all num ends at -1 and the count is 1.
		int num = _listClans.Length -1;
		bool b = false;
		while(!b && num >= 0){
			if(!string.IsNullOrEmpty(_listClans[num].clanId)){
				b = true;
				
		    }
		    num = num -1;
		}
		
		_scroll.SetNumElements(num +2);
		_scroll.moveTop();
	}
	
	/// <summary>
	/// Fills a reused item from a data index when that index is in range and holds a clan, passing
	/// posData + 1 as the shown rank, so index 0 is rank 1.
	/// </summary>
	public void updateRankInfo(GameObject rankInfo, int posData){
		if(_listClans.Length > posData && !string.IsNullOrEmpty(_listClans[posData].clanId)){
			rankInfo.GetComponent<GUIRankClanInfo>().updateData(this, _listClans[posData], posData + 1);
		}
	}
	
	private void updateTopInfo(){
		// A clan rank of 0 becomes position 1; any value below 0 gives 0 or less and takes the
		// unranked branch.
		int rank = _leaderBoard.getClanRank() + 1;	//ForPosition in array
		
		// The payout dialog, when it exists, is given the same 1-based rank.
		GUIElement payoutDialog = Singleton<GUIManager>.Instance.getGUIElementyByName(GUIManager.Dialogs.ClanHonorPayoutDialog);
		
		if(payoutDialog != null){
			payoutDialog.GetComponent<GUIClanHonorPayoutDialog>().setLastLeague(rank);
		}
		
		if(rank > 0){
			// The payout for this position fills the <current> and <level> placeholders of the
			// reward text.
			HonorPayoutModel honorPayout = HonorPayoutModel.getHonorPayout(rank);
			KeyValuePair<string,string> var_rank = new KeyValuePair<string, string>("<current>",rank.ToString());
			KeyValuePair<string,string> var_payout = new KeyValuePair<string, string>("<level>",honorPayout.HonorPayout.ToString());
			_rankText.gameObject.SetActive(true);
			_rankText.text = TextModel.findByNameAndReplaceLbs(TID.TID_RANK_CLAN_RANK_REWARD, var_rank, var_payout);
			_unRankText.gameObject.SetActive(false);
			_rankImage.gameObject.SetActive(true);
		} else {
			_unRankText.gameObject.SetActive(true);
			_rankText.gameObject.SetActive(false);
			_rankImage.gameObject.SetActive(false);
		}
		
		
		// updateTime runs now and then every second until hide cancels it by name.
		InvokeRepeating("updateTime", 0, 1f);
		
		// Reads indexes 0 to 2, so the returned array must hold at least three entries.
		LBEntry[] listTopClans = _leaderBoard.getLastTopThreeClans();
		_topClan01Name.text = "1) " + listTopClans[0].clanName;
		_topClan02Name.text = "2) " + listTopClans[1].clanName;
		_topClan03Name.text = "3) " + listTopClans[2].clanName;
		_topClan01Rank.text = listTopClans[0].crows.ToString();
		_topClan02Rank.text = listTopClans[1].crows.ToString();
		_topClan03Rank.text = listTopClans[2].crows.ToString();
		
	}
	   
	private void updateTime(){
		// Shows the seconds left until the next honor payout time, formatted by TimeUtils.
		_rankTime.text = TimeUtils.getTimeString(SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.getNextHonorPayoutCt()), false, 3);
	}
	
	public void hide(){
		CancelInvoke("updateTime");
	}
	
	/// <summary>
	/// Puts the tab back into its loading state and scrolls the list to the top, where a normalized
	/// position of 1 is the top.
	/// </summary>
	public void onDisable(){
		_data.SetActive(false);
		_noData.gameObject.SetActive(true);
		_botData.SetActive(false);
		_list.transform.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
		_leaderBoardMenu.gameObject.SetActive(false);
	}
	
	//Clicks events
	public void clickInHonorPayout(){
		Singleton<GUIManager>.Instance.openDialog(GUIManager.Dialogs.HonorPayoutDialog);
	}
	
	/// <summary>
	/// Does not open the menu for players below the clan unlock level or for entries without a
	/// clanId; only a clan entry of an unlocked player moves the menu to the click and fades it in.
	/// </summary>
	public void clickInRankObject(LBEntry playerData, Vector3 position){
		
		// Reads the unlock level from the TID_UNLOCK_CLANS_LEVEL global row.
		int unlockLevelClan = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
		
		if(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= unlockLevelClan){
			if(string.IsNullOrEmpty(playerData.clanId)){
				_leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
			} else {
				_leaderBoardMenu.transform.position = position;
				_leaderBoardMenu.gameObject.SetActive(true);
				Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_leaderBoardMenuAnimationTime, 0, 1),_leaderBoardMenu,false);
				_leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(true);
			}
		} else {
			_leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
		}
		
		// Stored in every case; clickInViewClan reads its clanId.
		_clanSelected = playerData;
		
		
	}
	
	/// <summary>
	/// A vertical speed above 0.1 either way fades the menu out, but only while it is visible and
	/// no action is running on it, so fades do not pile up.
	/// </summary>
	public void onScrollMove(Vector2 scroll){
		if(_scroll.velocity.y < -0.1f || _scroll.velocity.y > 0.1f){
            if (_leaderBoardMenu.alpha > 0 && Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
			{
                Singleton<CCActionManager>.Instance.AddAction(
										new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu, false);
			}
		}
	}
	
	/// <summary>
	/// Gives the clan dialog the selected clanId before opening it, then fades the menu out under
	/// the same guard as onScrollMove.
	/// </summary>
	public void clickInViewClan(){
		GUIElement clanDialog = Singleton<GUIManager>.Instance.getGUIElementyByName(GUIManager.Dialogs.ClanDialog);
		if(clanDialog != null){
			clanDialog.GetComponent<GUIClanDialog>().setClanIdToRequest(_clanSelected.clanId);
			Singleton<GUIManager>.Instance.openDialog(GUIManager.Dialogs.ClanDialog);
			if (_leaderBoardMenu.alpha > 0 && Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
			{
                Singleton<CCActionManager>.Instance.AddAction(
										new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu, false);
			}
		}
	}
}
