/*
 * Drives the battle-scene HUD. Awake caches child widgets by path, initializes the counters
 * against the battle map's attack manager, hides the attacking HUD and subscribes to the scene
 * manager's battle-map-loaded event. When that event fires, the handler sets button visibility for
 * scout or battle mode, fills in the defender's name, honor badge, title and clan badge, and
 * subscribes to the battle controller's star, percentage, time, start and end events. Starting the
 * battle swaps the pre-battle texts for the attacking HUD, and ending it schedules the end dialog,
 * shown after a promotion dialog when one applies. The end dialog and the unit buttons manager
 * arrive through setters and must be set before openEndDialog runs.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using BaseGUI = GUIElement;
using StarsCounter = EndDialogDamage;

public class AttackGUIManager : Singleton<AttackGUIManager>
{
	public CloudsController _clouds;
	/// <summary>
	/// Assigned only through setUnitButtonsManagers; openEndDialog and hideButtonManagers
	/// dereference it without a null check.
	/// </summary>
	protected UnitsButtonsManager _buttonManagers;
	/// <summary>
	/// Filled by EndDialog.Awake through setEndDialog; openEndDialog and
	/// openEndDialogAfterPromotion use it.
	/// </summary>
	protected EndDialog _endDialog;
	/// <summary>
	/// Found under "StarCounter" and initialized in Awake; setStarCounter can replace it later.
	/// </summary>
	protected StarsCounter _starCounter;
	protected TimeCounter _timeCounter;

	/// <summary>
	/// The "AttackingHUD" child: Awake hides it, and changeToAttackingMode shows it again when the
	/// battle starts.
	/// </summary>
	protected GameObject _attackingObjects;
	

	/// <summary>
	/// Awake overwrites these four defender widgets from fixed paths under HUD/Texts/Defender, so
	/// any values assigned in the inspector are replaced.
	/// </summary>
	public GUIStandardText _playerNameText;
	public GUIStandardText _playerLevelText;
	public Image _playerLevelBadge;
	public TextMeshProUGUI _playerTittle;
	public GUIClanBadge _playerClanBadge;
	public GUIStandardText _treasureAmountText;

	/// <summary>
	/// Stored by init and reused by unRegister, so the same controller's events are removed that
	/// were added.
	/// </summary>
	protected BattleManager attackManager;

    /// <summary>
    /// The order matters: the time counter is fetched before AttackingHUD is deactivated, because
    /// GetComponentInChildren without includeInactive skips inactive objects.
    /// </summary>
    private void Awake ()
	{
		_attackingObjects = transform.Find("AttackingHUD").gameObject;
		_timeCounter = _attackingObjects.GetComponentInChildren<TimeCounter> ();
		_timeCounter.init();
		_starCounter = transform.Search<StarsCounter>("StarCounter");
		_starCounter.init();
        _attackingObjects.SetActive(false);

        _playerNameText = transform.Find("HUD/Texts/Defender/NamePlayerText").GetComponent<GUIStandardText>();
		_playerLevelText = transform.Find("HUD/Texts/Defender/LevelPlayerText").GetComponent<GUIStandardText>();
		_playerLevelBadge = transform.Find("HUD/Texts/Defender/LevelPlayerText/Background").GetComponent<Image>();
		_playerTittle = transform.Find("HUD/Texts/Defender/PlayerTitle").GetComponent<TextMeshProUGUI>();
		_playerClanBadge = transform.Find("HUD/Texts/Defender/ClanBadge").GetComponent<GUIClanBadge>();

		// Must be assigned before changeToAttackingMode can run, which deactivates it.
		_preBattleTexts =  transform.Find("PreBattle").gameObject;

		// Depends on the BattleMap singleton already holding an attack manager with battle info.
		init(Singleton<BattleMap>.Instance.getAttackManager ());

        // Event subscription to the battle controller waits until the battle-map scene has loaded;
        // only the scene-loaded hook is added here.
        registerBattleMapLoaded();
		// Disabling the component stops Unity's per-frame callbacks only; event handlers and
		// public methods still run.
		enabled = false;
	}

    protected void registerBattleMapLoaded()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;
    }

    /// <summary>
    /// Fills the defender name and level and passes the same attack manager to every counter. Each
    /// counter then decides for itself whether to stay visible.
    /// </summary>
    private void init(BattleManager attackManager)
	{
		//Region GUI
		this.attackManager = attackManager;

		BattleInfo battleInfo = attackManager.getBattleController ().getBattleInfo ();

		_playerNameText.setText (battleInfo.getName ());
		_playerLevelText.setText (battleInfo.getLevel ().ToString());

		// Pre-increment hands the three treasure slots the indices 0, 1 and 2. A slot whose index
		// has no matching chest deactivates itself.
		int treasureOffset = 0;
        transform.Find("HUD/Counters/LeftGroup/TreasureCounter01").GetComponent<BattleTreasureCounter>().init(attackManager, treasureOffset);
        transform.Find("HUD/Counters/LeftGroup/TreasureCounter02").GetComponent<BattleTreasureCounter>().init(attackManager, ++treasureOffset);
        transform.Find("HUD/Counters/LeftGroup/TreasureCounter03").GetComponent<BattleTreasureCounter>().init(attackManager, ++treasureOffset);

		// All resource counters get the same call; each one filters by its own _resource setting.
		transform.Find("HUD/Counters/LeftGroup/GoldCounter").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);
		transform.Find("HUD/Counters/LeftGroup/FoodCounter").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);
		transform.Find("HUD/Counters/LeftGroup/StoneCounter").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);
        transform.Find("HUD/Counters/LeftGroup/CrownCounter").gameObject.GetComponent<BattleCrownCounter>().init(attackManager);

        transform.Find("HUD/Counters/RightGroup/GoldCounterEnemy").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);
		transform.Find("HUD/Counters/RightGroup/FoodCounterEnemy").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);
		transform.Find("HUD/Counters/RightGroup/StoneCounterEnemy").gameObject.GetComponent<BattleResourceCounter> ().init(attackManager);


	}

	/// <summary>
	/// The compiler matches updateStarsCounter to the overload whose parameters fit
	/// OnCurStarsChanged's delegate type.
	/// </summary>
	protected void register(BattleManager attackManager){
		//Register GUI
		attackManager.getBattleController ().OnCurStarsChanged += updateStarsCounter;
		attackManager.getBattleController ().OnCurPercentageDestroyedChanged += updatePercentageDestroyed;
		attackManager.getBattleController ().OnTimeChanged += updateTime;
		attackManager.getBattleController ().OnPostEndBattle += endBattle;
		attackManager.getBattleController ().OnStartBattle += startBattle;

	}

	/// <summary>
	/// Removing a handler that is not subscribed does nothing in C# events, so calling this from
	/// goHome or returnMap and again from OnDestroy is harmless.
	/// </summary>
	protected void unRegister(BattleManager attackManager){
		//UnRegister GUI
		attackManager.getBattleController ().OnCurStarsChanged -= updateStarsCounter;
		attackManager.getBattleController ().OnCurPercentageDestroyedChanged -= updatePercentageDestroyed;
		attackManager.getBattleController ().OnTimeChanged -= updateTime;
		attackManager.getBattleController ().OnPostEndBattle -= endBattle;
		attackManager.getBattleController ().OnStartBattle -= startBattle;

	}

	public void OnDestroy(){
		// Skipped during a reload or an application quit, when the singletons read below may
		// already be torn down.
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) return;
		this.unRegister (this.attackManager);

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
    }

    public void updateStarsCounter(int stars, float currentDestroyed){
		_starCounter.updateData (stars, currentDestroyed);
	}

	/// <summary>
	/// The inc argument is ignored; only the star total is shown.
	/// </summary>
	public void updateStarsCounter(int stars, int inc){
		_starCounter.updateStars (stars);
	}

	public void updatePercentageDestroyed(float currentDestroyed){
		_starCounter.updatePercentageDestroyed (currentDestroyed);
	}

	/// <summary>
	/// Finds each group by name on every call, then hides the HUD, attacking HUD, unit buttons and
	/// pre-battle texts.
	/// </summary>
	private void disableAllGUI(){
        transform.Find("AttackingHUD").gameObject.SetActive(false);
        transform.Find("HUD").gameObject.SetActive(false);
        transform.Find("UnitsButtonsManager").gameObject.SetActive(false);
        transform.Find("PreBattle").gameObject.SetActive(false);
    }

    /// <summary>
    /// Reached from EndBattleButton once the player confirms.
    /// </summary>
    public void clickInEndBattleHUD(){
		attackManager.getBattleController ().endTheBattle ();
	}

	private void endBattle(){
		// The end dialog is not opened at once; the global time planner schedules openEndDialog
		// with a 1f time value under a fresh id.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 1f, new InvokeTimeFinish(openEndDialog), 1);
	}

	public void clickMapButtonHUD(){
		ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
		// Stores the target cell before loading, so the big map opens at that cell.
		Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(Singleton<BigMap>.Instance.getNodeCellToGoTo());
		Singleton<SceneManager>.Instance.loadHomeThenBigMapScene();
	}
		

	public void openEndDialog(){

		// Hides every HUD group and the unit buttons before any dialog appears.
		this.disableAllGUI();
		_buttonManagers.hide ();

		// A pending league promotion is shown first, and the end dialog waits for its OK press.
		if(Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague()){
			BaseGUI promotionDialogGO = Singleton<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog");
			GUIPromotionDialog  promotionDialog = promotionDialogGO.GetComponent<GUIPromotionDialog>();
			// This handler removes itself in openEndDialogAfterPromotion, so a later OK press on
			// the shared dialog does not reopen the end dialog.
			promotionDialog.onPressOk+=openEndDialogAfterPromotion;

			Singleton<BothGUIManager>.Instance.showOtherGUIByName("PromotionDialog", true);
		}else{
			_endDialog.updateData();
			_endDialog.show (true);
		}
	}


	private void openEndDialogAfterPromotion(){
		BaseGUI promotionDialogGO = Singleton<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog");
		GUIPromotionDialog  promotionDialog = promotionDialogGO.GetComponent<GUIPromotionDialog>();
		// Unsubscribes before showing the end dialog, so the chain fires once per promotion.
		promotionDialog.onPressOk-=openEndDialogAfterPromotion;
		_endDialog.updateData();
		_endDialog.show (true);
	}

	/// <summary>
	/// Unsubscribes from the battle controller and the scene event before loading, so handlers do
	/// not fire on a GUI that is being left. The same steps appear in returnMap.
	/// </summary>
	public virtual void goHome(){
		this.unRegister (this.attackManager);

	    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
		Singleton<SceneManager>.Instance.loadMainPlayerGameState ();
	}

	public void returnMap(){
		this.unRegister (this.attackManager);

	    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
		Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(Singleton<BigMap>.Instance.getNodeCellToGoTo());
		Singleton<SceneManager>.Instance.loadHomeThenBigMapScene ();
	}

	public void hideButtonManagers(){
		_buttonManagers.hide ();
	}

	protected GameObject _preBattleTexts;

    void changeToAttackingMode(){
		// The attacking HUD is shown only when no object named TutorialDirector exists; the
		// pre-battle texts are hidden in every case.
		GameObject tutorialDirector = GameObject.Find ("TutorialDirector");
		if(tutorialDirector == null){
			_attackingObjects.SetActive (true);
		}
		_preBattleTexts.SetActive (false);
	}

	public void startBattle(){
		this.changeToAttackingMode ();
	}

	public void updateTime(int elapsedTime){
		_timeCounter.updateTime(elapsedTime);
	}

	public void setEndDialog(EndDialog endDialog){
		_endDialog = endDialog;
	}

	public void setUnitButtonsManagers(UnitsButtonsManager buttonsManagers){
		_buttonManagers = buttonsManagers;
	}

	public UnitsButtonsManager getUnitButtonsManagers(){
		return _buttonManagers;
	}

	public void setStarCounter(StarsCounter starCounter){
		_starCounter = starCounter;
	}

	public void setTimeCounter(TimeCounter timeCounter){
		_timeCounter = timeCounter;
	}

	public void setPlayerName(String playerName){
		_playerNameText.setText (playerName);
	}

	public void setPlayerLevel(String level){
		_playerLevelText.setText (level);
	}

	public void clickInFindAnotherUser(){
	}

    /// <summary>
    /// Runs when the battle-map scene loads. It sets the visibility of the mode-specific buttons
    /// and panels, fills in the defender's details in scout or battle mode, and then subscribes to
    /// the battle controller's events.
    /// </summary>
    protected virtual void onBattleMapSceneWasLoadedHandler()
    {
        ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
        bool haveSpellsEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();
        bool hasSpellHouse = manaSys.hasSpellHouse();

        bool isScout = Singleton<SceneManager>.Instance.isScout();
        bool isBattle = Singleton<SceneManager>.Instance.isAttackOrReplay();


        // SendArmyButton is set again further down to false, and that later call decides its final
        // visibility.
        transform.Search("SendArmyButton").setVisibleRecursive(isScout);        
        // The mana counter needs a battle with spells equipped; the spells panel needs a battle
        // and a spell house.
        transform.Search("ManaCounter").setVisibleRecursive(isBattle && haveSpellsEquipped);
        transform.Search("Spells").setVisibleRecursive(isBattle && hasSpellHouse);
        transform.Search("MapButton").setVisibleRecursive(isScout);
        transform.Search("StarCounter").setVisibleRecursive(isBattle);
        transform.Search("SendArmyButton").setVisibleRecursive(false);
        transform.Search("EndBattleButton").setVisibleRecursive(isBattle);

        if (isScout || isBattle)
        { 
            BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();

            _playerNameText.setText(battleInfo.getName());

            // The honor score of the battle map's owner picks the honor model that supplies the
            // badge sprite, title and title color.
            int playerScore = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getHonor();
            HonorModel levelHonorModel = HonorModel.getHonorModel(playerScore);
            _playerLevelBadge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(levelHonorModel.LevelBadgeExportName);
            // Resizes the badge image to the new sprite's pixel size.
            _playerLevelBadge.SetNativeSize();

            if (!String.IsNullOrEmpty(levelHonorModel.TitleText))
            {
                _playerTittle.text = TextModel.findByNameAndReplaceLbs(levelHonorModel.TitleText);
                // The model stores color channels from 0 to 255, and dividing by 255f maps them to
                // Unity's 0 to 1 range. For example, a channel of 255 becomes 1.0 and 51 becomes
                // 0.2.
                _playerTittle.color = new Color(levelHonorModel.RedColor / 255f, levelHonorModel.GreenColor / 255f, levelHonorModel.BlueColor / 255f);
            }
            else
            {
                // Clears the title so text from an earlier model does not stay.
                _playerTittle.text = string.Empty;
            }

            _playerClanBadge.setUp(Singleton<DataPersistent>.instance.getOtherPlayer().getClanSys().getClanInfo());
        }

        // Battle controller events are subscribed only here, after the scene has loaded;
        // unRegister removes the same five handlers.
        register(Singleton<BattleMap>.Instance.getAttackManager());

    }
}
