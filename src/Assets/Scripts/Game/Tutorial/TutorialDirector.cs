/*
 * Runs a staged tutorial whose current stage is an integer saved under "TUTURIAL_STEPS". The stage
 * components live on this GameObject and start disabled. Start looks up the shared overlay widgets
 * (text boxes, old guy images, arrows, hands, floating text) and hides them, rescales each stage's
 * screen offsets, then either initialises every stage for a fresh run or resumes at the saved
 * stage through initStep. The onFinish* methods end a stage, pass the list of hidden HUD objects
 * to the next stage, schedule its start through GlobalTimePlanner, and in most cases save the new
 * step. finishAllTutorialDelayed turns the HUD back on, saves Finish and destroys the tutorial
 * layer.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;




public class TutorialDirector : Singleton<TutorialDirector>
{
	
    /// <summary>
    /// The values are implicit, from battle = 0 to Finish = 5, and are saved as integers, so
    /// reordering or inserting members changes how existing saves are read. Start also depends on
    /// this order when it compares the saved state with battle.
    /// </summary>
    public enum State
    {
        battle,
        village,
        rechargeMana,
        buildTower,
        setName,
        Finish
    };

    /// <summary>
    /// With nothing saved the default "0" gives battle. int.Parse throws on a non-numeric string,
    /// and a number above 5 casts to a State that has no named member.
    /// </summary>
    public State getState()
    {
        return (State)int.Parse(SaveSys.getString("TUTURIAL_STEPS", "0", SaveSys.Mode.Local));
    }

    //reference screen
    public float _refX;
    public float _refY;
    //ratio
    public float RX;
    /// <summary>
    /// Start sets RX and RY once to Screen size divided by the reference size. modAllPublicVars
    /// multiplies the stage offsets by them.
    /// </summary>
    public float RY;

    TutorialBattle _battle;
    TutorialBigMap _bigMap;
    TutorialVillageTrainArmy _villageTrainArmy;
    TutorialVillageRechargeMana _villageRechargeMana;

    TutorialVillageBuildTower _villageBuildTower;
    TutorialVillageSetNameTutorial _villageSetName;

    TutorialVillageEndingTutorial _villageEndingTutorial;

    /// <summary>
    /// The TutorialGUI widgets are fetched once in Start from the "GUI" node or the "WorldGUI"
    /// node, and every show/set helper below only forwards to one of them.
    /// </summary>
    TutorialGUI _background;
    TutorialGUI _text;
    TutorialGUI _textRight;
    TutorialGUI _textBox;

    TutorialGUI _oldGuyTutorial;
    TutorialGUI _oldGuyTutorialCaged;
    TutorialGUI _arrow;
    TutorialGUI _arrowWorld;
    TutorialGUI _oldGuyRightTutorial;
    TutorialGUI _textBoxRight;

    TutorialGUI _handScreen;
    TutorialGUI _hand;

    TutorialGUI _handSwipe01;
    TutorialGUI _handSwipe02;
    TutorialGUI _handSwipe03;

    TutorialGUI _floatingText;

    TutorialGUI _handSpell;

    /// <summary>
    /// Holds the text that setText has chosen until the scheduled callback writes it. There is only
    /// one slot, so a second setText that runs before the first delay ends replaces the text the
    /// first callback will show.
    /// </summary>
    string _textToAdd;

    TutorialSetNameDialog _setNameDialog;
    Text _userName;

    /// <summary>
    /// Selects which of TutorialText1..3 the next setText call returns. 4 means no texts are left.
    /// The counter is shared by the left and right panels.
    /// </summary>
    int _textNum;
    /// <summary>
    /// Holds the HUD objects hidden by hideGUIElements, plus the home button that onFinishBigMap
    /// adds. finishAllTutorialDelayed reactivates them. It stays null until hideGUIElements runs.
    /// </summary>
    private List<GameObject> _objectsToEnableGUI;

    List<GameObject> _objectsToEnable;

    void Start()
    {
        // The flag is set before anything else, and it is cleared in finishAllTutorialDelayed, or
        // in OnDestroy if the layer is destroyed early.
        Singleton<GameInfo>.Instance.playingTutorial = true;
        _battle = gameObject.GetComponent<TutorialBattle>();
        // Every stage component is disabled right after it is fetched, so no stage's Update-driven
        // logic runs until a start method or a finish handler picks it.
        _battle.enabled = false;
        _bigMap = gameObject.GetComponent<TutorialBigMap>();
        _bigMap.enabled = false;
        _villageTrainArmy = gameObject.GetComponent<TutorialVillageTrainArmy>();
        _villageTrainArmy.enabled = false;

        _villageRechargeMana = gameObject.GetComponent<TutorialVillageRechargeMana>();
        _villageRechargeMana.enabled = false;

        _villageBuildTower = gameObject.GetComponent<TutorialVillageBuildTower>();
        _villageBuildTower.enabled = false;

        _villageSetName = gameObject.GetComponent<TutorialVillageSetNameTutorial>();
        _villageSetName.enabled = false;

        _villageEndingTutorial = gameObject.GetComponent<TutorialVillageEndingTutorial>();
        _villageEndingTutorial.enabled = false;

		// The GUI node is normally a sibling of this object. If it is missing, the grandparent is
		// searched. If both lookups fail, the Find calls below throw.
		Transform gui = transform.parent.Find("GUI");
		if (gui == null)
		{
			gui = transform.parent.parent.Find("GUI");
		}
        _background = gui.Find("Background").GetComponent<TutorialGUI>();
        _text = gui.Find("Images/TextBox/Text").GetComponent<TutorialGUI>();
        _text.init();
        _textRight = gui.Find("Images/TextBoxRight/Text").GetComponent<TutorialGUI>();
        _textRight.init();
        _textBox = gui.Find("Images/TextBox").GetComponent<TutorialGUI>();
        _textBox.init();

        _oldGuyTutorial = gui.Find("Images/oldGuy").GetComponent<TutorialGUI>();
        _oldGuyTutorial.init();
        _oldGuyTutorialCaged = gui.Find("Images/oldGuyCaged").GetComponent<TutorialGUI>();
        _oldGuyTutorialCaged.init();

        _arrow = gui.Find("Images/arrow").GetComponent<TutorialGUI>();
        _arrow.init();

        _handScreen = gui.Find("Images/Hand").GetComponent<TutorialGUI>();
        _handScreen.init();

        _handSpell = gui.Find("Images/HandSpell").GetComponent<TutorialGUI>();
        _handSpell.init();

        _floatingText = gui.Find("Images/FloatingText").GetComponent<TutorialGUI>();
        _floatingText.init();

        _textBoxRight = gui.Find("Images/TextBoxRight").GetComponent<TutorialGUI>();
        _textBoxRight.init();
        _oldGuyRightTutorial = gui.Find("Images/oldGuyRight").GetComponent<TutorialGUI>();
        _oldGuyRightTutorial.init();
        // The world-space arrow and hands sit under "WorldGUI" next to this object, not under the
        // screen GUI node.
        _arrowWorld = transform.parent.Find("WorldGUI/arrow").GetComponent<TutorialGUI>();
        _arrowWorld.init();
        _hand = transform.parent.Find("WorldGUI/Hand").GetComponent<TutorialGUI>();
        _hand.init();
        _handSwipe01 = transform.parent.Find("WorldGUI/HandSwipe01").GetComponent<TutorialGUI>();
        _handSwipe02 = transform.parent.Find("WorldGUI/HandSwipe02").GetComponent<TutorialGUI>();
        _handSwipe03 = transform.parent.Find("WorldGUI/HandSwipe03").GetComponent<TutorialGUI>();

        _setNameDialog = gui.Find("TutorialSetNameDialog").GetComponent<TutorialSetNameDialog>();
        _userName = _setNameDialog.transform.Find("Dialog/Content/InputField/Text").GetComponent<Text>();
       
		// Every widget must already be assigned here, because hideAll touches all of them.
		hideAll(true);

        // This is a float division, so a width of 1920 with _refX = 1280 gives RX = 1.5. A
        // reference size of 0 gives Infinity.
        RX = Screen.width / _refX;
        RY = Screen.height / _refY;
        // This must run after RX and RY are set and after the stage components are fetched, and
        // only once, because it scales the stored values in place.
        modAllPublicVars();

        State state = (State)int.Parse(SaveSys.getString("TUTURIAL_STEPS", "0", SaveSys.Mode.Local));
        // For a fresh run (0 saved) every stage is initialised, and the battle only starts later,
        // when onStartTutorial receives the battle-map-loaded event.
        if (state <= State.battle)
        {
            _battle.init();

            _bigMap.init();

            _villageTrainArmy.init();

            _villageRechargeMana.init();

            _villageBuildTower.init();

            _villageSetName.init();

            _villageEndingTutorial.init();
        }
        else
        {

            // For a saved stage, the HUD is hidden and the matching stage is resumed. A saved
            // Finish matches no case in initStep, so nothing starts.
            initStep(state);
        }

        // This subscription happens in both branches. onStartTutorial and finishAllTutorialDelayed
        // both remove it.
        Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded += onStartTutorial;
    }

    /// <summary>
    /// Each case hides the HUD elements for its step, gives that list to the resumed stage,
    /// initialises that stage and the later ones, and then starts it. Earlier stages are not
    /// initialised. State.battle and State.Finish have no case.
    /// </summary>
    private void initStep(State step)
    {
        switch (step)
        {
            case State.village:
                    _villageTrainArmy.init();
                    // Village is step 1, so the full set of HUD elements is hidden.
                    hideGUIElements(1);
                    _villageTrainArmy.setGUIObjects(_objectsToEnableGUI);
                    _villageTrainArmy.startTrainArmy();

                    _villageRechargeMana.init();

                    _villageBuildTower.init();

                    _villageSetName.init();

                    _villageEndingTutorial.init();
                break;
            case State.rechargeMana:

                // The list is handed over before init here, while the village case calls init
                // first. Keep each case's order when editing, since the effect of swapping them
                // depends on the stage's own code.
                hideGUIElements(2);
                _villageRechargeMana.setGUIObjects(_objectsToEnableGUI);
                _villageRechargeMana.init();

                _villageBuildTower.init();

                _villageSetName.init();

                _villageEndingTutorial.init();
                _villageRechargeMana.startRechargeMana();

                break;
            case State.buildTower:

                hideGUIElements(3);
                _villageBuildTower.setGUIObjects(_objectsToEnableGUI);
                _villageBuildTower.init();

                _villageSetName.init();

                _villageEndingTutorial.init();
                _villageBuildTower.startBuildTower();

                break;
            case State.setName:

                hideGUIElements(4);
                _villageSetName.setGUIObjects(_objectsToEnableGUI);
                _villageSetName.init();

                _villageEndingTutorial.init();
                _villageSetName.startSetName();

                break;
        }
    }

    /// <summary>
    /// The thresholds add up, so a lower step hides more. Step 1 gives 25 paths, with
    /// BuilderCounter listed twice. Step 2 gives 16 (mana, 4 from the step-3 group and 11 common).
    /// Step 3 gives 15 and step 4 gives 11. 20 is only the initial capacity.
    /// </summary>
    public void hideGUIElements(int currentStep)
    {
        IList<string> guiElements = new List<string>(20);

        if (currentStep <= 1)
        {
            guiElements.Add("HUD/Counters/RightTopCounters/GoldCounter");
            guiElements.Add("HUD/Counters/RightTopCounters/FoodCounter");
            guiElements.Add("HUD/Counters/RightTopCounters/StoneCounter");
            guiElements.Add("HUD/Counters/RightTopCounters/GemsCounter");
            guiElements.Add("HUD/Counters/RightTopCounters/BuilderCounter");
            guiElements.Add("HUD/Counters/RightTopCounters/ClanButton");
            guiElements.Add("HUD/Counters/PoblationCounter");
            guiElements.Add("HUD/Counters/CrownsCounter");

            guiElements.Add("HUD/Buttons/QuestAvaliableButton");
        }

        if (currentStep <= 2)
        {
            guiElements.Add("HUD/Counters/ManaCounter");
        }

        if (currentStep <= 3)
        {
            guiElements.Add("HUD/Counters/RightTopCounters/BuilderCounter");
            guiElements.Add("HUD/Counters/ExpCounter");

            guiElements.Add("HUD/Texts");

            guiElements.Add("HUD/Buttons/ShopButton");
        }

        guiElements.Add("HUD/Counters/ShieldCounter");
        guiElements.Add("HUD/Buttons/MapButton");
        guiElements.Add("HUD/Buttons/BattleLogButton");
        guiElements.Add("HUD/Buttons/SettingButton");
        guiElements.Add("HUD/Buttons/GoToSectorButton");
        guiElements.Add("HUD/Buttons/QuestGuyButton");
        guiElements.Add("HUD/Buttons/MarchButtons");
        guiElements.Add("HUD/Buttons/QuestLogButton");
        guiElements.Add("HUD/Buttons/QuestCompletedLogButton");
        guiElements.Add("HUD/Buttons/InventoryButton");
        guiElements.Add("HUD/Chat");


        // The list is replaced on every call, so objects hidden by an earlier call are no longer
        // in it and will not be reactivated at the end.
        _objectsToEnableGUI = new List<GameObject>(guiElements.Count);
        for (int i = 0; i < guiElements.Count; i++)
        {
            // Transform.Find returns null for a path that does not exist, so a renamed HUD node
            // makes .gameObject throw here.
            var obj = Singleton<GUIManager>.Instance.transform.Find(guiElements[i]).gameObject;

            obj.SetActive(false);

            _objectsToEnableGUI.Add(obj);
        }
    }

    public void showOldGuyImage(bool show, float delay = 0)
    {
        _oldGuyTutorial.show(show, delay);
    }

    public void showOldGuyRightImage(bool show, float delay = 0)
    {
        _oldGuyRightTutorial.show(show, delay);
    }

    public void flipOldGuyImage(bool original = false)
    {
        _oldGuyTutorial.flip(original);
    }

    public void showOldGuyCagedImage(bool show, float delay = 0)
    {
        _oldGuyTutorialCaged.show(show, delay);
    }

    public void flipOldGuyCagedImage(bool original = false)
    {
        _oldGuyTutorialCaged.flip(original);
    }

    public void showTextBox(bool show, float delay = 0, bool force = false)
    {
        _textBox.show(show, delay, force);
    }
    public void showTextBoxRight(bool show, float delay = 0, bool force = false)
    {
        _textBoxRight.show(show, delay, force);
    }

    /// <summary>
    /// Activates the GameObject directly instead of using the widget's show animation. Activating
    /// it resets the counter, so the next setText starts at TutorialText1.
    /// </summary>
    public void showText(bool show, float delay = 0)
    {
        _text.gameObject.SetActive(show);
        if (show)
        {
            _textNum = 1;
        }
    }

    public void showTextRight(bool show, float delay = 0)
    {
        _textRight.gameObject.SetActive(show);
        if (show)
        {
            _textNum = 1;
        }
    }

    /// <summary>
    /// Returns the next of up to three texts of the model named TID, and false once they are used
    /// up. The counter resets only when the chosen panel is inactive. Example: on a hidden panel,
    /// the first call shows Text1, the second shows Text2, the third shows Text3, and the fourth
    /// returns false. If Text2 is empty, the second call sets the counter to 4 and returns false,
    /// and so does every later call until the panel is reshown. Switching to another TID while the
    /// panel stays active does not reset the counter.
    /// </summary>
    public bool setText(string TID, float delay = 0, bool right = true)
    {
        if (right)
        {
            if (!_textRight.isActiveAndEnabled)
            {
                showTextRight(true, 0);
                _textNum = 1;
            }
        }
        else
        {
            if (!_text.isActiveAndEnabled)
            {
                showText(true, 0);
                _textNum = 1;
            }
        }

        string text;

        var model = TutorialEventModel.findByProperty("Name", TID);

        if (_textNum == 1)
        {
            text = model.TutorialText1;
            _textNum = 2;
        }
        else if (_textNum == 2)
        {
            text = model.TutorialText2;
            _textNum = 3;
        }
        else if (_textNum == 3)
        {
            text = model.TutorialText3;
            _textNum = 4;
        }
        else
        {
            return false;
        }

        if (string.IsNullOrEmpty(text))
        {
            _textNum = 4;
            return false;
        }

        // Label substitution happens before the delay, so the callback only assigns the finished
        // string.
        text = TextModel.findByNameAndReplaceLbs(text);

        _textToAdd = text;
        if (right)
        {
            // Returns true immediately, but the text only appears when the planner fires after
            // delay.
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, () => setTextRightDelayed(), delay);
        }
        else
        {
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, () => setTextLeftDelayed(), delay);
        }

        return true;
    }

    private void setTextRightDelayed()
    {
        _textRight.setText(_textToAdd);
    }

    private void setTextLeftDelayed()
    {
        _text.setText(_textToAdd);
    }

    public void showBackground(bool show, float delay = 0)
    {
        _background.show(show, delay);
    }

    public void showArrow(bool show, float delay = 0, bool force = false)
    {
        _arrow.show(show, delay, force);
    }

    public TutorialGUI getArrowWorld()
    {
        return _arrowWorld;
    }

    public void showArrowWorld(bool show, float delay = 0, bool force = false)
    {
        _arrowWorld.show(show, delay, force);
    }

    public void setArrowPosition(Vector3 position)
    {
        _arrow.setPosition(position);
    }

    /// <summary>
    /// _arrow must hold a TutorialGUIArrowScreen component, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public void setArrowScreenMovement(Vector2 newMov)
    {
        ((TutorialGUIArrowScreen)_arrow).setMovement(newMov);
    }

    public void setArrowFollow(bool follow, string objetiveName, Vector3 offset)
    {
        if (follow)
        {
            ((TutorialGUIArrowScreen)_arrow).followObjetive(objetiveName, offset);
        }
        else
        {
            ((TutorialGUIArrowScreen)_arrow).stopFollow();
        }
    }

    public void setArrowWorldPosition(Vector3 position)
    {
        _arrowWorld.setPosition(position);
    }

    /// <summary>
    /// The world arrow is also cast to TutorialGUIArrowScreen, so it must have that component even
    /// though it sits under WorldGUI.
    /// </summary>
    public void setArrowWorldFollow(bool follow, string objetiveName, Vector3 offset)
    {
        if (follow)
        {
            ((TutorialGUIArrowScreen)_arrowWorld).followObjetive(objetiveName, offset);
        }
        else
        {
            ((TutorialGUIArrowScreen)_arrowWorld).stopFollow();
        }
    }

    public void setArrowWorldMovement(Vector2 newMov)
    {
        ((TutorialGUIArrowScreen)_arrowWorld).setMovement(newMov);
    }

    public void showFloatingText(bool show, float delay = 0, bool force = false)
    {
        _floatingText.show(show, delay, force);
    }

    public void setFloatingTextPosition(Vector3 position)
    {
        _floatingText.setPosition(position);
    }

    public void setFloatingTextText(string text)
    {
        _floatingText.setText(text);
    }

    public void setHandScreenPosition(Vector3 position)
    {
        _handScreen.setPosition(position);
    }

    public void showHandScreen(bool show)
    {
        _handScreen.show(show, 0, false);
    }


    public void setHandPosition(Vector3 position)
    {
        _hand.setPosition(position);
    }

    public void showHand(bool show)
    {
        _hand.show(show, 0, false);
    }

    public void showHandSwipe01(bool show, float delay = 0, bool force = false)
    {
        _handSwipe01.show(show, delay, force);
    }

    public void showHandSwipe02(bool show, float delay = 0, bool force = false)
    {
        _handSwipe02.show(show, delay, force);
    }

    public void showHandSwipe03(bool show, float delay = 0, bool force = false)
    {
        _handSwipe03.show(show, delay, force);
    }

    public void setHandSwipe01Position(Vector3 position)
    {
        _handSwipe01.setPosition(position);
    }

    public void setHandSwipe02Position(Vector3 position)
    {
        _handSwipe02.setPosition(position);
    }

    public void setHandSwipe03Position(Vector3 position)
    {
        _handSwipe03.setPosition(position);
    }

    public void showHandSpell(bool show, float delay = 0, bool force = false)
    {
        _handSpell.show(show, delay, force);
    }

    public TutorialGUI getBackground()
    {
        return _background;
    }

    public TutorialGUI getHandSpell()
    {
        return _handSpell;
    }

    public void startHandAnimation()
    {
        _hand.startAnimation();
    }

    public void startHandScreenAnimation()
    {
        _handScreen.startAnimation();
    }

    /// <summary>
    /// The force flag is passed through to every widget's show. Start uses true, while the
    /// onFinishBuildTower and finishAllTutorial paths pass false.
    /// </summary>
    public void hideAll(bool force = true)
    {
        _oldGuyTutorialCaged.show(false, 0, force);
        _oldGuyTutorial.show(false, 0, force);
        _textBox.show(false, 0, force);

        _oldGuyRightTutorial.show(false, 0, force);
        _textBoxRight.show(false, 0, force);


        _text.show(false, 0, force);
        _background.show(false, 0, force);
        _arrow.show(false, 0, force);
        _arrowWorld.show(false, 0, force);
        _handScreen.show(false, 0, force);
        _hand.show(false, 0, force);

        _handSwipe01.show(false, 0, force);
        _handSwipe02.show(false, 0, force);
        _handSwipe03.show(false, 0, force);

        _handSpell.show(false, 0, force);
        _floatingText.show(false, 0, force);
     
    }

    /// <summary>
    /// The stage components were fetched from this object's own GameObject, so all three checks
    /// read the activeSelf of that same object and return the same value. They do not check which
    /// stage is enabled.
    /// </summary>
    public bool tutorialIsBattle()
    {
        return _battle.gameObject.activeSelf;
    }
    public bool tutorialIsBigMap()
    {
        return _bigMap.gameObject.activeSelf;
    }
    public bool isTutorialVillageTrainArmy()
    {
        return _villageTrainArmy.gameObject.activeSelf;
    }

    public TutorialBattle getTutorialBattle()
    {
        return _battle;
    }

    public TutorialBigMap getTutorialBigMap()
    {
        return _bigMap;
    }

    public TutorialVillageTrainArmy getTutorialVillageTrainArmy()
    {
        return _villageTrainArmy;
    }

    public TutorialGUI getTextBox()
    {
        return _textBox;
    }

    public TutorialGUI getTextBoxRight()
    {
        return _textBoxRight;
    }

    public TutorialGUI getText()
    {
        return _text;
    }

    public TutorialGUI getHandScreen()
    {
        return _handScreen;
    }

    public TutorialGUI getOldGuyRight()
    {
        return _oldGuyRightTutorial;
    }

    /// <summary>
    /// Unsubscribes first so the battle starts only once, even if the battle map loads again.
    /// </summary>
    public void onStartTutorial()
    {
        Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded -= onStartTutorial;

        // The background is activated but its Image alpha is set to 0, so it is present but
        // invisible when the battle stage starts.
        _background.gameObject.SetActive(true);
        Color color = _background.gameObject.GetComponent<Image>().color;
        color.a = 0;
        _background.gameObject.GetComponent<Image>().color = color;
        _battle.startBattle();
    }

    /// <summary>
    /// Sends the click to the first enabled stage in a fixed priority order. While the big map
    /// stage is enabled, its empty branch absorbs the click. If none of the listed stages is
    /// enabled, nothing happens.
    /// </summary>
    public void clickInBackground()
    {
        if (_battle.enabled)
        {
            _battle.nextText();
        }
        else if (_bigMap.enabled)
        {
        }
        else if (_villageTrainArmy.enabled)
        {
            _villageTrainArmy.nextText();
        }
        else if (_villageBuildTower.enabled)
        {
            _villageBuildTower.nextText();
        }
        else if (_villageSetName.enabled)
        {
            _villageSetName.nextText();
        }
        else if (_villageEndingTutorial.enabled)
        {
            _villageEndingTutorial.nextText();
        }
    }

    /// <summary>
    /// Forwards to clickInBackground only for the battle, build tower, set name and ending stages.
    /// A click on the text box does nothing during train army, big map or recharge mana.
    /// </summary>
    public void clickInTextBox()
    {
        if (_battle.enabled)
        {
            clickInBackground();
        }
        else if (_villageBuildTower.enabled)
        {
            clickInBackground();
        }
        else if (_villageSetName.enabled)
        {
            clickInBackground();
        }
        else if (_villageEndingTutorial.enabled)
        {
            clickInBackground();
        }
    }

    public void clickInOldGuy()
    {
        if (_battle.enabled)
        {
            clickInBackground();
        }
        else if (_villageBuildTower.enabled)
        {
            clickInBackground();
        }
        else if (_villageSetName.enabled)
        {
            clickInBackground();
        }
        else if (_villageEndingTutorial.enabled)
        {
            clickInBackground();
        }
    }

    /// <summary>
    /// Nothing is saved here, so quitting before the village stage restarts from the battle.
    /// </summary>
    public void onFinishBattle()
    {
        _battle.enabled = false;
        _bigMap.startBigMap();
    }

    /// <summary>
    /// The home button is hidden and appended to the shared list so finishAllTutorialDelayed
    /// reactivates it. The list must already exist here.
    /// </summary>
    public void onFinishBigMap()
    {
        CustomEventsSystem.sendEvent_tutorial_step03_goVillage();
        _bigMap.finishTutorial();
        var cCBtn = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
        cCBtn.SetActive(false);
        _objectsToEnableGUI.Add(cCBtn);

        _villageTrainArmy.setGUIObjects(_objectsToEnableGUI);

        TutorialEventModel model = TutorialEventModel.FindByName("Village old guy 1 collect caravan");
        // The train army stage starts after the StartDelay of the named tutorial event. If
        // FindByName returns null, reading StartDelay throws.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), model.StartDelay, () => _villageTrainArmy.startTrainArmy(), model.StartDelay);
    }

    public void onFinishTrainArmy()
    {
        hideAll(true);

        _villageTrainArmy.enabled = false;
        // The hidden-HUD list moves on through the stages: train army hands it to build tower,
        // then build tower hands it to set name.
        _villageBuildTower.setGUIObjects(_villageTrainArmy.getGUIObjects());

        TutorialEventModel model = TutorialEventModel.FindByName("Village old guy 4 build tower");
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), model.StartDelay, () => _villageBuildTower.startBuildTower(), model.StartDelay);

        // Saves buildTower directly, skipping rechargeMana. Saves are written with
        // LocalGoogleCloud mode, while Start reads with Local.
        SaveSys.setString("TUTURIAL_STEPS", ((int)State.buildTower).ToString(), SaveSys.Mode.LocalGoogleCloud);

        CustomEventsSystem.sendEvent_tutorial_step04_trainArmy();
    }

    public void onFinishRechargeMana()
    {
        // hideAll runs before the enabled check, so a repeated call still hides the overlay but
        // does not schedule build tower twice.
        hideAll(true);

        if (!_villageRechargeMana.enabled)
        {
            return;
        }

        _villageRechargeMana.enabled = false;
        _villageBuildTower.setGUIObjects(_villageRechargeMana.getGUIObjects());

        TutorialEventModel model = TutorialEventModel.FindByName("Village old guy 4 build tower");
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), model.StartDelay, () => _villageBuildTower.startBuildTower(), model.StartDelay);

        SaveSys.setString("TUTURIAL_STEPS", ((int)State.buildTower).ToString(), SaveSys.Mode.LocalGoogleCloud);
    }

    public void onFinishBuildTower()
    {
        _villageBuildTower.enabled = false;

        // This is a non-forced hide, unlike the forced one in onFinishTrainArmy.
        hideAll(false);

        _villageSetName.enabled = false;
        _villageSetName.setGUIObjects(_villageBuildTower.getGUIObjects());

        TutorialEventModel model = TutorialEventModel.FindByName("Finish tutorial 1");
        // The set name stage uses the StartDelay of the "Finish tutorial 1" event, the same event
        // onFinishSetNameDelayed uses for the ending.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), model.StartDelay, () => _villageSetName.startSetName(), model.StartDelay);

        SaveSys.setString("TUTURIAL_STEPS", ((int)State.setName).ToString(), SaveSys.Mode.LocalGoogleCloud);

        CustomEventsSystem.sendEvent_tutorial_step05_buildTower();
    }

    public void onFinishSetName()
    {
        onFinishSetNameDelayed();
        // GameObject.Find only finds active objects by name, so this refresh needs an active
        // object named "ExpCounter".
        GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();

    }

    public void onFinishSetNameDelayed()
    {
        _villageSetName.enabled = false;

        // The name is read from the displayed Text of the dialog's input field, sent to the server
        // and stored on the local player. checkCorrectNameAndContinue is not called here.
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.ChangeName, _userName.text);
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(_userName.text);


        TutorialEventModel model = TutorialEventModel.FindByName("Finish tutorial 1");
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), model.StartDelay, () => _villageEndingTutorial.startEndTutorial(), 1);

        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(_userName.text);

    }

    /// <summary>
    /// The non-forced hide gets 0.5 s before the HUD is restored and the layer is removed.
    /// </summary>
    public void finishAllTutorial()
    {
        hideAll(false);
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.5f, () => finishAllTutorialDelayed(), 0.5f);
    }

    public void finishAllTutorialDelayed()
    {
        Singleton<GameInfo>.Instance.playingTutorial = false;

        GUIBuildingButtonsManager gUIBuildingButtonsManager = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        gUIBuildingButtonsManager.showButtonsForAllBuildings(true);
        gUIBuildingButtonsManager.enableAllButtonFuncionality(true);

        var objsToEnable = _objectsToEnableGUI;

        GUISceneActivation guiSceneActivation;
        bool activeAndEnabled = true;

        // The loop runs from the last object to the first. An object with GUISceneActivation first
        // gets sceneLoaded(), then stays active only if that component is active and enabled.
        // isActiveAndEnabled is false while its GameObject is inactive, so the object stays hidden
        // unless sceneLoaded() turned it back on. Objects without that component are simply
        // activated.
        for (int i = objsToEnable.Count - 1; i >= 0; i--)
        {
            guiSceneActivation = objsToEnable[i].GetComponent<GUISceneActivation>();
            if (guiSceneActivation == null) {
                activeAndEnabled = true;
            }
            else {
                guiSceneActivation.sceneLoaded();
                activeAndEnabled = guiSceneActivation.isActiveAndEnabled;
            }

            if (objsToEnable[i].name.CompareTo("QuestAvaliableButton") == 0)
            {
                //No se activa el indicador de misiones disponibles
                activeAndEnabled = false;
            }

            objsToEnable[i].SetActive(activeAndEnabled);
        }

        _villageTrainArmy.finishAllTutorial();
        _villageRechargeMana.finishAllTutorial();
        // Each stage gets its own cleanup call. The set name and ending stages get none here.
        _villageBuildTower.finishAllTutorials();

        GameObject.Find("Chat").GetComponent<GUIChat>().getChatSys().fillMyData();
        CustomEventsSystem.sendEvent_tutorial_step06_playerName();
        // Writing Finish means a later Start resumes at a state that initStep ignores.
        SaveSys.setString("TUTURIAL_STEPS", ((int)State.Finish).ToString(), SaveSys.Mode.LocalGoogleCloud);

        // The whole tutorial layer, the parent of this object, is destroyed after 2 seconds, which
        // also runs OnDestroy. By then playingTutorial is already false.
        DestroyObject(transform.parent.gameObject, 2); //desaparece la capa de tutorial

        // Also removes the handler when the battle-map event never fired. Removing a delegate that
        // is not subscribed has no effect.
        Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded -= onStartTutorial;

    }

    public TutorialSetNameDialog getTutorialSetNameDialog()
    {
        return _setNameDialog;
    }

    /// <summary>
    /// Converts offsets authored for the reference screen to the current screen. Only x and y are
    /// scaled and z is kept. Example: (100, 50, 0) with RX 1.5 and RY 1.2 becomes (150, 60, 0).
    /// Vector3 is a struct, so each value is copied, scaled and written back.
    /// </summary>
    private void modAllPublicVars()
    {
        Vector3 aux;

        aux = _battle._arrowPosOnBarbarianIcon;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _battle._arrowPosOnBarbarianIcon = aux;

        aux = _battle._arrowMovOnBarbarianIcon;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _battle._arrowMovOnBarbarianIcon = aux;

        aux = _battle._arrowPosOnLightingSpell;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _battle._arrowPosOnLightingSpell = aux;

        aux = _battle._arrowMovOnLightingSpell;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _battle._arrowMovOnLightingSpell = aux;

        aux = _bigMap._offsetHomeArrow;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _bigMap._offsetHomeArrow = aux;

        aux = _villageTrainArmy._arrowPosOnBarbarianButton;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageTrainArmy._arrowPosOnBarbarianButton = aux;

        aux = _villageTrainArmy._arrowPosOnFinishNowButton;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageTrainArmy._arrowPosOnFinishNowButton = aux;

        aux = _villageTrainArmy._posTextBarbarianButtonOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageTrainArmy._posTextBarbarianButtonOffset = aux;


        aux = _villageTrainArmy._handScreenOffsetOnBarrackOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageTrainArmy._handScreenOffsetOnBarrackOffset = aux;

        aux = _villageRechargeMana._arrowRechargeManaPosOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageRechargeMana._arrowRechargeManaPosOffset = aux;

        // This field is a Vector2, so it gets its own copy with no z.
        Vector2 aux2 = _villageRechargeMana._arrowRechargeManaMovOffset;
        aux2.Set(aux2.x * RX, aux2.y * RY);
        _villageRechargeMana._arrowRechargeManaMovOffset = aux2;

        aux = _villageBuildTower._arrowShopButtonPosOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowShopButtonPosOffset = aux;

        aux = _villageBuildTower._arrowShopButtonMovOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowShopButtonMovOffset = aux;

        aux = _villageBuildTower._arrowDefenseButtonPosOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowDefenseButtonPosOffset = aux;

        aux = _villageBuildTower._arrowDefenseButtonMovOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowDefenseButtonMovOffset = aux;

        aux = _villageBuildTower._arrowTowerButtonPosOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowTowerButtonPosOffset = aux;

        aux = _villageBuildTower._arrowTowerButtonMovOffset;
        aux.Set(aux.x * RX, aux.y * RY, aux.z);
        _villageBuildTower._arrowTowerButtonMovOffset = aux;
    }

    /// <summary>
    /// During a reload or an application quit nothing is reset. Otherwise a tutorial layer
    /// destroyed midway clears playingTutorial so the flag does not stay set.
    /// </summary>
    private void OnDestroy()
    {
        if ((GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting))
        {
            return;
        }

        if (Singleton<GameInfo>.Instance.playingTutorial)
        {
            Singleton<GameInfo>.Instance.playingTutorial = false;
        }
    }

    Dictionary<EResource, int> _dictionary;

    public void setCaravanLoot(Dictionary<EResource, int> dictionary)
    {
        _dictionary = dictionary;
    }

    /// <summary>
    /// Accepts lengths from 3 to 12 inclusive, counted as string.Length (UTF-16 units). "Al" (2)
    /// shows the too-short message and 13 characters show the too-long one, both in red. Both
    /// failures log the same error and return false. A null text throws at the first Length check.
    /// </summary>
    public bool checkCorrectNameAndContinue(string text)
    {
        if ((text.Length >= 3) && (text.Length <= 12))
        {
            return true;
        }
        if (text.Length < 3)
        {
            string text2 = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
            Singleton<BothGUIManager>.instance.showMessage(text2, Color.red);
        }
        else if (text.Length > 12)
        {
            string text3 = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_MORE_THAN_12_CHAR);
            Singleton<BothGUIManager>.instance.showMessage(text3, Color.red);
        }
        Debug.LogError("text must have between 3 and 12 characters");
        return false;
    }
}
