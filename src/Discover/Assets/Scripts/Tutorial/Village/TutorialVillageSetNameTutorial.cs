/*
 * Runs a two-step tutorial: an introductory text, then a dialog that asks the player for a name.
 * Update selects EVENT55 while _event55 is set, then EVENT56 while _event56 is set, and otherwise
 * NONE. checkEvents runs finish and start handlers only when that choice changes. nextText clears
 * _event55 once setText returns false. clickInDone clears _event56 when the director accepts the
 * name, which hides the dialog and calls onFinishSetName.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialVillageSetNameTutorial : MonoBehaviour 
{
    public enum Events {NONE, EVENT55, EVENT56};

    private TutorialDirector _tutDir;

    /// <summary>
    /// Both flags are set by startSetName. _event55 is cleared by nextText and _event56 by
    /// clickInDone.
    /// </summary>
    private bool _event55 = false;
    private bool _event56 = false;

    public Events _lastEvent;
    public Events _currentEvent;

    // Objetos que hay que hacer visibles al final del tutorial //
    List<GameObject> _objectsToEnable;

    /// <summary>
    /// While false, nextText does nothing. This blocks advancing the text during the intro
    /// animation.
    /// </summary>
    bool _clickable = true;


    /// <summary>
    /// Extra seconds added to the delay before text can be advanced.
    /// </summary>
    public float _timeToFinishTutorial;
    /// <summary>
    /// Initializes the tutorial
    /// </summary>
    public void init()
    {
        _tutDir = GetComponent <TutorialDirector>();
    }

    /// <summary>
    /// Se llama para empezar el tutorial
    /// </summary>
    public void startSetName()
    {
        base.enabled = true;
        _event55 = true;
        _event56 = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!enabled)
            return;

        if(_event55)
        {
            _currentEvent = Events.EVENT55;
        }  else if(_event56)
        {
            _currentEvent = Events.EVENT56;
        }

        else
        {
            _currentEvent = Events.NONE;
        }

        checkEvents();

        _lastEvent = _currentEvent;
    }

    public void checkEvents()
    {
        if(_lastEvent != _currentEvent)
        {
            switch(_lastEvent){
                case Events.EVENT55: finishEvent55(); break;
                case Events.EVENT56: finishEvent56(); break;
                default:break;
            }

            switch(_currentEvent){
                case Events.EVENT55: startEvent55(); break;
                case Events.EVENT56: startEvent56(); break;
                case Events.NONE: noEvent(); break;
                default:break;
            }
        }
    }

    public void startEvent55()
    {
        // Only starts when the box is hidden. Otherwise no text is set and no timer is registered.
        if (!_tutDir.getTextBox().isVisible())
        {
            _tutDir.showText(true, 0.0f);
            _tutDir.showBackground(true, 0.0f);
            _tutDir.showOldGuyImage(true, 1.0f);
            _tutDir.showTextBox(true, 1.0f, false);
            // nextText runs before _clickable is cleared on the following lines, so the first text
            // is set.
            nextText();
            // Delay is twice the box animation time plus _timeToFinishTutorial. For example, 0.5
            // and 2 give 3 seconds before nextText responds again.
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _tutDir.getTextBox().getAnimationTime()*2 +_timeToFinishTutorial, new InvokeTimeFinish(startEvent55Delayed), _tutDir.getTextBox().getAnimationTime());
            _clickable = false;
        }
    }

    public void startEvent55Delayed()
    {
        _clickable = true;
    }

    public void finishEvent55()
    {
        _tutDir.showOldGuyImage(false, 0.0f);
        _tutDir.showTextBox(false, 0.0f, false);
       
    }

    public void startEvent56()
    {
        _tutDir.getTutorialSetNameDialog().show(true);
    }

    public void finishEvent56()
    {
        _tutDir.getTutorialSetNameDialog().hide();
        _tutDir.onFinishSetName();
    }

    public void noEvent()
    {

    }

    // Controla los textos
    public void nextText()
    {
        if (!_clickable) return;
        if (_event55)
        {
            // When setText returns false, the flag is cleared and the next Update moves to
            // EVENT56.
            if (!_tutDir.setText("Village old guy 5 Chose a name", 0.15f, false))
                _event55 = false;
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
    /// <param name="name"></param>
    public void showObjectHiddenWithName(string name)
    {
        bool found = false;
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

    private void disableClickable()
    {
        _clickable =false;
    }

    private void enableClickable()
    {
        _clickable = true;
    }

    public void clickInDone(GameObject go)
    {
        Text t = go.GetComponent<Text>();
        // Only an accepted name clears _event56. The next Update then selects NONE, which runs
        // finishEvent56.
        if (_tutDir.checkCorrectNameAndContinue(t.text))
        {   
            _event56 = false;
            
        }
    }
}
