/*
 * Loops a hold-to-spawn hint. A hand sprite fades in, moves to _posToScale, then shrinks while
 * rotating and sliding to _lastPos, holds and fades out. A wave effect plays when the shrink ends,
 * and a prompt text pulses. startAnimation resets the hand, queues three parallel action sequences
 * on it and registers two timers: repeatAnim at _totalTime, which simply calls startAnimation
 * again, and startWave, which schedules finishWave. finishAnimation removes the actions on the
 * hand, wave and text and unregisters the repeat timer.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class TutorialGUIHandSpawnUnitsNew : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // EXPORT VARS
    //////////////////////////////////////////////////////////////////////////
    public Vector3 _initPos;
    public Vector3 _initScale;
    public float _handOpacity;
    public float _fadeInTime;
    public float _fadeInTimeWait;
    public float _timeMove;
    public Vector3 _posToScale;
    public float _timeMoveWait;
    public float _scaleDownTime;
    public float _scaleFinal;
    public float _rotateAngle;
    public Vector3 _lastPos;
    public float _waitingHoldingTime;
    public float _fadeOutTime;
    public float _repeatTime;
    /// <summary>
    /// Recomputed by each startAnimation as the sum of the hand phases and used as the restart
    /// time.
    /// </summary>
    public float _totalTime;

    
    [Header("Hand Objects")]
    public Transform _hand;
    [Header("Wave Effect")]
    public Transform _wave;
    public Vector3 _wavePosition;

    [Header("Text")]
    public TextMeshProUGUI _text;
    /// <summary>
    /// Pulse timing: the text scales by _scaleRate over _scaleTime, then back to 1 over _scaleTime,
    /// so 0.2 s gives a 0.4 s pulse.
    /// </summary>
    public float _scaleTime = 0.2f;
    public float _scaleRate = 1.2f;

    //////////////////////////////////////////////////////////////////////////
    // VARIABLES
    //////////////////////////////////////////////////////////////////////////
    private int _invokeId;
    private int _invokeWaveId;
    private bool _active;
    
    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////

    public override void startAnimation()
    {
        gameObject.SetActive(true);
        _hand.gameObject.SetActive(true);
        _hand.transform.position = _initPos;
        _hand.transform.localScale = _initScale;
        _hand.transform.localRotation = Quaternion.identity;
        _hand.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0);
        // Example: phases of 0.3, 0.2, 0.5, 0.2, 0.4, 0.5 and 0.3 s total 2.4 s, which is when
        // repeatAnim restarts the whole cycle, just as the fade-out ends.
        _totalTime = _fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait + _scaleDownTime + _waitingHoldingTime + _fadeOutTime;

        CCFadeTo _fadeTo = new CCFadeTo(_fadeInTime, _handOpacity);
        CCDelayTime _delayTime = new CCDelayTime(_fadeInTimeWait);
        CCMoveTo _moveTo = new CCMoveTo(_timeMove, _posToScale);
        CCDelayTime _delayTime2 = new CCDelayTime(_timeMoveWait);
        CCScaleTo _scaleTo = new CCScaleTo(_scaleDownTime, _scaleFinal);
        // Covers the fade, wait, move and wait, so the rotation and the slide to _lastPos begin
        // together with _scaleTo and all three last _scaleDownTime.
        CCDelayTime _delayTime3 = new CCDelayTime(_fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait);
        CCRotateBy _rotateBy = new CCRotateBy(_scaleDownTime, _rotateAngle);
        CCMoveTo _moveTo2 = new CCMoveTo(_scaleDownTime, _lastPos);
        CCDelayTime _delayTime4 = new CCDelayTime(_waitingHoldingTime);
        CCFadeTo _fadeTo2 = new CCFadeTo(_fadeOutTime, 0);

        CCSequence _sequence;

        // Main timeline on the hand; the rotate and slide sequences below run alongside it on the
        // same target.
        _sequence = new CCSequence(_fadeTo, _delayTime, _moveTo, _delayTime2, _scaleTo, _delayTime4, _fadeTo2);
        Singleton<CCActionManager>.Instance.AddAction(_sequence, _hand, false);
        _sequence = new CCSequence(_delayTime3, _rotateBy);
        Singleton<CCActionManager>.Instance.AddAction(_sequence, _hand, false);
        _sequence = new CCSequence(_delayTime3, _moveTo2);
        Singleton<CCActionManager>.Instance.AddAction(_sequence, _hand, false);

        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _totalTime, new InvokeTimeFinish(repeatAnim), 1).id;
        _wave.position = _wavePosition;
        _wave.gameObject.SetActive(false);
        // The wave starts when the hand finishes shrinking, before the hold and fade-out.
        float _waveTime = _fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait + _scaleDownTime;
        _invokeWaveId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _waveTime, new InvokeTimeFinish(startWave), 0.5f).id;
        // Setup runs only while the text is inactive, so restarts from repeatAnim do not stack
        // another endless pulse. finishAnimation deactivates the text, which lets the next start
        // set it up again.
        if (!_text.gameObject.activeSelf)
        {
            _text.gameObject.SetActive(true);
            _text.color = new Color(1f, 1f, 1f, 0);
            CCScaleBy _scaleBy = new CCScaleBy(_scaleTime, _scaleRate);
            CCScaleTo _scaleTo2 = new CCScaleTo(_scaleTime, 1f);
            CCSequence _sequence2 = new CCSequence(_scaleBy, _scaleTo2);
            CCRepeatForever _repeat = new CCRepeatForever(_sequence2);
            Singleton<CCActionManager>.Instance.AddAction(_repeat, _text.transform, false);
            CCFadeIn _fadeIn = new CCFadeIn(_fadeInTime);
            Singleton<CCActionManager>.Instance.AddAction(_fadeIn, _text, false);
            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_TUTORIAL_HOLD_TO_SPAWN);
        }
    }

    public void startWave()
    {
        _wave.gameObject.SetActive(true);
        _wave.GetComponent<Animation>().Play();
        _wave.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,1f);
        // finishWave fires at 2.5 s, when the 2 s delay plus the 0.5 s fade below has just taken
        // the wave to zero alpha.
        _invokeWaveId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 2.5, new InvokeTimeFinish(finishWave), 1).id;
        CCDelayTime _delayTime = new CCDelayTime(2f);
        CCFadeTo _fadeTo = new CCFadeTo(0.5f,0f);
        CCSequence _sequence = new CCSequence(_delayTime, _fadeTo);
        Singleton<CCActionManager>.Instance.AddAction(_sequence, _wave, false);
    }

    public void finishWave()
    {
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_wave);
        _wave.gameObject.SetActive(false);
        _wave.GetComponent<Animation>().Stop();
    }


    public void repeatAnim()
    {
        // Full restart: the hand's position, scale, rotation and alpha are reset, and new timers
        // are registered each cycle.
        startAnimation();
    }

    public override void finishAnimation()
    {
        _text.gameObject.SetActive(false);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text.transform);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_wave);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_hand);
        // Unregistering the repeat timer keeps repeatAnim from starting another cycle.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        gameObject.SetActive(false);
        _hand.gameObject.SetActive(false);
        base.finishAnimation();
    }
}
