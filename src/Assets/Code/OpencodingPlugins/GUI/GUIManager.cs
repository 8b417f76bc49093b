/*
 * Acts as the central hub for the scene's UI: it builds the GUI object pools, owns the shared
 * building HUD widgets, and keeps a registry of dialogs that other components hand it through the
 * set* and addGUIElement methods. Each show* method follows the same path: hide the building
 * buttons if they are showing, show the element, then set the shared _somePopUpOpen flag, which
 * checkSomePopUpOpen can later recompute from the registry. The entity recorded by showButtons or
 * setEntity is what later resets, re-shows and dialogs act on. Battle map loads mark loading as
 * finished, refresh shop counts and clear village HUD when needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Manage all the GUI atached to scene
public class GUIManager : Singleton<GUIManager>
{
    /// <summary>
    /// initGUIPools overwrites this with a scene lookup, so any inspector value is replaced.
    /// </summary>
    public Transform _poolGUIContainer;

    // Inventory items
    public GameObject _prefabInventoryItem;
    public GameObject _prefabInventoryItemActive;
    public GameObject _prefabRouletteInventoryItem;

    public GameObject _prefabChatMessage;

    [Header("shopPrefabs")]
    public GUIShopBuildingElement       _prefabShopBuildingElemnt;
    public GUIShopResourceElement       _prefabShopResourceElemnt;
    public GUIShopBillingElement        _prefabShopBillingElemnt;
    public GUIShopShieldElement         _prefabShopShieldElemnt;
    public GUIChatPositionButton        _prefabChatPositionButtonElement;
    public CloudsController             _clouds;

    [Header("Share Building GUI")]
    public MoveArrowParent _sharedBuildingArrow;
    public BHUDConstruction _sharedConstructionButtons;
    /// <summary>
    /// These shared HUD arrays work as slot pools: a slot whose getBattleMapEntity() is null counts
    /// as free, and the showShared* methods claim or release slots per entity.
    /// </summary>
    public BHUDUpgradeBarParent[] _sharedUpgradeBar;
    public BHUDRemoveBarParent[] _sharedRemoveBar;
    public BHUDNameParent[] _sharedBHUDNameText;
    public BHUDLevelParent[] _sharedBHUDLevelText;

    /// <summary>
    /// Enum names are used as text: openDialog prefixes "GUI" to build a type name, while
    /// getGUIElementyByName matches them against element names.
    /// </summary>
    public enum Dialogs
    {
        DailyBountyDialog,
        InfoDataDialog,
        UpgradeDataDialog,
        ArmyCampDataDialog,
        HonorPayoutDialog,
        ClanHonorPayoutDialog,
        ClanDialog,
        CreateClanDialog,
        SpellDialog,
    };

    private GUIShop _GUIShop;
	private GUIBuildingButtonsManager _buildingButtons;
	private GUIBuildingDialogManager _dialogs;
	private GUIBattleLogDialog _attackHistory;
    private GUIActiveItemDialog _activeItemDialog;
    private GUIItemDialog _itemDialog;
	private GUIGemsDialog _gemDialog;
	private GUIChapterInfoDialog _chInfoDialog;


	/// <summary>
	/// This is the registry of dialogs and popups; checkSomePopUpOpen, closeAllGUI, openDialog and
	/// getGUIElementyByName all scan it in insertion order, and duplicates are allowed.
	/// </summary>
	private List<GUIElement> _GUIElements;

	/// <summary>
	/// Each show* method sets this to true; it changes otherwise only through setSomePopUpOpen or a
	/// recompute in checkSomePopUpOpen.
	/// </summary>
	private bool _somePopUpOpen;

	private BattleMapGameEntity _currentEntity;

	/// <summary>
	/// Stays false until the first battle map load; hideShop does nothing before then.
	/// </summary>
	bool _finishLoad = false;

	ScenesTransition _transitions;

    /// <summary>
    /// One-shot flag: the next showButtons call records the entity but shows nothing, then clears
    /// the flag.
    /// </summary>
    bool _avoidNextOpenButton = false;

    void Awake()
	{
		// The list is created first because the set* methods add to it; the shared HUD widgets are
		// initialised last.
		_GUIElements = new List<GUIElement>();
		initGUIPools ();
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.finishLoad;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapWasLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += this.onQuestGuySceneWasLoadedHandler;

        initSharedBuildingGUI();
    }

    private void onBuildingsStartLoading()
    {
        foreach (BHUDRemoveBarParent removeBar in getAllSharedRemoveBar())
        {
            removeBar.setupWith(null);
        }
    }

    void onBattleMapWasLoaded()
    {

        // The local is named for the big map but holds isVillage(); the HUD is cleared only in a
        // village scene that is not the cached main player village.
        bool isBigMapScene = Singleton<SceneManager>.Instance.isVillage();
        bool isMainPlayerVillageCached = Singleton<SceneManager>.Instance.isMainPlayerBattleMapSceneCached();
        if ( (isBigMapScene && !isMainPlayerVillageCached))
        {
            this.hideButtons();
            showSharedBuildingMoveArrow(null, false);
            showSharedLevelText(null, false);
            showSharedNameText(null, false);
         
        }
        else
        {
        }
    }

    void onQuestGuySceneWasLoadedHandler()
    {
        
    }

    void initGUIPools()
    {
        // Unity's GameObject.Find returns null when nothing exists at this path, and reading
        // .transform would then throw.
        this._poolGUIContainer = GameObject.Find("BothGUIManager/PoolsContainer").transform;
        PoolSystem.initGUIInventoryItemPrefabPool(this._prefabInventoryItem, this._poolGUIContainer);
        PoolSystem.initGUIInventoryActiveItemPrefabPool(this._prefabInventoryItemActive, this._poolGUIContainer);
        PoolSystem.initGUIRouletteInventoryItemPrefabPool(this._prefabRouletteInventoryItem, this._poolGUIContainer);

        PoolSystem.initGUIChatMessagesPrefabPool(this._prefabChatMessage, this._poolGUIContainer);

        // The shop and chat-button prefabs are stored as components, so their GameObjects are
        // passed to the pools.
        PoolSystem.initGUIShopBuildingPrefabPool(this._prefabShopBuildingElemnt.gameObject, this._poolGUIContainer);
        PoolSystem.initGUIShopResourcePrefabPool(this._prefabShopResourceElemnt.gameObject, this._poolGUIContainer);
        PoolSystem.initGUIShopBillingPrefabPool(this._prefabShopBillingElemnt.gameObject, this._poolGUIContainer);
        PoolSystem.initGUIShopShieldPrefabPool(this._prefabShopShieldElemnt.gameObject, this._poolGUIContainer);
        PoolSystem.initGUIChatPosButtonPrefabPool(this._prefabChatPositionButtonElement.gameObject, this._poolGUIContainer);

    }

    void initSharedBuildingGUI()
    {
        _sharedBuildingArrow.setupWith(null);
        _sharedConstructionButtons.init();
        _sharedConstructionButtons.setupWith(null);
        // Arrays are walked from the last index down, the same order the showShared* searches use;
        // each widget gets init() before setupWith(null).
        for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
        {
            _sharedUpgradeBar[i].init();
            _sharedUpgradeBar[i].setupWith(null);
        }

        for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
        {
            _sharedRemoveBar[i].init();
            _sharedRemoveBar[i].setupWith(null);
        }

        for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
        {
            _sharedBHUDNameText[i].init();
            _sharedBHUDNameText[i].setupWith(null);
        }

        for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
        {
            _sharedBHUDLevelText[i].init();
            _sharedBHUDLevelText[i].setupWith(null);
        }
    }

    /// <summary>
    /// This runs on every battle map load, so shop counts are refreshed each time, not only the
    /// first.
    /// </summary>
    void finishLoad()
	{
		_finishLoad = true;
		this.updateShopData ();
	}

	public bool isSomePopUpOpen()
	{
		return _somePopUpOpen;
	}

	public void setSomePopUpOpen(bool open)
	{
		_somePopUpOpen = open;
	}
    
	/// <summary>
	/// Recomputes the flag from scratch: it starts false and becomes true on the first visible
	/// registered element other than exclude, stopping there. The BothGUIManager confirmation
	/// dialog is consulted only when no registered element is visible, again skipping exclude, so a
	/// caller can ignore an element that still reports visible.
	/// </summary>
	public void checkSomePopUpOpen(GUIElement exclude = null)
	{
		_somePopUpOpen = false;
		foreach(GUIElement element in _GUIElements)
		{
			if (exclude == element)
			{
				continue;
			}
			if(element.isVisible())
			{
				_somePopUpOpen = true;
				return;
			}
		}
		if (Singleton<BothGUIManager>.Instance != null)
		{
			GUIElement confirmationDialog = Singleton<BothGUIManager>.Instance.getConfirmationDialog ();
			if(exclude != confirmationDialog) {
				_somePopUpOpen |= confirmationDialog.isVisible ();
			}
		}
	}

	/// <summary>
	/// Hides every visible registered element, but leaves _somePopUpOpen as it was.
	/// </summary>
	public void closeAllGUI()
	{
		foreach(GUIElement gui in _GUIElements)
		{
			if(gui.isVisible())
			{
				gui.hide ();
			}
		}
	}
		
	/// <summary>
	/// An empty categoryToOpen shows the shop as it is; otherwise clickInShopButton opens that
	/// category. The popup flag is set only when a shop is registered, but the battle map selection
	/// is turned off either way.
	/// </summary>
	public void showShop(string categoryToOpen = "")
	{
		if (_buildingButtons != null)
		{
			if (_buildingButtons.isShowingButtons ())
			{
				_buildingButtons.hideButtons (false);
			}
		}

		if (_GUIShop != null)
		{
			if(!string.IsNullOrEmpty(categoryToOpen))
			{
				_GUIShop.clickInShopButton(categoryToOpen);
			}
			else
			{
				_GUIShop.show (true);
			}
			_somePopUpOpen = true;
		}

		// Looked up by name on each call; when the object exists, its entity selection is switched
		// off so nothing stays selected while the shop is open.
		GameObject touchOnBattleMapEntity = GameObject.Find ("TouchOnBattleMapEntity");
		if (touchOnBattleMapEntity != null)
		{
			touchOnBattleMapEntity.GetComponent<TouchOnBattleMapEntity> ().setBattleMapEntitySelection (false);
		}
	}

    public void hideShop()
    {
        // Calls before the first battle map load are ignored; after that, the building buttons are
        // refreshed if they are still showing.
        if (!_finishLoad)
            return;

        checkShowButtons();
    }

	public void updateShopData()
	{
        // Skips the shop refresh while the main base level is zero or less; if no BuildingManager
        // exists, the check passes and the shop still updates.
        if (Singleton<BuildingManager>.Instance != null
            && Singleton<BuildingManager>.Instance.getMainBaseLevel() <= 0)
        {
            return;
        }

        if (_GUIShop != null)
		{
			_GUIShop.updateNumberBuildingNotBuilt ();
		}
	}

    public void setEntity(BattleMapGameEntity entity)
    {
        this._currentEntity = entity;
    }

    // BuildingButtons
	public void showButtons(BattleMapGameEntity entity, bool force = false)
	{
        // The entity is stored before the one-shot check, so a suppressed call still changes what
        // resetButtons and checkShowButtons use later.
        this._currentEntity = entity;

        if (_avoidNextOpenButton)
        {
            _avoidNextOpenButton = false;
            return;
        }

		if (_buildingButtons != null)
		{
			_buildingButtons.showButtons (entity, force);
		}
	}
		
	public void hideButtons()
	{
		if (_buildingButtons != null && _buildingButtons.isShowingButtons ())
		{
			_buildingButtons.hideButtons (true);
		}
	}

	public void resetButtons(bool force = false)
	{
		this.hideButtons ();

        // Clears a pending skip just for this re-show, then restores it so the next outside
        // showButtons call is still skipped. Without the save and restore, the reset would either
        // be swallowed or use up the skip.
        bool isAvoidedNextOpenButton = _avoidNextOpenButton;
        _avoidNextOpenButton = false;
		this.showButtons (_currentEntity, force);
        _avoidNextOpenButton = isAvoidedNextOpenButton;
    }

	public void checkShowButtons()
	{
		// Requires setGUIBuildingButtons to have run first; it re-shows the buttons for the
		// current entity only if they are already showing.
		if(_buildingButtons.isShowingButtons())
		{
			_buildingButtons.showButtons (_currentEntity);
		}
	}

    public void handleFinishAnyProduction(int buildingID, Productions.Production production)
    {
        // Refreshes only when the buttons are showing and the finished production belongs to the
        // selected entity.
        if (_buildingButtons.isShowingButtons() && this._currentEntity.getID() == buildingID)
            this.resetButtons();
    }

    /// <summary>
    /// Returns false only when a dialog manager exists and refuses the button; with no manager
    /// registered, it still returns true.
    /// </summary>
    public bool showBuildingDialog(GUIBuildingButton button)
	{
		if (_dialogs != null)
		{
            if (_dialogs.showDialog(button, _currentEntity))
            {
                if (_buildingButtons.isShowingButtons())
                {
                    _buildingButtons.hideButtons(false);
                }
                _somePopUpOpen = true;
            }
            else
                return false;                       
		}

        return true;
	}

	public void hideDialog()
	{
		// Re-shows the building buttons after a dialog closes, but only if they count as showing
		// and the popup flag is not set.
		if(_buildingButtons != null && _buildingButtons.isShowingButtons())
		{
			if (!this.isSomePopUpOpen ())
			{
				this.showButtons (_currentEntity);
			}
		}
	}

	// AttackHistory
	public void showAttackHistory()
	{
		if (_attackHistory != null)
		{
			if (_buildingButtons.isShowingButtons ())
			{
				_buildingButtons.hideButtons (false);
			}

			_attackHistory.show (true);
			_somePopUpOpen = true;
		}
	}

    // Item
    public void showItemDialog()
    {
        if (_itemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }

            _itemDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    // Item Active
    public void showActiveItemDialog()
    {
        if (_activeItemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }

            _activeItemDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    public void showQuestDialog()
    {
        if (_chInfoDialog != null)
        {
            _chInfoDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    public void openDialog(Dialogs dialog, ICommonModel commonModel = null)
    {
        openDialog(dialog.ToString(), commonModel);
    }

    public void openDialog(string typeStr)
    {
        openDialog(typeStr, null);
    }

    /// <summary>
    /// Builds a type name by prefixing "GUI" unless the text already contains it, so
    /// Dialogs.SpellDialog becomes "GUISpellDialog". Type.GetType with an unqualified name searches
    /// only the calling assembly and mscorlib, and an unknown name just logs and returns. The first
    /// registered element whose runtime type equals that type exactly is shown; subclasses do not
    /// match.
    /// </summary>
    public void openDialog(string typeStr, ICommonModel commonModel)
    {
        if (!typeStr.Contains("GUI"))
            typeStr = "GUI" + typeStr;

        Type type = Type.GetType(typeStr);
        if (type == null)
        {
            Debug.Log("Dialog Type: " + typeStr + ", not found");
            return;
        }

        GUIElement dialogToOpen = null;
        for (var i = 0; dialogToOpen == null && i < _GUIElements.Count; i++)
        {
            if (_GUIElements[i].GetType() == type)
                dialogToOpen = _GUIElements[i];
        }

        if (dialogToOpen != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            // Only GUIInfoDataDialog receives the model; for other dialogs commonModel is not
            // used.
            if (dialogToOpen is GUIInfoDataDialog)
                (dialogToOpen as GUIInfoDataDialog).setCommonModel(commonModel);
            dialogToOpen.show(true);
            _somePopUpOpen = true;
        }
    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo info)
    {
        // The popup flag is set before the dialog is shown; when no confirmation dialog exists,
        // only a log line is written.
        if (Singleton<BothGUIManager>.instance.getConfirmationDialog() != null)
        {
            _somePopUpOpen = true;

            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }

            Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
        else
        {
            Debug.Log("confirmation dialog disable");
        }
    }

    public void showGemDialog() {
        if (_gemDialog != null) {
            if (_buildingButtons.isShowingButtons()) {
                _buildingButtons.hideButtons(false);
            }

            _gemDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    #region Buttons

    /// <summary>
    /// Ignored during a scene load. The big map is steered to the player's village cell and its
    /// selection there cleared, camera following stops, and a running tutorial is told the big map
    /// is finished, all before the main player's state is loaded.
    /// </summary>
    public void clickInHomekbutton()
	{
		if(Singleton<SceneManager>.Instance.isLoadingScene())
			return;
        
		// Moving the Big Map to the Village Position
		Point village = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

		Singleton<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(village);

		Singleton<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(village);
		
		Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();

        if (Singleton<GameInfo>.Instance.playingTutorial)
        {
            GameObject tutorialDirector = GameObject.Find("TutorialDirector");
            if (tutorialDirector != null)
                tutorialDirector.GetComponent<TutorialDirector>().onFinishBigMap();
        }

		Singleton<SceneManager>.Instance.loadMainPlayerGameState();
	}

    public void clickInAttackbutton()
	{
    }

    public void clickInMapButton()
    {
		// Moving to BigMap
        if (Singleton<SceneManager>.instance.isLoadingScene()) 
            return;

		// Deselect building
		GameObject touchOnBattleMapEntity = GameObject.Find ("TouchOnBattleMapEntity");
		if(touchOnBattleMapEntity != null)
		{
			touchOnBattleMapEntity.GetComponent<TouchOnBattleMapEntity>().unselectAll();
			Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
		}

        Point currentCell = Singleton<BigMap>.Instance.getNodeCellToGoTo();
        Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(currentCell);

        Singleton<SceneManager>.Instance.loadBigMapScene();
    }

    public void onQuestLogHandler()
    {
    }

	public void clickInGoToVillage()
	{
		if (Singleton<SceneManager>.instance.isLoadingScene())
			return;

		Point ownerCell = Singleton<DataPersistent> .Instance.getMainPlayer().getPlayerInfo().getMapCell();

		// Converts the camera position to a big map grid cell; if that is not the village cell,
		// the map moves there and clears its selection, otherwise the village node is selected.
		Point center = CSTransform.getPosition(Camera.main.transform).worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);

		if (center != ownerCell)
		{
			Singleton<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(ownerCell);

			BigMapExtensions.moveToCell(ownerCell);
		}
		else
		{
			Singleton<TouchController>.Instance.getTouchOnBigMap().selectNodeAt(ownerCell);
		}
	}

    public void clickInQuestButton()
    {
        Point ownerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

        // Uses the quest cell closest to the player's village. From the village, the camera target
        // and selection are queued for when the big map loads; on the big map, the camera moves at
        // once.
        ownerCell = QuestGuy.getClossestCellTo(ownerCell);
        if (Singleton<SceneManager>.Instance.isVillage())
        {
            Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens(ownerCell);
            Singleton<TouchController>.Instance.getTouchOnBigMap().selectNodeWhenLoads(ownerCell);
            Singleton<SceneManager>.Instance.loadBigMapScene();
        }
        else
        {
            Singleton<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(ownerCell);
            BigMapExtensions.moveToCell(ownerCell);
        }
    }
    #endregion

    #region GUI_Elements

    /// <summary>
    /// Registers the shop in the popup registry and refreshes its counts immediately; calling this
    /// twice adds the shop twice.
    /// </summary>
    public void setGUIShop(GUIShop shop)
    {
		_GUIShop = shop;
		this._GUIElements.Add (_GUIShop);
        updateShopData();
    }

    /// <summary>
    /// Building buttons are kept out of the registry, so they never count as an open popup and
    /// closeAllGUI does not hide them.
    /// </summary>
    public void setGUIBuildingButtons(GUIBuildingButtonsManager buildingButtons)
    {
		_buildingButtons = buildingButtons;
    }

	public void setGUIDialogManager(GUIBuildingDialogManager dialogManager)
	{
		_dialogs = dialogManager;
		// Every dialog the manager reports is added at once, in the order the manager returns
		// them.
		this._GUIElements.AddRange (_dialogs.getAllDialogs ().ToArray ());
	}

	public void setAttackHistory(GUIBattleLogDialog attackHistory)
	{
		_attackHistory = attackHistory;
		this._GUIElements.Add (_attackHistory);
	}

	public void setItemDialog(GUIItemDialog itemDialog)
	{
		_itemDialog = itemDialog;
		this._GUIElements.Add (_itemDialog);
	}

    public void setActiveItemDialog(GUIActiveItemDialog activeItemDialog)
    {
        _activeItemDialog = activeItemDialog;
        this._GUIElements.Add(_activeItemDialog);
    }

	public void setGemDialog(GUIGemsDialog gemDialog)
	{
		_gemDialog = gemDialog;
		this._GUIElements.Add (_gemDialog);
	}

	public void setChapterInfoDialog(GUIChapterInfoDialog chInfoDialog)
	{
		_chInfoDialog = chInfoDialog;
		this._GUIElements.Add (_chInfoDialog);
	}

	public void addGUIElement(GUIElement newElement)
	{
		_GUIElements.Add (newElement);
	}

	public void removeGUIElement(GUIElement newElement)
	{
		_GUIElements.Remove (newElement);
	}

	public GUIElement getGUIElementyByName(Dialogs dialog)
	{
		return getGUIElementyByName (dialog.ToString ());
	}

	public GUIElement getGUIElementyByName(string name)
	{
		// Linear search by element name; the first match wins, and null is returned when nothing
		// matches.
		for(int i = 0; i < _GUIElements.Count;++i)
		{
			if(_GUIElements[i].name == name)
			{
				return _GUIElements[i];
			}
		}
		return null;
	}

	public GUIShop getGUIShop()
	{
		return _GUIShop;
	}
    #endregion

    #region EntityIteractions
    /// <summary>
    /// Creates the entity first, then hides every visible registered popup.
    /// </summary>
    public void createBuilding(ICommonModel commonModel)
    {
        Singleton<BuildingManager>.Instance.createNewEntity(commonModel);

        this.closeAllGUI();
	}

    public void upgradeBuilding(bool upgrade = true)
    {
        if (upgrade)
        {
            // Only a Building or Trap is passed to checkUpgradeEntity, and only when upgrade is
            // true.
            if (this._currentEntity is Building || this._currentEntity is Trap)
            {
                if (Singleton<BuildingManager>.Instance.checkUpgradeEntity(_currentEntity))
                {
                }
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Returns false and opens the gem dialog when gems are short; otherwise it subtracts the
    /// amount, so spending 30 of 100 gems leaves 70.
    /// </summary>
    public bool spendGems(int amountGems)
	{
		if(!Singleton<Requirements>.Instance.haveEnoughResource(EResource.GEMS,amountGems))
		{
			this.showGemDialog();
			return false;
		}

		Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().modifyCurrentValue (EResource.GEMS, -amountGems);
		return true;
	}

    public BattleMapGameEntity getCurrentEntity()
    {
        return _currentEntity;
    }


    /// <summary>
    /// Arms the one-shot skip that showButtons reads.
    /// </summary>
    public void avoidNextOpenButton()
    {
        _avoidNextOpenButton = true;
    }

    #endregion

    #region Shared Building GUI
    
    public void showSharedBuildingMoveArrow(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _sharedBuildingArrow.setupWith(battleMapEntity, selected);
    }

    public void showSharedConfirmationButtons(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _sharedConstructionButtons.setupWith(battleMapEntity, selected);
    }

    /// <summary>
    /// Selecting claims the first free slot, scanning from the last index down; deselecting finds
    /// the slot holding this entity and passes selected=false to it. If every slot is taken, the
    /// selection is dropped. Example: with three bars where slots 2 and 1 are free, a selection
    /// lands in slot 2.
    /// </summary>
    public void showSharedUpgradeBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == null)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
        else
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
    }

    public void showSharedRemoveBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        // A selection also stops at a slot already holding this entity if the scan reaches it
        // before any free slot, so reselecting does not claim a second remove bar in that case.
        if (selected)
        {
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == null)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, selected);
                    break;
                }
                else if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same claim-and-release search as showSharedUpgradeBar, applied to the name labels.
    /// </summary>
    public void showSharedNameText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same claim-and-release search as showSharedUpgradeBar, applied to the level labels.
    /// </summary>
    public void showSharedLevelText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, selected);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the array field itself, so callers that change its entries change the live slots.
    /// </summary>
    public BHUDUpgradeBarParent[] getAllSharedUpgradeBar()
    {
        return _sharedUpgradeBar;
    }

    public BHUDRemoveBarParent[] getAllSharedRemoveBar()
    {
        return _sharedRemoveBar;
    }
    #endregion

    private void OnDestroy()
    {
        // During a reload or application quit, this returns early and the handlers stay
        // subscribed.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapWasLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= this.onQuestGuySceneWasLoadedHandler;
    }
}
