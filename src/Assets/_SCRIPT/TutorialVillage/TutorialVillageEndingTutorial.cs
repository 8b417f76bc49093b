/*
 * Runs the closing tutorial step. startEndTutorial enables the component and raises its single
 * flag, and Update maps that flag to EVENT34. checkEvents starts the step when it appears and
 * finishes it when it goes. Timers through GlobalTimePlanner block clicks while the final text
 * animates. Once setText returns false, nextText clears the flag, Update switches to NONE, and
 * finishEvent54 schedules the director's finishAllTutorial with a 0.25 timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialVillageEndingTutorial : MonoBehaviour
{
	private TutorialDirector _tutDir;
	
	//flags de eventos
	private bool _event54 = false;
	
	public Events _lastEvent  = Events.NONE;
	public Events _currentEvent  = Events.NONE;
	
	/// <summary>
	/// Extra wait added after the text animation before clicks are accepted again.
	/// </summary>
	public float _timeToFinishTutorial = 0;
	
	private List<GameObject>			_objectsToEnable;

	private bool _clickable = true;

	public enum Events
	{
		NONE,
		EVENT34
	};
	
	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
	}
	
	public void startEndTutorial()
	{
		enabled = true;
		
		_event54 = true;
	}
	
	void Update()
	{
		if(!enabled){
			return;
		}
		if(_event54)
		{
			_currentEvent = Events.EVENT34;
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
			switch(_lastEvent)
			{
				case Events.EVENT34:
					finishEvent54();
					break;
			}

			switch(_currentEvent)
			{
				case Events.EVENT34:
					startEvent54();
					break;
				case Events.NONE:
					noEvent();
					break;
			}
		}
	}
	
	/**
	 * ultimo tutorial full text
	 */
	public void startEvent54()
	{
		_tutDir.showBackground(true, 0.2f);
		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showText(true);
			_tutDir.showOldGuyImage(true, 0.5f);

			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.5, new InvokeTimeFinish(startEvent54Delayed), 0.5f);
		}

		// Clicks stay blocked until the 0.25 timer calls enableClickable.
		_clickable = false;

		//screen blocker for text animation
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.25, new InvokeTimeFinish(enableClickable), 0.25f);
	}

	public void startEvent54Delayed()
	{
		// Opens the click gate just long enough for nextText to pass it, then closes it again.
		_clickable = true;
		nextText();
		_clickable = false;
	}

	public void finishEvent54()
	{
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.25, new InvokeTimeFinish(finishTutorialEndTutorial), 0.25f);
	}

	public void finishTutorialEndTutorial()
	{
		_tutDir.finishAllTutorial();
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

		if(_event54)
		{
			if(_tutDir.setText("Finish tutorial 1", 0.15f, false) == false)
			{
				_event54 = false;
			}
			else
			{
				_clickable = false;
				_tutDir.showTextBox(true);

				// The timer length is the animation time plus _timeToFinishTutorial. For example,
				// an animation time of 1.5 and a value of 2 unlock clicks after 3.5.
				SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _tutDir.getTextBox().getAnimationTime() + _timeToFinishTutorial, new InvokeTimeFinish(enableClickable), _tutDir.getTextBox().getAnimationTime());
			}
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


}
