/*
 * Shows two honor ladders: the player's own honor rows on top, and the clan's honor rows below, or
 * a no-clan panel when the player has no clan. init caches the UI parts and hooks generateTopBar
 * and generateBotBar to the battle map load event; each loads its rows once and sizes its infinite
 * scroll. updateData then refreshes the current points and flags the next row to reach in each
 * list. updateHonorElement and updateHonorClanElement refill a single pooled element from a data
 * index. Both refresh paths index the row lists, so they need the generate methods to have run
 * first.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

public class GUIRankTabMyHonor : MonoBehaviour {
	public GUIRankDialog _rankDialog;
	public GUIRankMyHonorElement _prefabElemnt;
	//header
	private int _currentHonor;
	private int _currentClanHonor;
	/// <summary>
	/// Rows loaded once in generateTopBar; an element's data index is its position in this list.
	/// </summary>
	private List<HonorModel> _allHonor;
	private List<ClanHonorModel> _allClanHonor;
	//TopBar
	private Transform _topList;
	//BotBar
	private Transform _botList;
	private GameObject _noClan;
	private GameObject _clan;
	private TextMeshProUGUI _currentHonorText;
	private TextMeshProUGUI _currentHonorClanText;
	
	//model
	private HonorModel _currentModel;
	private ClanHonorModel _currentClanModel;
	private ClanInfo _clanInfo;
	
	/// <summary>
	/// Must run before the battle map scene loads, because the two generate handlers use the
	/// transforms cached here.
	/// </summary>
	public void init(GUIRankDialog parent){
		_rankDialog = parent;
		_topList = transform.Find("Top/Scroll/Content");
		_currentHonorText = transform.Find("Top/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();
		
                _clan = transform.Find("Bot/Clan").gameObject;
                _noClan = transform.Find("Bot/NoClan").gameObject;
		_botList = transform.Find("Bot/Clan/Scroll/Content");
		_currentHonorClanText = transform.Find("Bot/Clan/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();
		
                // Both handlers are attached here and each detaches itself, so each runs only on
                // the first battle map load after init.
                Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += generateTopBar;
                Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += generateBotBar;
	}

        private void generateTopBar(){
		// Detaching first keeps later scene loads from reloading the rows and resetting the scroll
		// count.
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= generateTopBar;
		_allHonor = BaseModel<HonorModel>.getAllExcelRows();
		
		_currentHonor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints();
		// The row whose Name equals this model's Name is flagged as current; every other row gets
		// false.
		_currentModel = HonorModel.getNextHonorModel(_currentHonor);
		
		_currentHonorText.text = _currentHonor.ToString();
		
		GUIRankMyHonorElement guiHonor;
		int pos = 0;
		// Each pooled child under Content gets the row at its sibling position, so the child count
		// must not exceed the number of rows.
		foreach(Transform hon in _topList){
			guiHonor = hon.GetComponent<GUIRankMyHonorElement>();
            guiHonor.init(this);
			guiHonor.updateData(_currentHonor, _allHonor[pos], _allHonor[pos].Name == _currentModel.Name);
			pos = pos+1;
		}
		
		// The scroll is told the full row count, so rows beyond the pooled children are shown
		// through updateHonorElement as elements are reused.
		transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>().SetNumElements(_allHonor.Count);
	}
	
	/// <summary>
	/// Called with a reused element and a data index; it applies the same current-row test as the
	/// bulk fill, against the points last read.
	/// </summary>
	public void updateHonorElement(GameObject rankElement, int pos){
		rankElement.GetComponent<GUIRankMyHonorElement>().updateData(_currentHonor, _allHonor[pos], _allHonor[pos].Name  == _currentModel.Name);
	}
	
	public void updateHonorClanElement(GameObject rankElement, int pos){
		// With no next clan model the name is empty, so no row is flagged as current by name.
		string currentCube = _currentClanModel == null ? string.Empty : _currentClanModel.Name;
		rankElement.GetComponent<GUIRankClanHonorElement>().updateData(_clanInfo, _currentClanHonor, _allClanHonor[pos], _allClanHonor[pos].Name == currentCube);
	}
	
        private void generateBotBar(){
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= generateBotBar;
		_allClanHonor = BaseModel<ClanHonorModel>.getAllExcelRows();
		
		GUIRankClanHonorElement guiClanHonor;
		int pos = 0;
		// These children are only wired to this tab here; their data is filled by updataBotData or
		// updateHonorClanElement.
		foreach(Transform clan in _botList){
			guiClanHonor = clan.GetComponent<GUIRankClanHonorElement>();
            guiClanHonor.init(this);
			
		}
		
		transform.Find("Bot/Clan/Scroll").GetComponent<UIInfiniteScroll>().SetNumElements(_allClanHonor.Count);
	}
	
	/// <summary>
	/// Refreshes both bars from live player data; it reads the row lists, so both generate handlers
	/// must already have run.
	/// </summary>
	public void updateData(){
		updataTopData();
		updataBotData();
	}
	
	private void updataTopData(){
		_currentHonor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints();
		_currentModel = HonorModel.getNextHonorModel(_currentHonor);
		
		_currentHonorText.text = _currentHonor.ToString();
		
		GUIRankMyHonorElement guiHonor;
		int pos = 0;
		foreach(Transform hon in _topList){
			guiHonor = hon.GetComponent<GUIRankMyHonorElement>();
            guiHonor.init(this);
			guiHonor.updateData(_currentHonor, _allHonor[pos], _allHonor[pos].Name == _currentModel.Name);
			pos = pos+1;
		}
		
		// Scrolls back to the top after the data is refilled.
		transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>().moveTop();
	}
	
	private void updataBotData(){
		
                // Without a clan only the NoClan panel stays visible and the clan values are left
                // as they were.
                if(!Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()){
			if(!_noClan.activeSelf){
				_noClan.SetActive(true);
			}
			if(_clan.activeSelf){
				_clan.SetActive(false);
			}
                } else {
                    if(!_clan.activeSelf) {
                        _clan.SetActive(true);
                    }

                    if (_noClan.activeSelf) {
                        _noClan.SetActive(false);
                    }
                    
                    // Builds a new ClanInfo from the clan system's info; it is handed to every
                    // clan element and to updateHonorClanElement.
                    _clanInfo = new ClanInfo(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo());

                    _currentClanHonor = _clanInfo.honor;
                    _currentHonorClanText.text = _currentClanHonor.ToString();

                    // The next clan model drives which clan row is flagged, as in the top bar.
                    _currentClanModel = ClanHonorModel.getNextHonorModel(_currentClanHonor);
                    string currentCube = _currentClanModel == null ? string.Empty : _currentClanModel.Name;
                    GUIRankClanHonorElement guiClanHonor;
                    int pos = 0;
                    foreach (Transform clan in _botList) {
                        guiClanHonor = clan.GetComponent<GUIRankClanHonorElement>();
                        guiClanHonor.init(this);
                        guiClanHonor.updateData(_clanInfo, _currentClanHonor, _allClanHonor[pos], _allClanHonor[pos].Name == currentCube);
                        pos = pos + 1;
                    }
                    
                    transform.Find("Bot/Clan/Scroll").GetComponent<UIInfiniteScroll>().moveTop();
                    
                }
	}
	
	public void hide(){
	}
	
	public GUIRankDialog getRankDialog() { return _rankDialog; }
}
