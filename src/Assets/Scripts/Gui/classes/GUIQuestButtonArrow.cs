/*
 * Bouncing arrow that points the player to the quest giver until it is first tapped. The tap is
 * recorded in the CLICK_IN_QUEST_GUY save key. init must run before show, because show resets the
 * arrow to the position captured there. While showing, a coroutine polls the big map touch handler
 * every 0.2 s. It saves the key and hides the arrow once a quest giver node is selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;

public class GUIQuestButtonArrow : MonoBehaviour
{	
	/// <summary>
	/// World position captured by init; the bounce always returns here.
	/// </summary>
	private Vector3 _initalPos;
	
	private float _updateFrequency = 0.2f;
	private bool _showing = true;
	private TouchOnBigMap _touchOnBigMap;
	
	public void init()
	{
		_initalPos = base.transform.position;
	}
	
	public void show()
	{
		base.gameObject.SetActive(true);
		
		base.transform.position = _initalPos;
		
		float duration = 0.5f;
		// Scaled by the arrow's world scale so the bounce looks the same at any canvas scale; with
		// lossyScale.y 0.01 the arrow moves 0.5 world units down.
		float deltaY = -50 * base.transform.lossyScale.y;
		CCFiniteTimeAction moveDown = new CCMoveBy(duration, Vector2.up*deltaY);
		CCFiniteTimeAction moveUP = new CCMoveTo(duration, _initalPos);
		CCSequence seq = new CCSequence(moveDown, moveUP);
		CCRepeatForever forever = new CCRepeatForever(seq);
		
		CCActionManager.Instance.AddAction(forever, this.transform, false);
		_showing = true;
		
		//hide when quest guy clicked
		StartCoroutine(checkIfQuestGuySelected());
	}
	
	public void finishArrow()
	{
		CCActionManager.Instance.RemoveAllActionsFromTarget(this.transform);
		_showing = false;
		// Deactivating the object also stops the polling coroutine that show started.
		this.gameObject.SetActive(false);
	}
	
	public bool isShowing()
	{
		return _showing;
	}
	
	private void disableArrow()
	{
		if(string.IsNullOrEmpty(SaveSys.getString("CLICK_IN_QUEST_GUY", string.Empty)))
		{
			// Saved both locally and to the cloud so the hint stays dismissed on other devices.
			SaveSys.setString("CLICK_IN_QUEST_GUY", "1", SaveSys.Mode.LocalGoogleCloud);
			
			hideArrow();
		}
		
	}
	
	public void checkArrow()
	{				
		if(string.IsNullOrEmpty(SaveSys.getString("CLICK_IN_QUEST_GUY", string.Empty)))
		{
			show();
		}
		else
		{		
			hideArrow();
		}
	}

	IEnumerator checkIfQuestGuySelected()
	{
		// Waits until an object named TouchOnBigMap exists; the handler is cached, so later calls
		// to show skip this wait.
		while(_touchOnBigMap == null)
		{
			if(_touchOnBigMap == null)
			{
				GameObject touchT = GameObject.Find("TouchOnBigMap");
				if(touchT != null)
				{
					_touchOnBigMap = touchT.GetComponent<TouchOnBigMap>();
				}
			}
			yield return new WaitForSeconds(_updateFrequency);
		}

		if(_touchOnBigMap != null)
		{
			while(isShowing())
			{
				BigMapGraphNode node = _touchOnBigMap.getEntitySelected() as BigMapGraphNode;
				if(node != null)
				{
					if(node.getBigMapNodeInfo().model.isQuestGuy())
					{
						// disableArrow ends up in finishArrow, which clears _showing and ends this
						// loop.
						disableArrow();
					}
					else
					{
						yield return new WaitForSeconds(_updateFrequency);
					}
				}
				else
				{
					yield return new WaitForSeconds(_updateFrequency);
				}
			}
		}
    }
	public void hideArrow()
	{
		if(isShowing())
		{
			finishArrow();
		}
	}
}
