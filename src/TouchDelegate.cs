/*
 * Base class for touch listeners: subclasses handle began, moved and released events and return
 * true to keep lower-priority delegates from receiving the same event. init decides per scene
 * whether the delegate registers with TouchController and stays active.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TouchDelegate : MonoBehaviour
{
    /*
	 	set in editor, determines the order the delegate receives touch information
	 */
	public TouchController.Priority _priority;
	
	public bool _always;
	public List<EScene> _whenBattleField;

	/// <summary>
	/// numberTouches says how many leading entries of touch hold this frame's data.
	/// </summary>
	public abstract bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches);
	public abstract bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches);
	public abstract bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches);
	
	/// <summary>
	/// Registers and activates when _always is set or the current scene's open mode is in
	/// _whenBattleField; otherwise the object is deactivated and not added.
	/// </summary>
	public virtual void init()
	{
		if (_always || _whenBattleField.Contains(Singleton<SceneManager>.Instance.getCurScene().getOpenMode()))
		{
			Singleton<TouchController>.Instance.addListener(this);
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public TouchController.Priority getPriority()
	{
		return _priority;
	}
}
