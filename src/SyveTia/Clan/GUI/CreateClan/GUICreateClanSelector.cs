/*
 * Runs a looping carousel of the children under Mask/Objects with a 1-based current index. An
 * arrow click slides the list one step, steps the index with wrap-around, calls newIndex so
 * subclasses can refill a child, and schedules finishMove after _animDuration. finishMove moves
 * the list back one step and rotates one child to the other end, so the layout is unchanged but
 * the content has shifted. _moving blocks clicks until then.
 */
using UnityEngine;
using Cocos2D;

public class GUICreateClanSelector : MonoBehaviour
{
	public delegate void NewIndex(int newIndex,int totalIndex);
	public NewIndex OnNewIndex;

	//--------------------------------------------------
	protected RectTransform _listObjects;
	
	protected int _currentIndex = 1;
	private bool _moving = false;
	private bool _toLeft = false;
	private int _invokeId;
	private Vector3 _startPosition;

	protected int _totalElements;

	public float _distanceX = 140;
	public float _animDuration = 0.2f;

	//--------------------------------------------------
	public virtual void initElements(int initialIndex = 1, bool disableButtons = false)
    {
		_listObjects = transform.Find("Mask/Objects").GetComponent<RectTransform>();
		_currentIndex = initialIndex;
		disableArrows(disableButtons);
	}
	public virtual void newIndex(bool left)
	{
		if (OnNewIndex != null)
			OnNewIndex(_currentIndex, _totalElements);
	}
	//--------------------------------------------------
	public void clickInRightButton()
	{
		if (_moving) return;

		//start animation
		_startPosition = _listObjects.position;
		// The step is scaled by lossyScale.x so this move and the correction in finishMove cover
		// the same world distance.
		Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * _distanceX * transform.lossyScale.x), _listObjects, false);

		_moving = true;
		_toLeft = false;
		_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
						AdminID.getNextValidID(),
						_animDuration,
						new InvokeTimeFinish(new Battle(finishMove)),
						_animDuration).id;
		// Steps back with wrap-around: with 5 elements, 3 becomes 2 and 1 becomes 5.
		_currentIndex -= 2;
		_currentIndex = 1 + (_totalElements + _currentIndex) % _totalElements;
		newIndex(true);
	}
	//--------------------------------------------------
	public void clickInLeftButton()
	{
		if (_moving) return;

		//start animation
		_startPosition = _listObjects.position;
		Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * (-_distanceX) * transform.lossyScale.x), _listObjects, false);

		_moving = true;
		_toLeft = true;

		_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
						AdminID.getNextValidID(),
						_animDuration,
						new InvokeTimeFinish(new Battle(finishMove)),
						_animDuration).id;

		// Steps forward with wrap-around: with 5 elements, 2 becomes 3 and 5 becomes 1.
		_currentIndex = 1 + _currentIndex % _totalElements;
		newIndex(false);
		
	}
	//--------------------------------------------------
	private void finishMove()
	{
		_moving = false;
		if (_toLeft)
		{
			_listObjects.position = _listObjects.position + Vector3.right * _distanceX * transform.lossyScale.x;

			_listObjects.GetChild(0).SetAsLastSibling();
		}
		else
		{
			_listObjects.position = _listObjects.position + Vector3.right * (-_distanceX) * transform.lossyScale.x;

			_listObjects.GetChild(_listObjects.childCount-1).SetAsFirstSibling();
		}
	}

	//--------------------------------------------------
	private void disableArrows(bool disableButtons)
	{
		foreach(var button in GetComponentsInChildren<UIButton>())
		{			
			button.interactable = !disableButtons;
		}
	}

	//--------------------------------------------------
	public void hide()
	{
		// A move still in progress gets its child rotation applied and the list returned to its
		// start position.
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_listObjects);
		if (_moving)
		{
			finishMove();
			_listObjects.position = _startPosition;
		}
	}
}
