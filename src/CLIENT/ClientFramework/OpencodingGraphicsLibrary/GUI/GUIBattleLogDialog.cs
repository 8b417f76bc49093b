/*
 * Drives the battle log dialog, whose left pane lists replay summaries for the attack or defense
 * tab and whose right pane shows the details of the selected one. Awake caches every widget by
 * path, and the other methods rely on those fields. A tab switch runs updateLeftData, then
 * resetState, generateList and generateElement for each log, and then clickInReplayElement on the
 * first element, which fills the right pane through updateRightData. Elements are cached per tab
 * in _allBattleLog and rebuilt only when the log count changes. _lastTab, _lastSelected and
 * _currentList carry the view state between calls.
 */
using GarnoVik.Replay;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gui design.
/// GUIDialog attached to DialogBattleLog.
/// GUIElement attached to GUIBattleLogElement.
/// </summary>
public class GUIBattleLogDialog : GUIDialog
{
    /// <summary>
    /// Keys for the per-tab dictionaries. SIZE is not a real tab and marks "no tab open", so the
    /// ContainsKey checks on it fail and the tint code skips it.
    /// </summary>
    public enum EBattleLogTab : int
    {
        ATTACK = 0,
        DEFENSE,
        SIZE
    }
 
    // Left containt items.
    #region prefabs
    public GUIBattleLogElement _battleLogElemntPrefab = null;
    public GUIBattleLogUnitUsed _battleLogUnitPrefab = null;
    #endregion
    /// <summary>
    /// Tab header images, tinted white for the open tab and gray otherwise. Awake adds only ATTACK
    /// and DEFENSE.
    /// </summary>
    private Dictionary<EBattleLogTab, Image> _tabsImagesByType = null;
    /// <summary>
    /// The UIList inside each tab's scroll view. The list's parent object is what gets shown or
    /// hidden.
    /// </summary>
    private Dictionary<EBattleLogTab, UIList> _tabsByType = null;
    private EBattleLogTab _tabOpen = EBattleLogTab.SIZE;

    //Right Containt items.
    // User preview.
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _playerTittle;
    private TextMeshProUGUI _levelAmount;
    private Image _levelBagde;
    private GUIClanBadge _clanBadge;
    // Damage info.
    private GameObject[] _stars = null;
    private TextMeshProUGUI _damage = null;
    // Unit and spell info.
    private UIList _unitList = null;
    private UIList _spellList = null;
    // Resources info.
    private TextMeshProUGUI _goldAmount;
    private TextMeshProUGUI _foodAmount;
    private TextMeshProUGUI _stoneAmount;
    private TextMeshProUGUI _crownAmount;
    // Show/hide right containt.
    private GameObject _dataRight;
    /// <summary>
    /// Shown when the open tab has no logs.
    /// </summary>
    private GameObject _noDataLeft;
    private GameObject _noDataRight;
    /// <summary>
    /// Scroll view of the tab last built by generateList. resetState hides it before another tab is
    /// shown.
    /// </summary>
    private GameObject _currentList;
    // States.
    private EBattleLogTab _lastTab = EBattleLogTab.SIZE;
    private GUIBattleLogElement _lastSelected = null;

    /// <summary>
    /// Elements created per tab, in display order. Index 0 holds the last entry of the source log
    /// list. The list's count is compared with the source count to decide whether to rebuild.
    /// </summary>
    private Dictionary<EBattleLogTab, List<GUIBattleLogElement>> _allBattleLog = null;
    /// <summary>
    /// Unit and spell icons created by the last updateRightData call, destroyed at the start of the
    /// next one.
    /// </summary>
    private List<GameObject> _toDelete = null;

    private GameObject _notificationBadge = null;
    private TextMeshProUGUI _notificationBadgeText = null;
    /// <summary>
    /// Badge on the scene object named BattleLogButton, which lies outside this dialog and is found
    /// by global name in Awake.
    /// </summary>
    private GameObject _buttonNotificationBadge = null;
    private TextMeshProUGUI _buttonNotificationBadgeText = null;
    /// <summary>
    /// CanvasGroup above the visible list. Its ignoreParentGroups is set true while the dialog is
    /// shown and false on hide.
    /// </summary>
    private CanvasGroup _currentCanvas = null;

    /// <summary>
    /// Keeps clickViewReplay to one replay request per showing. updateData clears it.
    /// </summary>
    private bool _alreadyClickInView = false;

