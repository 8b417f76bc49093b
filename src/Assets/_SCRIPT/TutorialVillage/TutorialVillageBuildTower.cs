/*
 * Drives the village tutorial step that walks the player through buying and placing an archer
 * tower and finishing its construction. startBuildTower enables the component and raises every
 * step flag. Each Update then reads the shop dialogs and the archer tower's controller state and
 * picks one step from a fixed priority chain. checkEvents calls the previous step's finish method
 * and the new step's start method only when the step changes. Start methods point the shared
 * TutorialDirector's arrow at the next control and lock other shop choices; leaving step 31 or 32
 * ends the flow through finishTutorialBuildTower. init must run before startBuildTower so the
 * director reference is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialVillageBuildTower : MonoBehaviour
{
	private TutorialDirector _tutDir;

	//battle_info
	[Header("battle info")]
	public Vector3 _arrowWorldOffset;
	public Vector3 _arrowScreenOffset;

	//button shop
	[Header("shop button")]
	public Vector3 _arrowShopButtonPosOffset;
	public Vector3 _arrowShopButtonMovOffset;

	//button defensas
	[Header("Defense button")]
	public Vector3 _arrowDefenseButtonPosOffset;
	public Vector3 _arrowDefenseButtonMovOffset;

	//button torre
	[Header("Tower button")]
	public Vector3 _arrowTowerButtonPosOffset;
	public Vector3 _arrowTowerButtonMovOffset;

	//confirm button
	[Header("Confirm button")]
	public Vector3 _arrowConfirmButtonPosOffset;
	public Vector3 _arrowConfirmButtonMovOffset;

	//archer tower building button
	[Header("archer tower building")]
	public Vector3 _arrowArcherBuildingPosOffset;
	public Vector3 _arrowArcherBuildingMovOffset;

	//_finish now button
	[Header("Finish Now button")]
	public Vector3 _arrowFinishNowButtonPosOffset;
	public Vector3 _arrowFinishNowButtonMovOffset;

	/// <summary>
	/// startBuildTower sets all of these flags, but only startEvent24, startEvent31 and
	/// startEvent32 clear their own. Steps 25 to 30 keep their flags set, so they are chosen purely
	/// by the shop and tower state on each frame.
	/// </summary>
	private bool _event24 = false;
	private bool _event25 = false;
	private bool _event26 = false;
	private bool _event27 = false;
	private bool _event28 = false;
	private bool _event29 = false;
	private bool _event30 = false;
	private bool _event31 = false;
	private bool _event32 = false;
	
	/// <summary>
	/// _lastEvent holds the step chosen on the previous frame, and checkEvents compares it with
	/// _currentEvent so finish and start methods run only on a change.
	/// </summary>
	public Events _lastEvent  = Events.NONE;
	public Events _currentEvent  = Events.NONE;
	
	/// <summary>
	/// Filled through setGUIObjects. showObjectHiddenWithName activates entries and removes them,
	/// so this list must be set before step 24 starts.
	/// </summary>
	private List<GameObject>			_objectsToEnable;

	private GUIShop _shopDialog;
	private GUIShopDialog _shopDefenseDialog;
	private DefenseBuilding _archerTower;

	private Button _shopCategoryArmy;
	private Button _shopCategoryResource;
	private Button _shopCategoryTreasure;
	private Button _shopCategoryShield;

	private ScrollRect _shopScroll;

	/// <summary>
	/// Remembers that the text box was hidden for a pop-up, so Update hides and restores it once
	/// per pop-up rather than on every frame.
	/// </summary>
	private bool _hideForPopUp = false;

	/// <summary>
	/// Gates nextText, which does nothing while this is false.
	/// </summary>
	private bool _clickable = true;

	public enum Events
	{
		NONE,
		EVENT24,
		EVENT25,
		EVENT26,
		EVENT27,
		EVENT28,
		EVENT29,
		EVENT30,
		EVENT31,
		EVENT32
	};

	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
	}

	private void onBattleMapSceneWasLoaded()
	{

	}

	public void startBuildTower()
	{
		enabled = true;

		_event24 =
		_event25 =
		_event26 =
		_event27 =
		_event28 =
		_event29 =
		_event30 =
		_event31 =
		_event32 = true;
	}

	void Update()
	{
		if(!enabled){
			return;
		}
		
		bool shopShow = false;
		bool defenseShow = false;
		bool isCreating = false;
		bool isPreCreating = false;
		bool isEnabled = false;
		bool isSelected = false;
		bool isFinalSelected = false;

		// The shop is looked up by name until found. On the frame it is first found, building is
		// also limited to the archer tower; finishAllTutorials lifts that limit.
		if(_shopDialog != null)
		{
			shopShow = _shopDialog.isVisible();
		}
		else
		{
			GameObject goShop = GameObject.Find("GUIShop");
			if(goShop != null)
			{
				_shopDialog = goShop.GetComponent<GUIShop>();
				if(_shopDialog != null)
				{
					shopShow = _shopDialog.isVisible();
					_shopDialog.canBuildAll(false);
					_shopDialog.modifyBuildingCanBuild(true, TID.TID_BUILDING_ARCHER_TOWER);
				}
			}
		}


		// Once cached, the defense dialog counts as shown only while its Defense category is open,
		// and that also marks the shop as shown. On the frame it is first found through the parent
		// of the "Archer Tower" entry, only its visibility is checked.
		if(_shopDefenseDialog != null)
		{
			defenseShow = _shopDefenseDialog.isVisible() && _shopDefenseDialog.getCurrentCategory() == "Defense";
			shopShow |= defenseShow;
		}
		else
		{
			GameObject defenseCategory = GameObject.Find("Archer Tower");
			if(defenseCategory != null)
			{
				_shopDefenseDialog = defenseCategory.GetComponentInParent<GUIShopDialog>();
				if(_shopDefenseDialog != null)
				{
					defenseShow = _shopDefenseDialog.isVisible();
				}
			}
		}

		// The tower currently being placed is used first; otherwise the first archer tower on the
		// map is used.
		BattleMapGameEntity building = Singleton<BuildingManager>.Instance.getCurrentBuilding();
		if(building == null)
		{
			IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER);
			if(buildings.Count > 0)
			{
				building = buildings[0];
			}
		}
		if(building != null)
		{
			_archerTower = (DefenseBuilding)building;
			// isEnabled reads the same isCreating call as the line after it, so the two always
			// match while a tower exists.
			isEnabled = _archerTower.getController().isCreating();
			isPreCreating = _archerTower.getController().isPreCreating();
			isCreating = _archerTower.getController().isCreating();
			isSelected = _archerTower.getController().isSelected();
			isFinalSelected = !_archerTower.getController().isPreCreating() && !_archerTower.getController().isCreating();
		}
		else
		{
			// With no tower, isCreating is forced true while isEnabled stays false; this is the
			// only state in which steps 25 and 26 can match.
			isCreating = true;
		}

		// The first matching branch wins. Example with no tower yet: a closed shop gives 25, a
		// shop open on another category gives 26, and an open defense list gives 27.
		if(_event24)
		{
			_currentEvent = Events.EVENT24;
		}
		else if(_event25 && !shopShow && !isPreCreating && isCreating && !isEnabled)
		{
			_currentEvent = Events.EVENT25;
		}
		else if(_event26 && shopShow && !defenseShow && isCreating && !isEnabled)
		{
			_currentEvent = Events.EVENT26;
		}
		else if(_event27 && defenseShow && isCreating)
		{
			_currentEvent = Events.EVENT27;
		}
		else if(_event28 && isPreCreating)
		{
			_currentEvent = Events.EVENT28;
		}
		else if(_event29 && isCreating && isEnabled && !isSelected)
		{
			_currentEvent = Events.EVENT29;
		}
		else if(_event30 && isCreating && isEnabled && isSelected)
		{
			_currentEvent = Events.EVENT30;
		}
		else if(_event31 && isFinalSelected)
		{
			_currentEvent = Events.EVENT31;
		}
		else if(_event32)
		{
			_currentEvent = Events.EVENT32;
		}
		else
		{
			_currentEvent = Events.NONE;
		}					

		// This must run before _lastEvent is overwritten, or no change would ever be detected.
		checkEvents();

		_lastEvent = _currentEvent;

		// Hides the text box and old guy image once when a pop-up opens, and shows them once it
		// closes.
		if(Singleton<GUIManager>.Instance != null)
		{
			if(Singleton<GUIManager>.Instance.isSomePopUpOpen() && !_hideForPopUp)
			{
				if(_tutDir.getTextBox().isVisible())
				{
					_tutDir.showTextBox(false);
					_tutDir.showOldGuyImage(false);
				}

				_hideForPopUp = true;
			}
			else if(!Singleton<GUIManager>.Instance.isSomePopUpOpen() && _hideForPopUp)
			{
				if(!_tutDir.getTextBox().isVisible())
				{
					_tutDir.showTextBox(true);
					_tutDir.showOldGuyImage(true);
				}
				_hideForPopUp = false;
			}
		}
	}

	/// <summary>
	/// The finish method of the previous step always runs before the start method of the new one. A
	/// start method that rewrites _currentEvent changes what gets stored as the last step.
	/// </summary>
	public void checkEvents()
	{
		if(_lastEvent != _currentEvent)
		{
			switch(_lastEvent)
			{
				case Events.EVENT24:
					finishEvent24();
					break;
				case Events.EVENT25:
					finishEvent25();
					break;
				case Events.EVENT26:
					finishEvent26();
					break;
				case Events.EVENT27:
					finishEvent27();
					break;
				case Events.EVENT28:
					finishEvent28();
					break;
				case Events.EVENT29:
					finishEvent29();
					break;
				case Events.EVENT30:
					finishEvent30();
					break;
				case Events.EVENT31:
					finishEvent31();
					break;
				case Events.EVENT32:
					finishEvent32();
					break;
			}

			switch(_currentEvent)
			{
				case Events.EVENT24:
					startEvent24();
					break;
				case Events.EVENT25:
					startEvent25();
					break;
				case Events.EVENT26:
					startEvent26();
					break;
				case Events.EVENT27:
					startEvent27();
					break;
				case Events.EVENT28:
					startEvent28();
					break;
				case Events.EVENT29:
					startEvent29();
					break;
				case Events.EVENT30:
					startEvent30();
					break;
				case Events.EVENT31:
					startEvent31();
					break;
				case Events.EVENT32:
					startEvent32();
					break;
				case Events.NONE:
					noEvent();
					break;
			}
		}
	}
	
	public void startEvent24()
	{
		// The step falls back to NONE, which becomes _lastEvent. Since _event24 stays set, the
		// next frame selects step 24 again and retries.
		if(Singleton<GUIManager>.Instance == null)
		{
			_currentEvent = Events.NONE;
			return;
		}
		GUIBuildingButtonsManager buildButtons = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
		buildButtons.enableButtonForBuilding(TID.TID_BUILDING_ARCHER_TOWER);

		// Each name is activated and dropped from the hidden list on the first call.
		showObjectHiddenWithName("ShopButton");
		showObjectHiddenWithName("BuilderCounter");
		showObjectHiddenWithName("ExpCounter");
		
		_tutDir.showOldGuyImage(true);
		_tutDir.showTextBox(true);
		_tutDir.showText(true);
		// nextText sets the text only while _event24 is true, so it must run before the flag is
		// cleared.
		nextText();
		_event24 = false;
	}

	public void finishEvent24()
	{
	}

	/**
	 * muestra flecha en botón tienda
	 */
	public void startEvent25()
	{
		_tutDir.setArrowScreenMovement(_arrowShopButtonMovOffset);
		GameObject shopButton = GameObject.Find("ShopButton");
		RectTransform rect = shopButton.GetComponent<RectTransform>();
		// Shifts the arrow left by half the button's scaled width and up by its full scaled
		// height. For example, sizeDelta (120, 80) at lossyScale 0.5 gives (-30, 40, 0).
		Vector3 mov = new Vector3(-rect.sizeDelta.x * rect.lossyScale.x * 0.5f, rect.sizeDelta.y * rect.lossyScale.y, 0);
		Vector3 arrowPos = shopButton.transform.position + mov;
		if(_arrowShopButtonMovOffset.x != 0 || _arrowShopButtonMovOffset.y != 0)
		{
			_tutDir.setArrowScreenMovement(_arrowShopButtonMovOffset);
		}
		_tutDir.setArrowPosition(arrowPos);
		_tutDir.showArrow(true);

		if(!_tutDir.getTextBox().isVisible()){
			_tutDir.showOldGuyImage(true);
			_tutDir.showTextBox(true);
		}
	}
	
	public void finishEvent25()
	{
		_tutDir.showArrow(false, 0f, true);
	}

	/**
	 * muestra flecha en botón defensas
	 */
	public void startEvent26()
	{
		// The treasure, resource and army categories are locked here; finishTutorialBuildTower
		// makes them interactable again.
		_shopCategoryTreasure = GameObject.Find("TreasureCategory").GetComponent<Button>();
		_shopCategoryTreasure.interactable = false;
		_shopCategoryResource = GameObject.Find("ResourceCategory").GetComponent<Button>();
		_shopCategoryResource.interactable = false;
		_shopCategoryArmy = GameObject.Find("ArmyCategory").GetComponent<Button>();
		_shopCategoryArmy.interactable = false;

		if(_arrowDefenseButtonMovOffset.x != 0 || _arrowDefenseButtonMovOffset.y != 0)
		{
			_tutDir.setArrowScreenMovement(_arrowDefenseButtonMovOffset);
		}


		Vector3 arrowPos = GameObject.Find("DefenseCategory").transform.position;
		arrowPos += _arrowDefenseButtonPosOffset;
		_tutDir.setArrowPosition(arrowPos);
		// The screen arrow keeps tracking the DefenseCategory object, using the same offset.
		_tutDir.setArrowFollow(true, "DefenseCategory", _arrowDefenseButtonPosOffset);
		_tutDir.showArrow(true);

		_tutDir.showOldGuyImage(false);
		_tutDir.showTextBox(false);
	}
	
	public void finishEvent26()
	{
		_tutDir.showArrow(false, 0f, true);
	}

	/**
	 * muestra flecha en botón torre de arqueros
	 */
	public void startEvent27()
	{
		if(_arrowTowerButtonMovOffset.x != 0 || _arrowTowerButtonMovOffset.y != 0)
		{
			_tutDir.setArrowScreenMovement(_arrowTowerButtonMovOffset);
		}

		// The shop entries are found as siblings of the "Wall" entry. Every child except "Archer
		// Tower" is made non-interactable, so each child is expected to carry a Button.
		Transform buttonsContainer = GameObject.Find("Wall").transform.parent;
		
		foreach(Transform button in buttonsContainer)
		{
			if(button.name == "Archer Tower"){
				
			}else{
				button.GetComponent<Button>().interactable = false;
			}
		}

		// Horizontal scrolling of the list is turned off here and turned back on in finishEvent31
		// or finishEvent32.
		_shopScroll = buttonsContainer.parent.GetComponent<ScrollRect>();
		_shopScroll.horizontal = false;

		Vector3 arrowPos = GameObject.Find("Archer Tower").transform.position;
		arrowPos += _arrowTowerButtonPosOffset;
		_tutDir.setArrowPosition(arrowPos);
		_tutDir.setArrowFollow(true, "Archer Tower", _arrowTowerButtonPosOffset);
		_tutDir.showArrow(true);
	}
	
	public void finishEvent27()
	{
		_tutDir.showArrow(false, 0f, true);
	}

	/**
	 * muestra flecha en boton confirmar
	 */
	public void startEvent28()
	{
		if(_arrowConfirmButtonMovOffset.x != 0 || _arrowConfirmButtonMovOffset.y != 0)
		{
			_tutDir.setArrowWorldMovement(_arrowConfirmButtonMovOffset);
		}
		Transform buildingSprite = GameObject.Find("ConstructionAcceptSprite").transform;
		Vector3 arrowPos = buildingSprite.position;

		arrowPos += _arrowConfirmButtonPosOffset;
		// Follow is switched off and then on again with the same target and offset before the
		// world arrow is shown.
		_tutDir.setArrowWorldFollow(false, "ConstructionAcceptSprite/Button", _arrowConfirmButtonPosOffset);
		_tutDir.setArrowWorldFollow(true, "ConstructionAcceptSprite/Button", _arrowConfirmButtonPosOffset);
		_tutDir.showArrowWorld(true);

		if(!_tutDir.getTextBox().isVisible()){
			_tutDir.showOldGuyImage(true);
			_tutDir.showTextBox(true);
		}
	}
	
	public void finishEvent28()
	{
		_tutDir.showArrowWorld(false, 0f, true);
	}

	/**
	 * muestra flecha sobre edificio
	 */
	public void startEvent29()
	{
		if(_arrowArcherBuildingMovOffset.x != 0 || _arrowArcherBuildingMovOffset.y != 0)
		{
			_tutDir.setArrowWorldMovement(_arrowArcherBuildingMovOffset);
		}

		Vector3 arrowPos = (Vector3)_archerTower.getCenter();
		arrowPos += _arrowArcherBuildingPosOffset;
		// The tower is tracked by its GameObject name.
		_tutDir.setArrowWorldFollow(true, _archerTower.name, _arrowArcherBuildingPosOffset);
		_tutDir.showArrowWorld(true);

		if(!_tutDir.getTextBox().isVisible()){
			_tutDir.showOldGuyImage(true);
			_tutDir.showTextBox(true);
		}
	}
	
	public void finishEvent29()
	{
		_tutDir.setArrowWorldFollow(false, null, Vector3.zero);
		_tutDir.showArrowWorld(false, 0f, true);
	}

	/**
	 * muestra flecha en botón _finish Now
	 */
	public void startEvent30()
	{
		if(_arrowFinishNowButtonMovOffset.x != 0 || _arrowFinishNowButtonMovOffset.y != 0)
		{
			_tutDir.setArrowWorldMovement(_arrowFinishNowButtonMovOffset);
		}
		Transform buttonTranform = GameObject.Find("FinishNowButton").transform;
		Vector3 arrowPos = buttonTranform.position;
		
		arrowPos += _arrowFinishNowButtonPosOffset;
		_tutDir.setArrowWorldFollow(true, "FinishNowButton", _arrowFinishNowButtonPosOffset);
		_tutDir.showArrowWorld(true);
		
		if(!_tutDir.getTextBox().isVisible()){
			_tutDir.showOldGuyImage(true);
			_tutDir.showTextBox(true);
		}
	}
	
	public void finishEvent30()
	{
		_tutDir.showArrowWorld(false, 0f, true);
	}

	/**
	 * espera a que el edificio haya finalizado construccion
	 */
	public void startEvent31()
	{
		// With both flags cleared and the tower neither pre-creating nor creating, no branch
		// matches on the next frame. That moves to NONE, and the transition runs finishEvent31.
		_event31 = false;
		_event32 = false;
	}
	
	public void finishEvent31()
	{
		_tutDir.showArrowWorld(false, 0f, true);

		if(_shopScroll != null)
		{
			_shopScroll.horizontal = true;
		}

		finishTutorialBuildTower();
	}

	public void startEvent32()
	{
		// Leaving step 32 in any direction runs finishEvent32, which ends the flow.
		_event32 = false;
	}
	
	public void finishEvent32()
	{
		_shopScroll.horizontal = true;

		finishTutorialBuildTower();
	}

	/// <summary>
	/// The category buttons are null-checked because they are only found in startEvent26, which may
	/// never have run. The last three checks use UnityEngine.Object's bool conversion.
	/// </summary>
	public void finishTutorialBuildTower()
	{
		_tutDir.showArrow(false, 0f, true);
		_tutDir.showOldGuyImage(false);
		_tutDir.showTextBox(false);
		_tutDir.onFinishBuildTower();

		if(_shopCategoryArmy != null)
		{
			_shopCategoryArmy.interactable = true;
		}
		if(_shopCategoryResource)
		{
			_shopCategoryResource.interactable = true;
		}
		if(_shopCategoryTreasure)
		{
			_shopCategoryTreasure.interactable = true;
		}
		if(_shopCategoryShield)
		{
			_shopCategoryShield.interactable = true;
		}
	}

	public void noEvent()
	{
	}

	public void nextText()
	{
		if(!_clickable)
		{
			return;
		}

		if(_event24)
		{
			_tutDir.setText("Village old guy 4 build tower", 0f, false);
		}
	}

	public Events getCurrentEvent()
	{
		return _currentEvent;
	}

	public void setGUIObjects(List<GameObject> guiObjects)
	{
		_objectsToEnable = guiObjects;
	}
	
	public List<GameObject> getGUIObjects()
	{
		return _objectsToEnable;
	}
	
	public void showObjectHiddenWithName(string name)
	{
		bool found = false;
		// The loop stops at the first match. Because the match is removed, a later call with the
		// same name finds nothing and does nothing.
		for(int i = 0; found == false && i < _objectsToEnable.Count; ++i)
		{
			if(_objectsToEnable[i].name == name) 
			{
				_objectsToEnable[i].SetActive(true);
				_objectsToEnable.RemoveAt(i);
				found = true;
			}
		}
	}

	private void disableClickable()
	{
		_clickable = false;
	}

	private void enableClickable()
	{
		_clickable = true;
	}

	public void finishAllTutorials()
	{
		// Falls back to the GUIManager's shop when Update never found the shop dialog.
		if(_shopDialog == null)
		{
			Singleton<GUIManager>.Instance.getGUIShop().canBuildAll(true);
		}
		else
		{
			_shopDialog.canBuildAll(true);
		}
	}
}
