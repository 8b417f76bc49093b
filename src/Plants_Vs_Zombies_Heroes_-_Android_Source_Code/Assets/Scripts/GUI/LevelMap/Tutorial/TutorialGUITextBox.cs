/*
 * Pops a tutorial text box in by turning it back from -_rotationAngle while scaling it from zero
 * to one and fading it in, and pops it out by fading and scaling it to zero. _animated marks an
 * entry that has started; if startAnimation runs while it is set, it plays the exit first and
 * retries after _animationDuration. show(false) clears the flag and either schedules
 * finishAnimation at the caller's delay or, when forced, removes the transform's actions at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUITextBox : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // VARS
    //////////////////////////////////////////////////////////////////////////
    [Header("Vars")]
    public Vector3 _originalPos;
    public Vector3 _rotationAngle;
    public bool _animated;
    
    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////
    public override void init()
    {
        _originalPos = _transform.position;
        base.init();
    }

    public override bool show(bool show, float delay = 0, bool force = false)
    {
        if (show)
        {
            if (base.show(show, delay, force))
            {
                startAnimation();
                return true;
            }
        }
        else
        {
            delay += _animationDuration;
            base.show(show, delay, force);
            if (force == false)
            {
                _animated = false;
                rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new InvokeTimeFinish(finishAnimation), delay - _animationDuration).id;
            }
            else
            {
                // A forced hide stops rotation and scaling on the transform without playing the
                // exit; the Image fades run on a separate target.
                Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_transform);
                _animated = false;
            }
            return true;
        }
        return false;
    }

    public override void startAnimation()
    {
        if (_animated)
        {
            finishAnimation();
            // Example: with a duration of 0.4, a second call shrinks the box now and re-enters 0.4
            // s later, once the box has reached zero.
            rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, new InvokeTimeFinish(startAnimation), _animationDuration).id;
            return;
        }

        _animated = true;
        // CCRotateBy then adds _rotationAngle.z, so z ends at zero; only the z component is turned
        // back.
        _transform.localEulerAngles = -_rotationAngle;        
        Singleton<CCActionManager>.Instance.AddAction(new CCRotateBy(_animationDuration, _rotationAngle.z), _transform, false);
        _transform.position = _originalPos;
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), GetComponent<Image>(), false);
        _transform.localScale = Vector3.zero;
        Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animationDuration, 1f), _transform, false);
        // Sets the scale to exactly one 0.01 s after the scale tween ends, whatever value the
        // tween left.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration + 0.01f, new InvokeTimeFinish(setOriginalScale), _animationDuration + 0.01f).id;
    }
    
    public override void finishAnimation()
    {
        if (gameObject == null ||
            enabled == false)
            return;
        // Cleared first so the next startAnimation enters directly instead of playing the exit
        // again.
        _animated = false;
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration), GetComponent<Image>(), false);
        Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animationDuration, 0f), _transform, false);
        Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animationDuration, 0f), _transform, false);
    }

    public void setOriginalScale()
    {
        _transform.localScale = Vector3.one;
    }
}
