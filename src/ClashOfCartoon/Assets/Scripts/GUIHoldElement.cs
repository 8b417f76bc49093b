/*
 * Turns a UI element into a press-and-hold repeater. A press or drag start schedules
 * `startToCreateElement` after `_startHold` seconds through the global time planner. From then on,
 * `createElement` calls the registered callback and schedules itself again, and the interval
 * changes after set counts of repeats. Release, pointer exit while holding, disabling or
 * `setClickable(false)` cancel every pending timer. A pointer exit without a hold produces a
 * single callback, unless `finish` asked to skip it. `init` must run first; until then
 * `_clickable` is false and input is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cocos2D;

public class GUIHoldElement : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IPointerUpHandler, IPointerExitHandler
{
    [Header("Timing")]
    public float _startHold;
	public float _initialSpeed;

    [Header("Aceleration")]
    public int _amountStartSpeed01;
    public float _speed01;
    public int _amountStartSpeed02;
    public float _speed02;

    [Header("Debug")]
    public bool _holding = false;
    private float _spawnSpeed = 0;
    private int _numTimes = 0;
	private List<int> _invokeId;

    public delegate void CreateElementEvent();

    public CreateElementEvent _create;

    public bool _clickable = false;

    public bool _noNextSpawn = false;

    public void init(CreateElementEvent listener)
	{
		_invokeId = new List<int>();
		_create = listener;

        // A zero threshold becomes int.MaxValue, so that acceleration stage is never reached.
        if (_amountStartSpeed01 == 0)
            _amountStartSpeed01 = int.MaxValue;

        if (_amountStartSpeed02 == 0)
            _amountStartSpeed02 = int.MaxValue;

        _clickable = true;
    }

    public void OnPointerDown(PointerEventData eventData)
	{
        if (!_clickable)
            return;

        // Only one hold start is scheduled; the timer ID is kept so release can cancel it.
        if (!_holding)
			_invokeId.Add(SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startHold, 
				new InvokeTimeFinish(startToCreateElement), _startHold).id);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_clickable)
            return;

        if (this.gameObject == null)
            return;

        // Exiting while not holding acts as a single tap, unless `_noNextSpawn` consumes this one
        // exit.
        if (_holding)
			finishCreateElements();
		else if (_noNextSpawn)
			_noNextSpawn = false;
		else
			createElement();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_clickable)
            return;

        finishCreateElements();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!_clickable)
            return;

        if (!_holding)
			_invokeId.Add(SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startHold, 
				new InvokeTimeFinish(startToCreateElement), _startHold).id);
	}

    void startToCreateElement()
    {
        if (!_holding)
        {
            _holding = true;
            _numTimes = 0;
            _spawnSpeed = _initialSpeed;
            createElement();
        }
    }

    void finishCreateElements()
    {
        _holding = false;

		if (_invokeId != null)
		{
			// Unregisters every pending timer, start and repeat alike, so no callback fires after
			// the hold ends.
			for (int i = _invokeId.Count - 1; i >= 0; i--)
				SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId[i]);

			_invokeId.Clear ();
		}

        _spawnSpeed = _initialSpeed;
        _numTimes = 0;
    }

    void createElement()
    {
        string effectName = "GUIButtonEffect";
        Singleton<BattleMap>.Instance.addEffectAndPlay(effectName, 0, 0, 0, 0, 0);

        CCScaleTo a1 = new CCScaleTo(0.05f, 1.1f);
        CCScaleTo a2 = new CCScaleTo(0.05f, 1f);
        CCSequence seq = new CCSequence(a1, a2);
        Singleton<CCActionManager>.Instance.AddAction(seq, this.transform, false);

        // The interval is chosen before the callback and counting. For example, with thresholds 5
        // and 10, the element made when `_numTimes` is 5 schedules the next one after `_speed01`,
        // and from 10 on after `_speed02`.
        if (_numTimes >= _amountStartSpeed01 && _numTimes <_amountStartSpeed02)
            _spawnSpeed = _speed01;
        else if (_numTimes >= _amountStartSpeed02)
            _spawnSpeed = _speed02;

        _create();
        _numTimes++;

        // Repeats only while holding; a single tap produces one element and then resets the state.
        if (_holding)
            _invokeId.Add(SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _spawnSpeed, 
				new InvokeTimeFinish(createElement), _spawnSpeed).id);
        else
            finishCreateElements();

    }

    /// <summary>
    /// Skips cleanup while the game reloads or quits, then cancels pending timers and resets the
    /// hold.
    /// </summary>
    void onDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;

        if (_invokeId != null)
        {
            for (int i = _invokeId.Count - 1; i >= 0; i--)
                SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId[i]);

            _invokeId.Clear();
        }

        finishCreateElements();
    }

    public void setClickable(bool clickable)
    {
        _clickable = clickable;
        if (!_clickable)
            finishCreateElements();

    }

    /// <summary>
    /// Ends a running hold and sets `_noNextSpawn` so the following pointer exit does not add an
    /// extra element; the result is false in both cases.
    /// </summary>
    public bool finish()
    {
        if (_holding)
        {
            finishCreateElements();
            _noNextSpawn = true;
            return false;
        }

        return false;
    }


    /// <summary>
    /// Disabling the object ends any hold so timers do not call back into an inactive element.
    /// </summary>
    public void OnDisable()
    {
        finishCreateElements();
    }

}
