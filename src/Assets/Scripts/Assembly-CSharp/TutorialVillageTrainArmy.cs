/*
 * Runs the village "train army" tutorial as a per-frame state machine. Update reads the current
 * conditions: player population against its maximum, the first barrack and its unit production,
 * and whether the barrack dialog is visible. It then picks one Events value from a fixed priority
 * chain of pending _eventNN flags, and checkEvents calls the finish method of the previous event
 * and the start method of the new one whenever they differ. The start methods drive the
 * TutorialDirector's arrows, text box, floating text and hand. Some steps are deferred through
 * GlobalTimePlanner timers that reschedule themselves until their target is ready. init must run
 * before startTrainArmy, and setGUIObjects must run before EVENT09 starts, because later steps
 * rely on _tutDir and _objectsToEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialVillageTrainArmy : MonoBehaviour {
	/// <summary>
	/// Taken from the same GameObject in init; every start and finish method dereferences it.
	/// </summary>
	private TutorialDirector _tutDir;

    [Header("battle info")]
	public Vector3 _arrowWorldOffset;
	public Vector3 _arrowScreenOffset;

    [Header("Caravan offsets")]
    public Vector3 _arrowPosOnCaravanOffset;
    public Vector3 _arrowMovOnCaravanOffset;

    [Header("Barrack offsets")]
    public Vector3 _arrowPosOnBarrackOffset;
    public Vector3 _arrowMovOnBarrackOffset;
    /// <summary>
    /// Added to the unit button's position to place the animated hand in startEvent14Delayed.
    /// </summary>
    public Vector3 _handScreenOffsetOnBarrackOffset;

    [Header("Text over Barbarian button offsets")]
    public Vector3 _posTextBarbarianButtonOffset;

    [Header("Barbarian button offsets")]
    public Vector3 _arrowPosOnBarbarianButton;

    [Header("Finish Now offsets")]
    public Vector3 _arrowPosOnFinishNowButton;

    /// <summary>
    /// A flag set to true means that step may still be selected by Update; startTrainArmy sets them
    /// all, and some are cleared by their steps (09 in startEvent09, 10 in startEvent12, 11 in
    /// startEvent11Delayed, 15 in startEvent15).
    /// </summary>
    private bool _event09;
    private bool _event10;
    private bool _event11;
    private bool _event12;
    private bool _event13;
    private bool _event14;
    private bool _event15;
    private bool _event16;
    private bool _event17;

    /// <summary>
    /// Holds the event that was active on the previous frame; checkEvents compares it with
    /// _currentEvent, and Update copies _currentEvent into it afterwards.
    /// </summary>
    public Events _lastEvent;
    public Events _currentEvent;

	/// <summary>
	/// Hidden GUI objects passed in through setGUIObjects; showObjectHiddenWithName activates an
	/// entry and removes it, so each one is revealed at most once.
	/// </summary>
	private List<GameObject> _objectsToEnable;
	private GUIBuildingButtonsManager _buttonsManager;
	private Barrack _barrack;
	private GUIBarrackDialog _barrackDialog;
	private GameObject _barrackFinishNowButton;
	private GameObject _barrackBarbarianButton;
    private GameObject _barrackRemoveOneBarbarianButton;
    /// <summary>
    /// Gates EVENT12 and is set to true in finishEvent11, after the barrack building buttons are
    /// enabled.
    /// </summary>
    private bool _barrackButtonsEnabled;
    /// <summary>
    /// Caches the last floating text so updateText only pushes a string when it changes.
    /// </summary>
    private string _lastText;

    private bool _hideForPopUp; //flag que indica si en el momento hay un popup abierto que oculta el OldGuy (pq hay popups que ocupan el 100% de la pantalla (Aldea))

    /// <summary>
    /// Holds "Unit " plus the name of the first Attack unit row; GameObject.Find uses it to locate
    /// that unit's button in the barrack dialog.
    /// </summary>
    private string unitNameBtn;
    private bool _alreadySentEvent;

    /// <summary>
    /// Holds the id of the most recently scheduled timer; each new schedule overwrites it, and
    /// finishEvent14 unregisters it.
    /// </summary>
    private int _invokeId;

    public enum Events {
        NONE,
        EVENT09,
        EVENT10,
        EVENT11,
        EVENT12,
        EVENT13,
        EVENT14,
        EVENT15,
        EVENT16,
        EVENT17
    };

    public void init() {
        _tutDir = this.GetComponent<TutorialDirector>();

        setupUnitUseInBarrack();
    }

    void setupUnitUseInBarrack()
    {
        // Scans the unit rows in order and keeps the first one whose UnitType equals "Attack"; the
        // break stops later matches from overwriting it.
        IList<UnitModel> units = BaseModel<UnitModel>.getAllExcelRows();

        for (int i = 0; i < units.Count; i++)
        {
            UnitModel current = units[i];
            
            if (!string.IsNullOrEmpty(current.UnitType) && current.UnitType.CompareTo("Attack")==0)
            {
                unitNameBtn = "Unit " + current.Name;
                break;
            }
        }
    }

    private void onBattleMapSceneWasLoaded() {
    }

    #region startAndUpdate

	public void startTrainArmy()
	{
		// Turns the component on so Update starts ticking, then marks every step as pending.
		enabled = true;

        _event09 = true;
        _event10 = true;
        _event11 = true;
        _event12 = true;
        _event13 = true;
        _event14 = true;
        _event15 = true;
        _event16 = true;
        _event17 = true;

        // Keeps EVENT12 from being chosen until finishEvent11 has enabled the barrack buttons.
        _barrackButtonsEnabled = false;
	}

	void Update()
	{
		// Every condition below is recomputed from scratch on each frame before an event is
		// chosen.
		if (!enabled){
			return;
		}
		
		bool caravanIsNotBeingRemoved = false;
		bool thereIsRoomForUnits = true;
		bool barrackPanelIsSelected = false;
		bool barrackDialogIsOpened = false;
		bool thereIsRoomForUnitsOnDialog = false;
        bool barrackDialogHasUnitsProducing = false;

		if(_event10 && Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM() != null ){

            List<Caravan> caravanList = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans();

            if (caravanList.Count > 0) {
                caravanIsNotBeingRemoved = caravanList[0].isBeingRemoved();
            } else {
                caravanIsNotBeingRemoved = true;
            }


		}

		// Example: population 10 of 20 gives true; 20 of 20 gives false, which later ends the
		// tutorial.
		thereIsRoomForUnits = (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION) < Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION));


        if (_barrack != null) {
            barrackPanelIsSelected = _barrack.getController().isSelected();

            int workloadUnitProduction = 0;

            // While the barrack is producing, FinishButton is looked up once and deactivated; it
            // stays hidden until startEvent15 activates it again.
            if (Singleton<UnitProductionManager>.Instance.isProductionOn(_barrack.getID())) {

                if (_barrackFinishNowButton == null) {
                    _barrackFinishNowButton = GameObject.Find("FinishButton");

                    if (_barrackFinishNowButton != null) {
                        _barrackFinishNowButton.SetActive(false);
                    }
                }

                Productions.Production pd = Singleton<UnitProductionManager>.Instance.getProduction(_barrack.getID());
                // The cast assumes the barrack's production is a UnitProduction; the count of the
                // first unit prototype is taken as the queued workload.
                Productions.UnitProduction unitProduction = (Productions.UnitProduction)pd;

                // Production counts as still running only while more than one second remains.
                barrackDialogHasUnitsProducing = unitProduction.remainingSec > 1f;

                workloadUnitProduction = unitProduction.getUnitPrototypes()[0].count;
            }

            // True when queued plus current population reaches the maximum. Example: 15 queued, 5
            // current, max 20 gives 20 >= 20, so true; 10 queued gives false.
            thereIsRoomForUnitsOnDialog = ((workloadUnitProduction + Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION)) >= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION));
        } else {
            // With no barrack cached, the first barrack on the map is taken; it is dropped again
            // while it has no controller, so the lookup repeats on the next frame.
            IList<Building> barracks = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK);
            if (barracks.Count > 0) {
                _barrack = (Barrack)barracks[0];
            }

            if (_barrack != null && _barrack.getController()==null) {
                _barrack = null;
            }
		}

		if(_barrackDialog != null){
			barrackDialogIsOpened = _barrackDialog.isVisible();
		} else {

            // The dialog is searched by name until found; on the first find its info button is
            // disabled, and finishAllTutorial re-enables it.
            GameObject barrackDialog = GameObject.Find("BarrackDialog");
			if(barrackDialog!=null){
				_barrackDialog = barrackDialog.GetComponent<GUIBarrackDialog>();
				barrackDialogIsOpened = _barrackDialog.isVisible();

				_barrackDialog.enableInfoButton(false);
			}
		}

		// The first matching branch wins, so the order matters. With the dialog open and 10 of 20
		// slots used, EVENT14 is picked; once the queue fills population, EVENT15 is picked; after
		// that, running production gives EVENT16.
		if(_event09){
			_currentEvent = Events.EVENT09;
        }else if(_event11){
            _currentEvent = Events.EVENT11;
        }else if(_event12 && _barrackButtonsEnabled && thereIsRoomForUnits && !barrackPanelIsSelected){
			_currentEvent = Events.EVENT12;
		}
		else if(_event13 && !barrackDialogIsOpened && thereIsRoomForUnits && barrackPanelIsSelected){
			_currentEvent = Events.EVENT13;
		}
		else if(_event14 && barrackDialogIsOpened && !thereIsRoomForUnitsOnDialog){
			_currentEvent = Events.EVENT14;
		}
		else  if(_event15 && barrackDialogIsOpened && thereIsRoomForUnitsOnDialog){
			_currentEvent = Events.EVENT15;
		}
        else if (_event16 && barrackDialogIsOpened && barrackDialogHasUnitsProducing)
        {
			_currentEvent = Events.EVENT16;
		}
		else if(_event17 && barrackDialogIsOpened && !thereIsRoomForUnits){
			_currentEvent = Events.EVENT17;
		}else{
			_currentEvent = Events.NONE;
		}

		// This must run before _lastEvent is overwritten, because checkEvents detects the
		// transition by comparing the two.
		checkEvents();

		_lastEvent = _currentEvent;

		// With population full, the tutorial ends as soon as the barrack dialog is hidden or was
		// never found; this check repeats on each frame while the condition holds.
		if(!thereIsRoomForUnits){
			if(_barrackDialog != null){
				if(!_barrackDialog.isVisible()){
					finishTutorialTrainArmy();
				}
			}
			else{
				finishTutorialTrainArmy();
			}
		}

        // Hides the old guy and text box while any popup is open and restores them once it closes;
        // _hideForPopUp makes each switch happen only on the frame where popup state changes.
        if (GUIManager.Instance != null) {
            if (Singleton<GUIManager>.Instance.isSomePopUpOpen() && !this._hideForPopUp) {
                if (_tutDir.getTextBox().isVisible()) {
                    this._tutDir.showTextBox(false, 0.0f, false);
                    this._tutDir.showOldGuyImage(false, 0.0f);
                }

                _hideForPopUp = true;
            } else if (!Singleton<GUIManager>.Instance.isSomePopUpOpen() && this._hideForPopUp) {
                if (!_tutDir.getTextBox().isVisible()) {
                    this._tutDir.showTextBox(true, 0.0f, false);
                    this._tutDir.showOldGuyImage(true, 0.0f);
                }

                _hideForPopUp = false;
            }
        }
	}
    #endregion

    #region events_start_and_finish

    public void checkEvents()
    {
		// Transitions fire only on a change. The previous event is finished before the new one
		// starts, so a start method can show an arrow that the finish method has just hidden.
		if(_lastEvent!=_currentEvent)
		{
			switch(_lastEvent)
			{
				case Events.EVENT09:
					finishEvent09();
					break;
				case Events.EVENT10:
					finishEvent10();				
					break;
		        case Events.EVENT11:
                    finishEvent11();
		            break;
                case Events.EVENT12:
					finishEvent12();
					break;
				case Events.EVENT13:
					finishEvent13();					
					break;
				case Events.EVENT14:
					finishEvent14();				
					break;
				case Events.EVENT15:
					finishEvent15();					
					break;
				case Events.EVENT16:
					finishEvent16();
					break;
				case Events.EVENT17:
					finishEvent17();
					break;
			}

			switch(_currentEvent)
			{
				case Events.EVENT09:						
					startEvent09();					
					break;	
				case Events.EVENT10:						
					startEvent10();					
					break;			
                case Events.EVENT11:                    
                    startEvent11();                    
                    break;    			
				case Events.EVENT12:
					startEvent12();			
					break;
				case Events.EVENT13:
					startEvent13();			
					break;	
				case Events.EVENT14:
					startEvent14();					
					break;		
				case Events.EVENT15:
					startEvent15();			
					break;	
				case Events.EVENT16:
					startEvent16();
					break;
				case Events.EVENT17:
					startEvent17();
					break;
				case Events.NONE:
					noEvent();
					break;
			}
		}
	}

	public void startEvent09(){

		// Falling back to NONE while _event09 is still true makes Update select EVENT09 again on
		// the next frame, so this start is retried until GUIManager and a barrack exist.
		if(GUIManager.Instance == null) {
            _currentEvent = Events.NONE;
			return;
		}
		
		IList<Building> barracks = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK);
		if(barracks.Count == 0){
            _currentEvent = Events.NONE;
            return;
		}

		// Hides all building buttons and allows only the info, finish-now, troops and spells
		// functions; the barrack buttons themselves come back in finishEvent11.
		_buttonsManager = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        _buttonsManager.showButtonsForAllBuildings(false);
		_buttonsManager.enableAllButtonFuncionality(false);
		_buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.INFO);
		_buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
		_buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
		_buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS);

		showObjectHiddenWithName("GoldCounter");
		showObjectHiddenWithName("FoodCounter");
        showObjectHiddenWithName("GemsCounter");

		// Clearing the flag makes the next frame select EVENT11, which triggers finishEvent09.
		_event09 = false;
	}
	
	public void finishEvent09(){

	}

    public void startEvent10()
    {
        // Shows the old guy and caravan text now; the arrow is placed 0.5 seconds later by
        // startEvent10Delayed.
        this._invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.5, new InvokeTimeFinish(this.startEvent10Delayed), 0.5f).id;
        this._tutDir.showOldGuyImage(true, 0.2f);
        this._tutDir.showTextBox(true, 0.4f, false);
        this._tutDir.showText(true, 0.4f);
        this.nextText();
    }
	
	public void startEvent10Delayed(){

        List<Caravan> cl = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans();

        if (cl != null && cl.Count > 0) {

            Caravan caravan = cl[0];

            // The arrow is placed only after the first caravan has stopped; while it moves, this
            // method reschedules itself every 0.02 seconds.
            if (!caravan.isMoving()) {

                Vector3 caravan_pos = caravan.transform.position;
                _tutDir.setArrowWorldPosition(caravan_pos + _arrowWorldOffset + _arrowPosOnCaravanOffset);

                // A world movement is set only when the offset has a nonzero x or y.
                if (_arrowMovOnCaravanOffset.x != 0 || _arrowMovOnCaravanOffset.y != 0) {
                    _tutDir.setArrowWorldMovement(_arrowMovOnCaravanOffset);
                }

                _tutDir.showArrowWorld(true, 0f, false);

            } else {
                _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (double)0.02f, new InvokeTimeFinish(this.startEvent10Delayed), 0.02f).id;
            }
        }
	}
	
	public void finishEvent10(){
		_tutDir.showArrowWorld(false,0f,true);
		_tutDir.hideAll(false);
	}

    public void startEvent11()
    {
        TutorialEventModel te = BaseModel<TutorialEventModel>.FindByName("Finish tutorial 1");
        // The delay comes from the tutorial event row named "Finish tutorial 1" and is used both
        // as the timer's start time and as its duration argument.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), te.StartDelay, new InvokeTimeFinish(this.startEvent11Delayed), te.StartDelay).id;
    }

    public void startEvent11Delayed()
    {
        // Clearing the flag lets the next frame move past EVENT11, which calls finishEvent11.
        _event11 = false;
    }

    public void finishEvent11()
    {
        // Reveals the population counter and enables the barrack's building buttons; setting
        // _barrackButtonsEnabled then allows EVENT12.
        showObjectHiddenWithName("PoblationCounter");
        _buttonsManager.enableButtonForBuilding(TID.TID_BUILDING_BARRACK);
        _barrackButtonsEnabled = true;
    }

    public void startEvent12()
    {        
        _event10 = false;//lo seteo por si no se completa (le hizo click a boton de quitar army en primer panel de entrenar ejercito
		IList<Building> barracks = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK);

		// Takes the first barrack without a count check; startEvent09 only proceeds once at least
		// one barrack exists.
		Building barrack = barracks[0];

		Vector3 barrackCenter = (Vector3)barrack.getCenter();

        // The arrow follows the barrack by its GameObject name with the given offset, and its
        // starting position is set from the barrack centre below.
        _tutDir.setArrowWorldFollow(true, barrack.name, _arrowPosOnBarrackOffset);
        _tutDir.showArrowWorld(true, 0f, false);

        if (_arrowMovOnBarrackOffset.x != 0 || _arrowMovOnBarrackOffset.y != 0) {
            _tutDir.setArrowWorldMovement(_arrowMovOnBarrackOffset);
        }

        _tutDir.setArrowWorldPosition(barrackCenter + _arrowPosOnBarrackOffset);

		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showOldGuyImage(true,0f);
            _tutDir.showTextBox(true, 0f, false);
		}

		_tutDir.showText(true,0f);
		
		nextText();		
    }
	
	public void finishEvent12(){
		_tutDir.getArrowWorld().finishAnimation(); //termina la animación y se centra en la posición que ya tenía programada
		_tutDir.showArrowWorld(false,0f,true);//este lo dejo aca pq quiero que la vuelta la haga cuando va apareciendo en la siguiente linea
	}

    public void startEvent13()
    {

        // The arrow follows the BarrackTroopsButton directly, with no offset.
        Vector3 offset = Vector3.zero;
        _tutDir.setArrowWorldFollow(true, "BarrackTroopsButton", offset);
        _tutDir.showArrowWorld(true, 0f, false);

        if (!_tutDir.getTextBox().isVisible()) {
            _tutDir.showOldGuyImage(true, 0f);
            _tutDir.showTextBox(true, 0f, false);

            // The text is advanced only when both the text box and the text were hidden, so an
            // existing message is not replaced.
            if (!_tutDir.getText().isVisible()) {
                nextText();
            }
        }
    }
	
	public void finishEvent13(){
		_tutDir.showArrowWorld(false,0f,true);//este lo dejo aca pq quiero que la vuelta la haga cuando va apareciendo en la siguiente linea		
	}

    public void startEvent14()
    {
        // The hand animation starts after one second; the timer id is kept so finishEvent14 can
        // cancel it if the step ends first.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1d, new InvokeTimeFinish(this.startEvent14Delayed), 1f).id;
        _tutDir.showOldGuyImage(false, 0f);
        _tutDir.showTextBox(false, 0f, false);

        // The arrow and floating text are positioned from the unit button found by name; the arrow
        // then follows that button using the combined screen offsets.
        RectTransform rect = GameObject.Find(unitNameBtn).GetComponent<RectTransform>();
        Vector3 barbarianBtnPos = rect.position;
        Vector3 arrowOffset = _arrowPosOnBarbarianButton;
        _tutDir.setArrowPosition(barbarianBtnPos + _arrowScreenOffset + arrowOffset);
        _tutDir.setArrowFollow(true, unitNameBtn, _arrowScreenOffset + arrowOffset);
        _tutDir.showArrow(true, 0, false);
        _tutDir.showFloatingText(true, 0f, false);
        _tutDir.setFloatingTextPosition(barbarianBtnPos + _posTextBarbarianButtonOffset);
    }

    public void startEvent14Delayed(){
        
        Vector3 offset = _handScreenOffsetOnBarrackOffset;
        Vector3 pos = GameObject.Find(unitNameBtn).transform.position;
        pos += offset;
        _tutDir.setHandScreenPosition(pos);
        _tutDir.startHandScreenAnimation();
        // Refreshes the floating population counter every 0.05 seconds while the unit is being
        // queued.
        InvokeRepeating("updateText", 0f, 0.05f);
		_tutDir.showHandScreen(true);
	}
	
    public void finishEvent14() {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        _tutDir.showFloatingText(false, 0f, true);
        _tutDir.showArrow(false, 0f, true);
        // Stops the arrow from following the unit button before the next step repositions it.
        _tutDir.setArrowFollow(false, unitNameBtn, _arrowScreenOffset);
        _tutDir.showHandScreen(false);
     }

     public void startEvent15()
	{
		_tutDir.showOldGuyImage(false,0f);
		_tutDir.showTextBox(false,0f,false);
        // Reactivates the FinishButton hidden during production and makes the unit and Remove
        // buttons unclickable, so the queue stays as it is; clearing _event15 lets this step fire
        // once.
        if (_barrackFinishNowButton == null) {
            _barrackFinishNowButton = GameObject.Find("FinishButton");
        }
        if (_barrackFinishNowButton != null) {
            _barrackFinishNowButton.SetActive(true);
        }
        _barrackBarbarianButton = GameObject.Find(unitNameBtn);
        _barrackBarbarianButton.GetComponent<GUIHoldElement>().setClickable(false);
        _barrackRemoveOneBarbarianButton = GameObject.Find("Remove");
        _barrackRemoveOneBarbarianButton.GetComponent<GUIHoldElement>().setClickable(false);
		_event15 = false;
	}
	
	public void finishEvent15() {

    }

	public void startEvent16(){
        _tutDir.showOldGuyImage(false, 0f);
        _tutDir.showTextBox(false, 0f, false);
        startEvent16Delayed();//es feo porque el boton takes time to show pero no quiero perder el feedback de los dialogs
    }

    public void startEvent16Delayed(){

        // Polls every 0.017 seconds until the finish button has been cached, which happens in
        // Update, updateText or startEvent15.
        if (_barrackFinishNowButton == null) {
            this._invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (double)0.017f, new InvokeTimeFinish(this.startEvent16Delayed), 0.017f).id;
        } else {
            Vector3 finishBtnPos = _barrackFinishNowButton.transform.position;
            Vector3 arrowOffset = _arrowPosOnFinishNowButton;

            _tutDir.setArrowPosition(finishBtnPos + _arrowScreenOffset + arrowOffset);
            _tutDir.setArrowFollow(true, _barrackFinishNowButton.transform.name, _arrowScreenOffset + arrowOffset);
            _tutDir.showArrow(true, 0f, false);
        }
    }
	
	public void finishEvent16(){
		_tutDir.showArrow(false,0f,true);
	}

	public void startEvent17() {
		_tutDir.showOldGuyImage(false, 0f);
		_tutDir.showTextBox(false, 0f, false);
		
		GameObject goExitBtn = GameObject.Find("Exit");
		Vector3 btnExitPos = GameObject.Find("Exit").transform.position;
		// Offsets the arrow left by half the Exit button's scaled width. Example: width 100 and
		// lossyScale.x 0.5 give 25 units to the left.
		Vector3 arrowOffset = Vector3.left * goExitBtn.GetComponent<RectTransform>().sizeDelta.x * goExitBtn.transform.lossyScale.x * 0.5f;
        
		_tutDir.setArrowPosition(btnExitPos + arrowOffset);
		_tutDir.setArrowFollow(true, "Exit", arrowOffset);
		_tutDir.showArrow(true, 0f, false);
	}
	
	public void finishEvent17(){ 			
		// Leaving EVENT17 for any other event ends the tutorial.
		finishTutorialTrainArmy();
	}

	public void finishTutorialTrainArmy() {
        // Resets popup tracking so a later run starts with the text box considered shown.
        _hideForPopUp = false;
		if(enabled){
			_tutDir.showArrow(false,0f,true);
			_tutDir.onFinishTrainArmy();
		}

        if (_alreadySentEvent) {
            return;
        }

        _alreadySentEvent = true;
	}
	
	public void noEvent() {

	}

	public void nextText() {
        // The text key depends on which steps are pending: the caravan text while _event10 is set,
        // otherwise the train-army text while EVENT12 or EVENT13 is pending.
        if (_event10) {
            _tutDir.setText("Village old guy 1 collect caravan", 0f, false);
        }else if (_event12 || _event13) {
            _tutDir.setText("Village old guy 2 train army", 0f, false);
        }
	}

    public Events getCurrentEvent() {
        return _currentEvent;
    }

    public void setGUIObjects(List<GameObject> guiObjects) {
        _objectsToEnable = guiObjects;
    }

    public List<GameObject> getGUIObjects() {
        return _objectsToEnable;
    }

    public void showObjectHiddenWithName(string name) {
        bool found = false;
        // Stops at the first object with a matching name. Because the entry is removed after
        // activation, a second call with the same name finds nothing.
        for (int i = 0; !found && i < _objectsToEnable.Count; i++) {

            if (_objectsToEnable[i].name == name) {
                _objectsToEnable[i].SetActive(true);
                found = true;
                _objectsToEnable.RemoveAt(i);
            }
        }
    }
    #endregion

    /// <summary>
    /// Undoes the restrictions set by the steps: re-enables the dialog's info button and makes the
    /// unit and Remove buttons clickable again, if they were found.
    /// </summary>
    public void finishAllTutorial() {
        if (_barrackDialog != null) {
            _barrackDialog.enableInfoButton(true);
        }

        if (_barrackBarbarianButton != null) {
            _barrackBarbarianButton.GetComponent<GUIHoldElement>().setClickable(true);
        }

        if (_barrackRemoveOneBarbarianButton != null) {
            _barrackRemoveOneBarbarianButton.GetComponent<GUIHoldElement>().setClickable(true);
        }
    }

    /// <summary>
    /// Builds the counter text from queued units plus current population against the maximum.
    /// Example: 5 queued, 10 population and max 20 replace "&lt;current&gt;" with "15" and
    /// "&lt;count&gt;" with "20".
    /// </summary>
    void updateText() {

        if (_barrack == null) {
            return;
        }

        int workloadUnitProduction = 0;

        if (Singleton<UnitProductionManager>.Instance.isProductionOn(_barrack.getID())) {

            if (_barrackFinishNowButton == null) {
                _barrackFinishNowButton = GameObject.Find("FinishButton");

                if (_barrackFinishNowButton != null) {
                    _barrackFinishNowButton.SetActive(false);
                }
            }
            
            Productions.Production pd = Singleton<UnitProductionManager>.Instance.getProduction(_barrack.getID());
            Productions.UnitProduction unitProduction = (Productions.UnitProduction)pd;
            
            workloadUnitProduction = unitProduction.getUnitPrototypes()[0].count;
        }

        int currentOccupationUnitsBarrack = workloadUnitProduction + Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
        int maxOccupationUnitsBarrack = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);

        KeyValuePair<string, string> pair1 = new KeyValuePair<string, string>("<current>", currentOccupationUnitsBarrack.ToString());
        KeyValuePair<string, string> pair2 = new KeyValuePair<string, string>("<count>", maxOccupationUnitsBarrack.ToString());
        string newText = TextModel.findByNameAndReplaceLbs("TID_TUTORIAL_VILLAGE_TRAIN_ARMY_TEXT", new KeyValuePair<string, string>[] { pair1, pair2 });
        
        // The floating text is set only when the replaced string differs from the last one sent.
        if (string.Compare(_lastText, newText) != 0) {
            _tutDir.setFloatingTextText(newText);
            _lastText = newText;
        }
    }
}
