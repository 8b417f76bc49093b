/*
 * Guides the player through refilling mana at a spell house, one step at a time. Each frame,
 * Update reads the game state: current against maximum mana, whether the spell house is selected,
 * whether the spell dialog is visible or being dragged, any running production, and the spell in
 * equipped slot 1. It then picks one step from a priority chain gated by per-step flags.
 * checkEvents compares that step with the previous frame's and runs the old step's finish handler
 * and the new one's start handler, so handlers run only on changes. init and startRechargeMana
 * must run first, and startEvent19 caches the spell house that later steps read.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialVillageRechargeMana : MonoBehaviour 
{
    public enum Events {NONE, EVENT19,
        EVENT20, EVENT21, EVENT22, EVENT23, EVENT24, EVENT25};
    
    /// <summary>
    /// Fetched from the same GameObject in init. Every arrow, text box and hand-animation call goes
    /// through it, so init must run before the first enabled Update.
    /// </summary>
    private TutorialDirector _tutDir;

    [Header("battle info")]
    public Vector3 _arrowWorldOffset;
    /// <summary>
    /// Screen-space offset added to the arrow in steps 23 and 24.
    /// </summary>
    public Vector3 _arrowScreenOffset;
    [Header("spell house")]
    public Vector3 _arrowSpellBuildPosOffset;
    /// <summary>
    /// Passed to setArrowWorldMovement only when either component is nonzero. A zero vector leaves
    /// the director's arrow movement untouched.
    /// </summary>
    public Vector2 _arrowSpellBuildMovOffset;
    [Header("rechageMana button")]
    public Vector3 _arrowRechargeManaPosOffset;
    /// <summary>
    /// Movement handed to setArrowScreenMovement when step 23 starts.
    /// </summary>
    public Vector2 _arrowRechargeManaMovOffset;
    [Header("rechageMana button")]
    public float _handSpellDialogDelay;

    /// <summary>
    /// A set flag means that step may still be chosen. startRechargeMana sets all seven, and the
    /// class clears only _event19 and _event22, so the other steps stay selectable whenever their
    /// conditions hold.
    /// </summary>
    private bool _event19 = false;
    private bool _event20 = false;
    private bool _event21 = false;
    private bool _event22 = false;
    private bool _event23 = false;
    private bool _event24 = false;
    private bool _event25 = false;

    /// <summary>
    /// Step chosen on the previous frame. checkEvents compares it with _currentEvent to detect
    /// changes.
    /// </summary>
    public Events _lastEvent;
    public Events _currentEvent;

    // Objetos que hay que hacer visibles al final del tutorial //
    List<GameObject> _objectsToEnable;
    
    // Others // 
    private GUIBuildingButtonsManager _buttonsManager;
    private SpellHouse _spellHouse;

    private GUISpellDialog _spellDialog;
    /// <summary>
    /// Looked up lazily while the spell house is producing. It is hidden as soon as it is found and
    /// shown again by step 24.
    /// </summary>
    private GameObject _spellFinishNowButton;
    /// <summary>
    /// Hidden as soon as it is found, and shown again only when step 23 starts.
    /// </summary>
    private GameObject _rechargeManaButton;
    /// <summary>
    /// True while the tutorial text box is hidden because a popup is open. Each branch in Update
    /// therefore acts once per popup opening and once per closing.
    /// </summary>
    private bool _hideForPopUp;

    // Gestion de tutorial ya hecho //
    private GameObject _spellRemoveOneManaButton;
    private bool _alreadyEvent = false;

    /// <summary>
    /// Initializes the tutorial
    /// </summary>
    public void init()
    {
        _tutDir = GetComponent <TutorialDirector>();
    }

    void onBattleMapSceneWasLoaded()
    {
    }

    /// <summary>
    /// Se llama para empezar el tutorial
    /// </summary>
    public void startRechargeMana()
    {
        // Setting enabled lets Unity call Update. The step flags then drive which step Update
        // selects.
        enabled = true;
        _event19 = true;
        _event20 = true;
        _event21 = true;
        _event22 = true;
        _event23 = true;
        _event24 = true;
        _event25 = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!enabled)
            return;
        // True while mana is below its maximum, for example 30 of 50. This flag gates steps 20, 21
        // and 25 as well as the completion check.
        bool needManaHero = true;
        bool villageWindowOpened = false;
        bool spellDialogOpened = false;
        bool productionInSpellHouse = false;
        bool productinFinished = false;
        bool handSpellEquipedEmpty = true;
        bool spellDialogDragging = false;

        needManaHero = (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA) <
                                            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA) );

        if (_spellHouse != null)
        {
            villageWindowOpened = _spellHouse.getController().isSelected();
            int nManaFromSpell = 0;
            // Production values count only while the spell house has an active production.
            // Otherwise nManaFromSpell stays 0.
            if(Singleton<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID()))
            {
                if(_spellFinishNowButton == null)
                {
                    _spellFinishNowButton = GameObject.Find("FinishNowButton");
                    if(_spellFinishNowButton != null)
                    {
                        _spellFinishNowButton.SetActive(false);
                    }
                }

                Productions.ResourceProduction production =(Productions.ResourceProduction) Singleton<UnitProductionManager>.Instance.getProduction(_spellHouse.getID());
                // True while more than one second of production remains. For example, remainingSec
                // 5 gives true and 1 gives false. Step 24 requires it.
                productinFinished = production.remainingSec > 1;
                nManaFromSpell = production.nResourceUnits;
            }
            // True when current mana plus the units still being produced stays below the maximum.
            // With max 50 and current 30, producing 10 gives true, which allows step 23. Producing
            // 20 gives false, since 50 is not below 50, which allows step 24.
            productionInSpellHouse =  ((nManaFromSpell +
                                            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA)) <
                                             Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA) ) ;

        }

        if(_spellDialog != null)
        {
            // While the dialog is not yet cached, dragging keeps its false default. On the frame
            // the dialog is found, only visibility is read.
            spellDialogOpened = _spellDialog.isVisible();
            spellDialogDragging = _spellDialog.isDragging();
        }
        else
        {
            var obj = GameObject.Find("SpellDialog");
            if(obj != null)
            {

                _spellDialog = obj.GetComponent<GUISpellDialog>();
                spellDialogOpened = _spellDialog.isVisible();
                // The info button stays disabled until finishAllTutorial re-enables it.
                _spellDialog.enableInfoButton(false);
            }
        }

        if(_rechargeManaButton == null)
        {
            _rechargeManaButton = GameObject.Find("ButtonRechargeMana");
            if(_rechargeManaButton!= null)
            {
                _rechargeManaButton.SetActive(false);
            }
        }

        // Once slot 1 holds a spell, _event22 is cleared, so the drag-hand step cannot be chosen
        // again.
        handSpellEquipedEmpty = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpellByPos(1) ==  TID.TID_NONE;
        if(!handSpellEquipedEmpty)
        {
            _event22 = false;
        }


        // The first matching branch wins, so order matters. Step 23 also requires _event22 to be
        // cleared, so the recharge arrow appears only after a spell is equipped.
        if(_event19)
        {
            _currentEvent = Events.EVENT19;
        }
        else if(_event20 && !villageWindowOpened && needManaHero && !spellDialogOpened)
        {
            _currentEvent = Events.EVENT20;
        }
        else if(_event21 && villageWindowOpened && needManaHero && !spellDialogOpened)
        {
            _currentEvent = Events.EVENT21;
        }
        else if(_event22 && spellDialogOpened && !spellDialogDragging && handSpellEquipedEmpty)
        {
            _currentEvent = Events.EVENT22;
        }
        else if(_event23 && spellDialogOpened && productionInSpellHouse && !_event22)
        {
            _currentEvent = Events.EVENT23;
        }
        else if(_event24 && spellDialogOpened && !productionInSpellHouse && productinFinished)
        {
            _currentEvent = Events.EVENT24;
        }
        else if(_event25 && spellDialogOpened && !needManaHero)
        {
            _currentEvent = Events.EVENT25;
        }
        else
        {
            _currentEvent = Events.NONE;
        }

        // This must run before _lastEvent is overwritten. Otherwise the transition would be lost.
        checkEvents();

        _lastEvent = _currentEvent; 


        // With mana full, the tutorial finishes once the spell dialog is hidden, or immediately if
        // the dialog was never found.
        if(!needManaHero)
        {
            if(_spellDialog != null)
            {
                if(!_spellDialog.isVisible())
                {
                    finishTutorialRechargeMana();
                }
            }
            else
            {
                finishTutorialRechargeMana();
            }
        }

        // Hides the text box and portrait while any popup is open and shows them again when it
        // closes. _hideForPopUp records which state was last applied.
        if (Singleton<GUIManager>.Instance != null)
        {
            if (Singleton<GUIManager>.Instance.isSomePopUpOpen() && !_hideForPopUp)
            {
                if (_tutDir.getTextBox().isVisible())
                {
                    _tutDir.showTextBox(false, 0.0f, false);
                    _tutDir.showOldGuyImage(false, 0.0f);
                }

                _hideForPopUp = true;
            }
            else if (!Singleton<GUIManager>.Instance.isSomePopUpOpen() && _hideForPopUp)
            {
                if (!_tutDir.getTextBox().isVisible())
                {
                    _tutDir.showTextBox(true, 0.0f, false);
                    _tutDir.showOldGuyImage(true, 0.0f);
                }

                _hideForPopUp = false;
            }
        }
    }

    public void checkEvents()
    {
        // Nothing happens while the step is unchanged. On a change, the previous step is finished
        // before the next one starts, and NONE routes to noEvent.
        if(_lastEvent != _currentEvent)
        {
            switch(_lastEvent){
                case Events.EVENT19: finishEvent19(); break;
                case Events.EVENT20: finishEvent20(); break;
                case Events.EVENT21: finishEvent21(); break;
                case Events.EVENT22: finishEvent22(); break;
                case Events.EVENT23: finishEvent23(); break;
                case Events.EVENT24: finishEvent24(); break;
                case Events.EVENT25: finishEvent25(); break;
                default:break;
            }

            switch(_currentEvent){
                case Events.EVENT19: startEvent19(); break;
                case Events.EVENT20: startEvent20(); break;
                case Events.EVENT21: startEvent21(); break;
                case Events.EVENT22: startEvent22(); break;
                case Events.EVENT23: startEvent23(); break;
                case Events.EVENT24: startEvent24(); break;
                case Events.EVENT25: startEvent25(); break;
                case Events.NONE: noEvent(); break;
                default:break;
            }
        }
    }

    public void startEvent19()
    {


        //show the spell button
        _buttonsManager = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        // Unlocks the spell house button, then caches the first spell house on the map. Update
        // starts reading that building's selection and production on the next frame.
        _buttonsManager.enableButtonForBuilding(TID.TID_BUILDING_SPELL_HOUSE);

        _spellHouse = (SpellHouse)Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        showObjectHiddenWithName("ManaCounter");
        // Clearing the flag lets the priority chain move past step 19 on the next frame.
        _event19 = false;
    }

    public void finishEvent19()
    {
        
    }

    public void startEvent20()
    {
        //show arrows
        Vector3 pos = (Vector3)_spellHouse.getCenter();
        // The arrow follows the spell house by its GameObject name, and its initial position is
        // placed from the building's center with the same combined offset.
        _tutDir.setArrowWorldFollow(true, _spellHouse.name, _arrowWorldOffset + _arrowSpellBuildPosOffset);
        _tutDir.showArrowWorld(true, 0.0f, false);
        if(_arrowSpellBuildMovOffset.x != 0 || _arrowSpellBuildMovOffset.y != 0)
            _tutDir.setArrowWorldMovement(_arrowSpellBuildMovOffset);
        _tutDir.setArrowWorldPosition(pos + _arrowWorldOffset + _arrowSpellBuildPosOffset);
        
        //show texts
        if (!_tutDir.getTextBox().isVisible())
        {
            _tutDir.showOldGuyImage(true, 0.0f);
            _tutDir.showTextBox(true, 0.0f, false);
        }

        _tutDir.showText(true, 0.0f);
        // Sets the recharge text, since _event20 is still set here.
        nextText();
	}

    public void finishEvent20()
    {
        //hide arrow
        _tutDir.showArrowWorld(false, 0.0f, true);
    }

    public void startEvent21()
    {
        //show arrow
        Vector3 wp = Vector3.zero;
        // The arrow follows the SpellsButton object with no offset.
        _tutDir.setArrowWorldFollow(true, "SpellsButton", wp);
        _tutDir.showArrowWorld(true, 0.0f, false);
        //show text
        if (!_tutDir.getTextBox().isVisible())
        {
            _tutDir.showOldGuyImage(true, 0.0f);
            _tutDir.showTextBox(true, 0.0f, false);

            // The text is set only when it is not already visible, so reopening the box does not
            // reset it.
            if(!_tutDir.getText().isVisible())
                nextText();
        }
        
    }

    public void finishEvent21()
    {
        //hide arrows
        _tutDir.showArrowWorld(false, 0.0f, true);
    }

    public void startEvent22()
    {
        // The recharge button is hidden during the drag hint. The hand animation starts after
        // _handSpellDialogDelay through the time planner.
        if (_rechargeManaButton != null)
            _rechargeManaButton.SetActive(false);

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _handSpellDialogDelay, new InvokeTimeFinish(startEvent22Delayed), _handSpellDialogDelay);
       
    }
    public void startEvent22Delayed()
    {
        RectTransform rect = GameObject.Find("Spell Heal").GetComponent<RectTransform>();
        Vector3 pos = rect.position;
        // Shifts each position left by half its scaled width and up by half its scaled height. For
        // example, position (100,200), size (80,40) and scale 1 give (60,220). The hand moves from
        // the Spell Heal corner to the SpellForBattle02 corner.
        float X = pos.x - ((rect.sizeDelta.x * rect.lossyScale.x) / 2.0f);
        float y = pos.y + ((rect.sizeDelta.y * rect.lossyScale.y) / 2.0f);
        float Z = pos.z;
       
        pos = new Vector3(X, y, Z);

        rect = GameObject.Find("SpellForBattle02").GetComponent<RectTransform>();

        Vector3 pos2 = rect.position;
        X = pos2.x - ((rect.sizeDelta.x * rect.lossyScale.x) / 2.0f);
        y = pos2.y + ((rect.sizeDelta.y * rect.lossyScale.y) / 2.0f);
        Z = pos2.z;
        pos2 = new Vector3(X, y, Z);

        TutorialGUIHandSpellDialog dialog = _tutDir.getHandSpell() as TutorialGUIHandSpellDialog;
        dialog.setFirstPos(pos);
        dialog.setLastPos(pos2);
        dialog.startAnimation();
        dialog.show(true, 0.0f, false);
    }

    public void finishEvent22()
    {
        // Re-checks slot 1 on leaving the step, so an equipped spell keeps step 22 from
        // restarting.
        bool handSpellEquipedEmpty = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpellByPos(1) ==  TID.TID_NONE;
        if(!handSpellEquipedEmpty)
        {
            _event22 = false;
        }

        //stop the dialog
        TutorialGUIHandSpellDialog dialog = _tutDir.getHandSpell() as TutorialGUIHandSpellDialog;
        dialog.finishAnimation();
        dialog.show(false, 0.0f, false);
    }

    public void startEvent23()
    {
        //hide texts
        _tutDir.showOldGuyImage(false, 0.0f);
        _tutDir.showTextBox(false, 0.0f, false);


        //show arrow
        _rechargeManaButton.SetActive(true);
        Vector3 pos = GameObject.Find("ManaButtonBackground").transform.position;
        _tutDir.setArrowScreenMovement(_arrowRechargeManaMovOffset);
        Vector3 wp = (_arrowRechargeManaPosOffset);

            
        _tutDir.setArrowFollow(true, "ManaButtonBackground", _arrowScreenOffset + wp);
        
        _tutDir.showArrow(true, 0.0f, false);
    }

    public void finishEvent23()
    {
        //hide arrow
         _tutDir.showArrow(false, 0.0f, true);
    }

    public void startEvent24()
    {
        //hide texts
        _tutDir.showOldGuyImage(false, 0.0f);
        _tutDir.showTextBox(false, 0.0f, false);

        //show arrow
        _spellFinishNowButton.SetActive(true);

        _spellRemoveOneManaButton = GameObject.Find("Remove");
        // Holding Remove is blocked during this step and restored in finishEvent24.
        _spellRemoveOneManaButton.GetComponent<GUIHoldElement>().enabled = false;

        Vector3 pos = _spellFinishNowButton.transform.position;
        // Places the arrow 20 units above the finish-now button.
        Vector3 mov = Vector3.up *20;
        _tutDir.setArrowPosition(pos + _arrowScreenOffset + mov);
        _tutDir.setArrowWorldFollow(true, _spellFinishNowButton.name, _arrowScreenOffset + mov);
        _tutDir.showArrow(true, 0.0f, false);
    }

    public void finishEvent24()
    {
        //hide arrow
        _tutDir.showArrow(false, 0.0f, true);

        _spellRemoveOneManaButton.GetComponent<GUIHoldElement>().enabled = true;
       
    }

    public void startEvent25()
    {
        GameObject exit = GameObject.Find("Exit");
        
        Vector3 pos = exit.transform.position;
        // Moves the arrow to the Exit button's left edge by half its scaled width. For example,
        // width 100 and scale 0.5 give 25 units to the left.
        Vector3 mov = Vector3.left * exit.GetComponent<RectTransform>().sizeDelta.x * .5f * exit.transform.lossyScale.x;
        _tutDir.setArrowPosition(pos + mov);
        _tutDir.setArrowWorldFollow(true, "Exit", mov);


        //show arrow
        _tutDir.showArrow(true, 0.0f, false);
    }

    public void finishEvent25()
    {
        //hide arrow
        _tutDir.showArrow(false, 0.0f, true);

        // Leaving step 25 ends the whole recharge tutorial.
        finishTutorialRechargeMana();
    }

    public void finishTutorialRechargeMana()
    {
        // Resets the popup flag and hides the arrow before notifying the director through
        // onFinishRechargeMana.
        _hideForPopUp = false;
        _tutDir.showArrow(false, 0.0f, true);

        _tutDir.onFinishRechargeMana();
        if (_alreadyEvent) return;
        _alreadyEvent = true;
    }

    public void noEvent()
    {

    }

    // Controla los textos
    public void nextText()
    {
        // Sets the one recharge text key through TutorialDirector.setText while _event20 or
        // _event21 is set.
        if (_event20 || _event21)
        {
            _tutDir.setText("Village old guy 3 recharge mana", 0.0f, false);
        }
    }

    /// <summary>
    /// Returns the current tutorial event.
    /// </summary>
    public Events getCurrentEvent()
    {
        return _currentEvent;
    }

    /// <summary>
    /// Sets the active GUI objects.
    /// </summary>
    /// <param name="guiObjects"></param>
    public void setGUIObjects(List<GameObject> guiObjects)
    {
        _objectsToEnable = guiObjects;
    }

    public List<GameObject> getGUIObjects()
    {
        return _objectsToEnable;
    }

    /// <summary>
    /// Activates a the object with the param name.
    /// </summary>
    public void showObjectHiddenWithName(string name)
    {
        bool found = false;
        // The found check ends the loop right after the RemoveAt, so removing an entry never
        // disturbs the iteration. With no matching name, nothing changes.
        for(int i = 0; !found && i < _objectsToEnable.Count; i++)
        {
            if (_objectsToEnable[i].name == name)
            {
                _objectsToEnable[i].SetActive(true);
                _objectsToEnable.RemoveAt(i);
                found = true;
            }
        }
    }

    /// <summary>
    /// Called when all the tutorial is done.
    /// </summary>
    public void finishAllTutorial()
    {
       // Restores the info button that Update disabled when it first found the spell dialog.
       if(_spellDialog != null)     
            _spellDialog.enableInfoButton(true);
    }
}