    protected override void Awake() 
	{
        base.Awake();
        _GUIManager.setAttackHistory(this);

        _noDataRight = transform.Find("Dialog/Content/Common/RightContaint/NoData").gameObject;
        _dataRight = transform.Find("Dialog/Content/Common/RightContaint/Data").gameObject;
        // The right pane starts hidden until a log is selected.
        _dataRight.SetActive(false);

        _playerTittle = transform.Find("Dialog/Content/Common/RightContaint/Data/PlayerTittle").GetComponent<TextMeshProUGUI>();
        _playerName = transform.Find("Dialog/Content/Common/RightContaint/Data/PlayerName").GetComponent<TextMeshProUGUI>();
        _levelAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/ExpCounter/Text").GetComponent<TextMeshProUGUI>();
        _levelBagde = transform.Find("Dialog/Content/Common/RightContaint/Data/ExpCounter/Image").GetComponent<Image>();
        _clanBadge = transform.Find("Dialog/Content/Common/RightContaint/Data/ClanBadge").GetComponent<GUIClanBadge>();

        _damage = transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamagePercentage").GetComponent<TextMeshProUGUI>();
        _stars = new GameObject[3] { transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star01").gameObject,
                                     transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star02").gameObject,
                                     transform.Find("Dialog/Content/Common/RightContaint/Data/DamageBg/DamageStars/star03").gameObject};

        _goldAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/GoldAmount").GetComponent<TextMeshProUGUI>();
        _foodAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/FoodAmount").GetComponent<TextMeshProUGUI>();
        _stoneAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/StoneAmount").GetComponent<TextMeshProUGUI>();
        _crownAmount = transform.Find("Dialog/Content/Common/RightContaint/Data/Resources/CrownAmount").GetComponent<TextMeshProUGUI>();

        _spellList = transform.Find("Dialog/Content/Common/RightContaint/Data/SpellList").GetComponent<UIList>();
        _unitList = transform.Find("Dialog/Content/Common/RightContaint/Data/UnitList").GetComponent<UIList>();

        _noDataLeft = transform.Find("Dialog/Content/Common/LeftContaint/NoData").gameObject;
        _tabsByType = new Dictionary<EBattleLogTab, UIList>();
        _tabsImagesByType = new Dictionary<EBattleLogTab, Image>();

		UIList list = transform.Find("Dialog/Content/Common/LeftContaint/ScrollAttack/List").GetComponent<UIList>();
        _tabsByType.Add(EBattleLogTab.ATTACK, list);
        // Both scroll views start hidden, and generateList activates the one for the chosen tab.
        list.transform.parent.gameObject.SetActive(false);
        Image tabImage = transform.Find("Dialog/Content/Tabs/AttackTab/Image").GetComponent<Image>();
        _tabsImagesByType.Add(EBattleLogTab.ATTACK, tabImage);

        list = transform.Find("Dialog/Content/Common/LeftContaint/ScrollDefense/List").GetComponent<UIList>();
        _tabsByType.Add(EBattleLogTab.DEFENSE, list);
        list.transform.parent.gameObject.SetActive(false);
        tabImage = transform.Find("Dialog/Content/Tabs/DefenseTab/Image").GetComponent<Image>();
        _tabsImagesByType.Add(EBattleLogTab.DEFENSE, tabImage);

        _toDelete = new List<GameObject>();
        _allBattleLog = new Dictionary<EBattleLogTab, List<GUIBattleLogElement>>();
        _lastTab = EBattleLogTab.SIZE;

        // GameObject.Find searches the whole scene by name, so an object called BattleLogButton
        // must exist when Awake runs, or .transform throws.
        Transform warningButton = GameObject.Find("BattleLogButton").transform;
        _buttonNotificationBadge = warningButton.Find("NotificationBadge").gameObject;
        _buttonNotificationBadgeText = warningButton.Find("NotificationText").GetComponent<TextMeshProUGUI>();

        // Removed again in OnDestroy. The handler recounts the badge whenever the village scene is
        // loaded.
        SceneManager.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;       
    }

    #region overlap
    /// <summary>
    /// Runs when the dialog is shown. It grays the previously open tab and sets _lastTab to SIZE so
    /// that updateLeftData cannot return early, then always opens the defense tab.
    /// </summary>
    public override void updateData()
    {
        base.updateData();
        if (_currentCanvas != null) _currentCanvas.ignoreParentGroups = true;
        if (_tabsImagesByType.ContainsKey(_lastTab)) _tabsImagesByType[_lastTab].color = Color.gray;
        _lastTab = EBattleLogTab.SIZE;
        clickInDefenseTab();
        // Cleared after the tab is opened, so each showing allows one new view click.
        _alreadyClickInView = false;
    }
    #endregion

