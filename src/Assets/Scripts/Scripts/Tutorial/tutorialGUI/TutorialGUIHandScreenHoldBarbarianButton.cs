/*
 * Plays a looping "press and hold" hint. A hand image fades in at an offset from `_firstPos`,
 * waits, then scales down while rotating and moving to an offset from this transform, holds, and
 * fades out. A `GlobalTimePlanner` timer set for the total duration calls `repeatAnim` to restart
 * the whole sequence. An optional wave effect appears when the press motion ends, and optional
 * pulsing text fades in once per run of the loop. Offsets are multiplied by the hand's world x
 * scale so they follow canvas scaling. `finishAnimation` stops all actions, cancels the repeat
 * timer and deactivates everything.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class TutorialGUIHandScreenHoldBarbarianButton : TutorialGUI
{
    /// <summary>
    /// Text pulse: scale up by `_scaleRate` over `_scaleTime`, then back to 1, repeated forever.
    /// With the defaults it grows to 1.2× in 0.2 s and shrinks back in 0.2 s.
    /// </summary>
    public float _scaleTime = 0.2f;
    public float _scaleRate = 1.2f;
    [Header("Hand Objects")]
    public Transform _hand;


    /// <summary>
    /// Start offset from `_firstPos`, multiplied by the hand's world x scale.
    /// </summary>
    public Vector3 _firstPosOffset;
    public Vector3 _initScale;
    /// <summary>
    /// Target opacity for the hand fade-in.
    /// </summary>
    public float _handOpacity;
    public float _fadeInTime;
    public float _fadeInTimeWait;
    public float _scaleDownTime;
    public float _scaleFinal;
    public float _rotateAngle;

    /// <summary>
    /// End offset of the press motion, measured from this transform's position and scaled the same
    /// way.
    /// </summary>
    public Vector3 _lastPosOffset;
    public float _waitingHoldingTime;
    public float _fadeOutTime;

    public float _repeatTime;
    /// <summary>
    /// Sum of the five hand phases; the repeat timer uses it as its delay.
    /// </summary>
    private float _totalTime;

    [Header("Wave Effect")]
    public Transform _wave;
    public Vector3 _wavePosition;

    [Header("Text")]
    public TextMeshProUGUI _text;
    /// <summary>
    /// Text offset from `_firstPos`, scaled like the hand offsets.
    /// </summary>
    public Vector3 _textOffsetPos;
    public Color _textColor;

    /// <summary>
    /// Start point, set by `setPosition`.
    /// </summary>
    private Vector3 _firstPos;
    /// <summary>
    /// Repeat timer id, cancelled in `finishAnimation`.
    /// </summary>
    private int _invokeId;
    /// <summary>
    /// Id of the latest wave timer.
    /// </summary>
    private int _invokeWaveId;

    private bool _active;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////
    public override void startAnimation()
    {
        // Example: a `lossyScale.x` of 0.5 with `_firstPosOffset` (40,-20) puts the hand at
        // `_firstPos` plus (20,-10).
        float sizeFactor = _hand.lossyScale.x;
        gameObject.SetActive(true);
        _hand.gameObject.SetActive(true);
        Vector3 nextpos = new Vector3(_firstPos.x + _firstPosOffset.x * sizeFactor, _firstPos.y + _firstPosOffset.y * sizeFactor, 0);
        _hand.position = nextpos;
        _hand.localScale = _initScale;
        _hand.localRotation = Quaternion.identity;
        // Starts fully transparent so the fade-in begins from invisible.
        _hand.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
		// Example: phases of 0.3, 0.2, 0.4, 0.5 and 0.3 s give a total of 1.7 s between restarts.
		_totalTime = _fadeInTime + _fadeInTimeWait + _scaleDownTime + _waitingHoldingTime + _fadeOutTime;

		CCFadeTo fadeIn = new CCFadeTo(_fadeInTime, _handOpacity);
		CCDelayTime wait = new CCDelayTime(_fadeInTimeWait);
		CCScaleTo scale = new CCScaleTo(_scaleDownTime, _scaleFinal);
		// Waits exactly the fade-in plus the pause, so rotate and move begin together with the
		// scale-down and run for the same `_scaleDownTime`.
		CCDelayTime waitholding = new CCDelayTime(_fadeInTime + _fadeInTimeWait);
		CCRotateBy rotate = new CCRotateBy(_scaleDownTime, _rotateAngle);
		// The end point comes from this transform's current position, not from `_firstPos`.
		nextpos = new Vector3(transform.position.x + _lastPosOffset.x * sizeFactor, transform.position.y + _lastPosOffset.y * sizeFactor, 0);
		CCMoveTo moveTo = new CCMoveTo(_scaleDownTime, nextpos);
		CCDelayTime waitFinalHolding = new CCDelayTime(_waitingHoldingTime);
		CCFadeTo fadeOut = new CCFadeTo(_fadeOutTime, 0);

		// Main timeline on the hand; the rotate and move sequences below run in parallel with it
		// on the same target.
		CCSequence seqAction = new CCSequence(new CCFiniteTimeAction[] { fadeIn, wait, scale, waitFinalHolding, fadeOut });
        CCActionManager.Instance.AddAction(seqAction, _hand, false);

        CCSequence seqActionRotate = new CCSequence(waitholding, rotate);
        CCActionManager.Instance.AddAction(seqActionRotate, _hand, false);

        CCSequence seqActionMove = new CCSequence(waitholding, moveTo);
        CCActionManager.Instance.AddAction(seqActionMove, _hand, false);

        // Restarts the entire hint after one full cycle; `startAnimation` registers a new timer
        // each time it runs.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _totalTime, new GlobalTimePlanner.InvokeTimeFinish(this.repeatAnim), 1).id;

        if (_wave != null)
        {
            _wave.position = _wavePosition;
            _wave.gameObject.SetActive(false);
            // The wave starts when the scale, rotate and move phase ends.
            float timeToWave = (_fadeInTime + _fadeInTimeWait + _scaleDownTime);
            _invokeWaveId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), timeToWave, new GlobalTimePlanner.InvokeTimeFinish(this.startWave), 0.5f).id;
        }
        // The text is set up only while it is inactive, so repeats of the loop do not restart its
        // pulse and fade. `finishAnimation` deactivates it, so the next fresh start sets it up
        // again.
        if (_text != null && !_text.gameObject.activeSelf)
        {
            _text.transform.localScale = Vector3.one;
            _text.gameObject.SetActive(true);
            _text.color = _textColor;
            // Keeps the configured RGB but sets alpha to 0 so the text fade-in starts invisible.
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, 0);

            CCScaleBy scaleBy = new CCScaleBy(_scaleTime, _scaleRate);
            CCScaleTo scaleTo = new CCScaleTo(_scaleTime, 1f);
            CCSequence textSeq = new CCSequence(scaleBy, scaleTo);
            CCRepeatForever repeatText = new CCRepeatForever(textSeq);

            CCActionManager.Instance.AddAction(repeatText, _text.transform, false);

            CCFadeIn textFadeIn = new CCFadeIn(_fadeInTime);
            CCActionManager.Instance.AddAction(textFadeIn, _text, false);

            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_TUTORIAL_HOLD_TO_TRAIN);
            _text.transform.position = new Vector3(_firstPos.x + _textOffsetPos.x * sizeFactor, _firstPos.y + _textOffsetPos.y * sizeFactor, 0);
        }
    }

    public void startWave()
    {
        _wave.gameObject.SetActive(true);
        _wave.GetComponent<Animation>().Play();
        _wave.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        // Runs `finishWave` after 2.5 s, which matches the 2 s hold plus the 0.5 s fade below.
        _invokeWaveId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 2.5f, new GlobalTimePlanner.InvokeTimeFinish(this.finishWave), 1).id;

        CCDelayTime delay = new CCDelayTime(2f);
        CCFadeTo fade = new CCFadeTo(0.5f, 0f);
        CCSequence waveSeq = new CCSequence(delay, fade);
        CCActionManager.Instance.AddAction(waveSeq, _wave, false);
    }

    public void finishWave()
    {
        // Clears the wave's fade actions before hiding it and stopping its `Animation`.
        CCActionManager.Instance.RemoveAllActionsFromTarget(_wave);
        _wave.gameObject.SetActive(false);
        _wave.GetComponent<Animation>().Stop();
    }

    public void repeatAnim()
    {
        startAnimation();
    }

    public override void finishAnimation()
    {
        // The text and wave are optional, so each is null-checked before its actions are removed;
        // the hand is required.
        if (_text != null)
        {
            _text.gameObject.SetActive(false);
            CCActionManager.Instance.RemoveAllActionsFromTarget(_text);
            CCActionManager.Instance.RemoveAllActionsFromTarget(_text.transform);
        }
        if (_wave != null)
        {
            CCActionManager.Instance.RemoveAllActionsFromTarget(_wave);
        }
        CCActionManager.Instance.RemoveAllActionsFromTarget(_hand);
        // Cancels the repeat timer so `repeatAnim` does not bring the hint back after finishing.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        gameObject.SetActive(false);
        _hand.gameObject.SetActive(false);
        base.finishAnimation();
    }

    public override void setPosition(Vector3 position)
    {
        // Stored before the base move; `startAnimation` reads it for the hand and text start
        // points.
        _firstPos = position;
        base.setPosition(position);
    }
}