    /// <summary>
    /// Only update left containt data.
    /// </summary>
    /// <param name="eBattleLogTab"></param>
	private void updateLeftData(EBattleLogTab eBattleLogTab) 
	{
        // Clicking the tab that is already open does nothing. This is why updateData resets
        // _lastTab first.
        if (_lastTab == eBattleLogTab) return;

        if (_tabsImagesByType.ContainsKey(_lastTab)) _tabsImagesByType[_lastTab].color = Color.gray;
        _lastTab = eBattleLogTab;
        if (_tabsImagesByType.ContainsKey(_lastTab)) _tabsImagesByType[_lastTab].color = Color.white;
        
        resetState();
        // Stays null for any value other than ATTACK or DEFENSE, which falls into the no-data
        // branch.
        IList<IShortReplayLog> logs = null;
        switch (eBattleLogTab)
        {
            case EBattleLogTab.ATTACK:
                logs = DataPersistent.Instance.getMainPlayer().getReplaySys().getAttackReplaysLog();
                break;
            case EBattleLogTab.DEFENSE:
                logs = DataPersistent.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
                break;
        }

        if (logs != null && logs.Count > 0)
        {
            _noDataLeft.SetActive(false);
            generateList(eBattleLogTab, logs);
            // Selects element 0 automatically, so the right pane is filled whenever the list has
            // data.
            clickInReplayElement(_allBattleLog[eBattleLogTab][0]);
        }
        else
        {
            _noDataLeft.SetActive(true);
        }
	}

    private void generateList(EBattleLogTab tab, IList<IShortReplayLog> list)
    {
        UIList targetList = _tabsByType[tab];
        _currentList = targetList.transform.parent.gameObject;
        _currentList.SetActive(true);
        _currentCanvas = _currentList.GetComponentInParent<CanvasGroup>();
        // A value of 1 scrolls the list to its top.
        targetList.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1;
        // If the count matches the last build, the existing elements are kept and only their time
        // text is refreshed. For example, 5 cached elements and 5 logs cause no rebuild.
        if (_allBattleLog.ContainsKey(tab) && _allBattleLog[tab].Count == list.Count)
        {
            updateAllTimes(tab);
            return;
        }
        // The loop runs backwards because SetParent(null) removes the child and shifts later
        // indices. Detaching also takes the object out of the layout at once, while Destroy only
        // takes effect at the end of the frame.
        for (int c = targetList.transform.childCount - 1; c >= 0; c--)
        {
            Transform child = targetList.transform.GetChild(c);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
        if (_allBattleLog.ContainsKey(tab)) _allBattleLog[tab].Clear();
        // Walks the logs from last to first, so the last log becomes the first child and index 0
        // in _allBattleLog.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            generateElement(tab, targetList.transform, list[i]);
        }
        targetList.transform.parent.gameObject.SetActive(true);
        targetList.Reposition(false);
        targetList.resize(0, 0);
    }

    private void generateElement(EBattleLogTab tab, Transform parent, IShortReplayLog log)
    {
        // init must come before updateData, because init looks up the widgets that updateData
        // writes to.
        GUIBattleLogElement battleLogElement = Instantiate(_battleLogElemntPrefab);
        battleLogElement.init(this);
        battleLogElement.updateData(log);
        battleLogElement.transform.SetParent(parent);
        // Scale is reset after parenting because SetParent keeps the world scale, which could
        // leave the row scaled by the list's transform.
        battleLogElement.transform.localScale = Vector3.one;
        if (!_allBattleLog.ContainsKey(tab))
        {
            _allBattleLog.Add(tab, new List<GUIBattleLogElement>());
        }
        _allBattleLog[tab].Add(battleLogElement);
    }

    /// <summary>
    /// Only update rigth containt data.
    /// </summary>
    /// <param name="log"></param>
	public void updateRightData(IShortReplayLog log)
	{
        // Show the right containt info.
        _noDataRight.SetActive(false);
        // Called by clickInReplayElement with the selected element's log. It rebuilds every
        // right-pane widget from that single log.
        _dataRight.SetActive(true);

        ClanInfo clanInfo = null;

        // Player type.
        // Set information UI.
        int score = 0;
        // Shows the other side of the battle: the attacker on a defense log, the defender on an
        // attack log.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
            _levelAmount.text = log.getAttackerLevel().ToString();
            score = log.getAttackerHonor();
            clanInfo = log.getAtkClanInfo();
        }
        else
        {
            _playerName.text = log.getDefenderName();
            _levelAmount.text = log.getDefenderLevel().ToString();
            score = log.getDefenderHonor();
            clanInfo = log.getDefClanInfo();
        }

        //Update Bagge by using exporName
        HonorModel honor = HonorModel.getHonorModel (score);
        _levelBagde.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite (honor.LevelBadgeExportName);
        _levelBagde.SetNativeSize ();
        if(! string.IsNullOrEmpty(honor.TitleText))
        {
            _playerTittle.text = TextModel.findByNameAndReplaceLbs (honor.TitleText);
            // Model color parts are divided by 255 to fit Color's 0 to 1 range, so 255, 128, 0
            // becomes 1, about 0.502, 0.
            _playerTittle.color = new Color (honor.RedColor/255f, honor.GreenColor/255f,honor.BlueColor/255f);
        }
        else
        {
            _playerTittle.text = string.Empty;
        }

        _clanBadge.setUp(clanInfo);

        // Show stars.
        float f1 = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue;
        float f2 = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).FloatValue;

        _stars[0].gameObject.SetActive(false);
        _stars[1].gameObject.SetActive(false);
        _stars[2].gameObject.SetActive(false);
        if (log.getBattlePercentage() >= f1)
            _stars[0].gameObject.SetActive(true);
        if (log.getBattlePercentage() >= f2)
            _stars[1].gameObject.SetActive(true);
        if (log.getBattlePercentage() >= 1.0f)
            _stars[2].gameObject.SetActive(true);
        // Scaled to percent, so 0.75 is shown as "75%".
        _damage.text = (log.getBattlePercentage() * 100.0f).ToString() + "%";

        // Show resources.
        _goldAmount.text = log.getGold().ToString();
        _foodAmount.text = log.getFood().ToString();
        // The stone amount and its icon are hidden for a zero or negative amount.
        if (log.getStones() <=0)
        {
            _stoneAmount.gameObject.SetActive(false);
            // The stone icon is a sibling named "Stone" under the same parent as the amount text.
            _stoneAmount.transform.parent.Find("Stone").gameObject.SetActive(false);
        }
        else
        {
            _stoneAmount.gameObject.SetActive(true);
            _stoneAmount.transform.parent.Find("Stone").gameObject.SetActive(true);
            _stoneAmount.text = log.getStones().ToString();
        }

        int acBonus = 0;
        int aftFinalValue, dftFinalValue;
        // Both final crown values are returned. The shown change is the attacker's on an attack
        // log and the defender's on a defense log, each final value minus that side's recorded
        // crowns.
        log.getCrownsAfterBattle(out aftFinalValue, out dftFinalValue);

        if (log.isAttackReplay())
        {
            acBonus = aftFinalValue - log.getAttackerCrowns();
        }
        else
        {
            acBonus = dftFinalValue - log.getDefenderCrowns();
        }

        // Zero and positive values get an explicit plus sign, so 12 becomes "+12" while -7 stays
        // "-7".
        _crownAmount.text = (acBonus >= 0 ? "+" : string.Empty)  + acBonus.ToString();

        // Show units and spells.
        foreach (GameObject go in _toDelete)
        {
            go.transform.SetParent(null);
            Destroy(go);
        }

        _toDelete.Clear();
        GUIBattleLogUnitUsed unit = null;
        foreach (AttackItem item in log.getAttackItems())
        {
            TID id = item.getAttackItemTID();
            // Spells are always added, with count 0. Units and squads are added only if they
            // spawned at least once, and any other item type is skipped.
            if (id == TID.TID_ATTACK_ITEM_SPELL)
            {
                unit = Instantiate(_battleLogUnitPrefab);
                unit.init(id, item.getCommonModel(), 0);
                unit.transform.SetParent(_spellList.transform);
                unit.transform.localScale = Vector3.one;
                _toDelete.Add(unit.gameObject);
            }
            else if (item.getSpawnCount() > 0)
            {
                if (id == TID.TID_ATTACK_ITEM_UNIT || id == TID.TID_ATTACK_ITEM_SQUAD)
                {
                    unit = Instantiate(_battleLogUnitPrefab);
                    unit.init(id, item.getCommonModel(), item.getSpawnCount());
                    unit.transform.SetParent(_unitList.transform);
                    unit.transform.localScale = Vector3.one;
                    _toDelete.Add(unit.gameObject);
                }
            }
        }
        _spellList.Reposition(true);
        _unitList.Reposition(true);
    }

    /// <summary>
    /// Refreshes only the time text of the cached elements in a tab, without rebuilding them.
    /// </summary>
    private void updateAllTimes(EBattleLogTab tab)
    {
        for (int i = _allBattleLog[tab].Count - 1; i >= 0; i--)
        {
            _allBattleLog[tab][i].updateTimeAgo();
        }
    }

    public override void hide()
    {
        // Undoes the ignoreParentGroups setting made in updateData before hiding.
        if (_currentCanvas != null) _currentCanvas.ignoreParentGroups = false;
        _GUIManager.hideDialog();
		base.hide();
	}

    /// <summary>
    /// Hides the current list, returns the right pane to its no-data state and clears the
    /// selection. The cached elements are kept.
    /// </summary>
    private void resetState()
    {
        if (_currentList != null)
        {
            _currentList.SetActive(false);
        }

        if (_dataRight.activeSelf)
        {
            _dataRight.SetActive(false);
            _noDataRight.SetActive(true);
        }

        if (_lastSelected != null)
        {
            _lastSelected.setSelected(false);
            _lastSelected = null;
        }
    }

    #region click_events
    /// <summary>
    /// This click event come from <see cref="GUIBattleLogElement"/>.
    /// </summary>
    /// <param name="log">Log from this replay.</param>
    public void clickInReplayElement(GUIBattleLogElement log)
    {
        // Clicking the element that is already selected does nothing. Otherwise the old one is
        // deselected before the right pane is rebuilt.
        if (_lastSelected != null)
        {
            if (_lastSelected == log)
                return;
            _lastSelected.setSelected(false);
        }
        updateRightData(log.getLog());
        _lastSelected = log;
        _lastSelected.setSelected(true);
    }

	public void clickInAttackTab() 
	{
        updateLeftData(EBattleLogTab.ATTACK);
	}

	public void clickInDefenseTab() 
	{
        // Runs before checkNotificationBadge so the recount sees the updated replay states. The
        // badge counts only Alert and NotSeen defense logs.
        DataPersistent.Instance.getMainPlayer().getReplaySys().setAllReplaysState(ReplayLog.State.NotSeen, ReplayLog.State.Seen);
        checkNotificationBadge();
        updateLeftData(EBattleLogTab.DEFENSE);
	}

    public void clickViewReplay()
    {
        if (!_alreadyClickInView)
        {
            // Needs a selected element. The dialog hides right after the request is made.
            DataPersistent.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(_lastSelected.getLog().getReplayID());
            _alreadyClickInView = true;
            hide();
        }
    }

    /// <summary>
    /// Moves to the opponent of the selected log: the defender for an attack log, the attacker
    /// otherwise. The dialog hides only once the move succeeds.
    /// </summary>
    public void clickInViewInBigMap()
    {
        string playerId = string.Empty;
        if (_lastSelected.getLog().isAttackReplay())
        {
            playerId = _lastSelected.getLog().getDefenderID();
        }
        else
        {
            playerId = _lastSelected.getLog().getAttackerID();
        }
        playerId.idToCellThenMove(onSuccessfulMoveTo);
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        hide();
    }

    public void clickShare()
    {
        Debug.Log("clickShare");
    }
    #endregion

    /// <summary>
    /// Destroys the attack list's rows and forgets every cached element. The defense list's rows
    /// stay, but generateList destroys them on its next build because that tab's cache entry is
    /// gone.
    /// </summary>
    void OnDisable()
	{
        base.OnDisable();
        // Guards against Awake not having filled the dictionaries yet.
        if ( _tabsByType == null )
             return;

        UIList list;
        _tabsByType.TryGetValue(EBattleLogTab.ATTACK, out list);
        if (list != null)
        {
            // Clear list.
            foreach (Transform child in list.transform)
            {
                Destroy(child.gameObject);
            }
            _allBattleLog.Clear();
        }
	}

    /// <summary>
    /// Counts defense logs in the Alert or NotSeen state and shows that count on the
    /// BattleLogButton badge, hiding the badge and its text at zero. For example, the states Alert,
    /// Seen, NotSeen show "2".
    /// </summary>
    private void checkNotificationBadge()
    {
        int amountNotificationBadges = 0;

        IList<IShortReplayLog> logs = null;
        logs = DataPersistent.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
        for (int i = 0; i < logs.Count; i++)
        {
            if (logs[i].getState() == ReplayLog.State.Alert || logs[i].getState() == ReplayLog.State.NotSeen)
            {
                amountNotificationBadges += 1;
            }
        }

        if (amountNotificationBadges > 0)
        {
            if (!_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(true);
            }

            if (!_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(true);
            }
            _buttonNotificationBadgeText.text = amountNotificationBadges.ToString();
        }
        else
        {
            if (_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(false);
            }

            if (_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(false);
            }
        }
    }

    private void handleOnBattleMapSceneWasLoaded()
    {
        // Refreshes the badge only when the loaded scene is the village.
        if (SceneManager.Instance.isVillage())
        {
            checkNotificationBadge();
        }
    }

    protected void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) return;
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;
    }
}
