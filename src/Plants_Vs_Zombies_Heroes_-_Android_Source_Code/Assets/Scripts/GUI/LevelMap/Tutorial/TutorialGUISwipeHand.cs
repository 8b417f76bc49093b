/*
 * Repeats a swipe hint. The hand is turned to _orientation, placed half of _movement before its
 * recorded position and moved across the whole _movement, fading in and out at the ends.
 * startAnimation schedules fadeOut at 90% of _animationDuration and finishAnimation at 100%, and
 * finishAnimation schedules startAnimation after _delay, closing the loop. show(false) unregisters
 * the pending timer and, unless forced, schedules one more finishAnimation at the caller's delay.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUISwipeHand : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // EXPORT VARS
    //////////////////////////////////////////////////////////////////////////
    public float _delay;
    public Vector3 _orientation;
    public Vector3 _movement;
    
    //////////////////////////////////////////////////////////////////////////
    // VARIABLES
    //////////////////////////////////////////////////////////////////////////
    public Vector3 _originalPosition;

    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////
    public override bool show(bool show, float delay, bool force = false)
    {
        if (show)
        {
            if (base.show(show, delay, force))
            {
                _originalPosition = _transform.position;
                startAnimation();
                return true;
            }
        }
        else
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
            delay += _animationDuration;
            base.show(show, delay, force);
            if (force == false)
            {
                rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new InvokeTimeFinish(finishAnimation), delay - _animationDuration).id;
            }
            else
            {
                SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
            }
            return true;
        }
        return false;
    }
    
    public override void startAnimation()
    {
        
        if (gameObject == null)
            return;
        transform.localEulerAngles = _orientation;
        // Centres the swipe: an origin of (0,0,0) and a movement of (200,0,0) start at (-100,0,0)
        // and end at (100,0,0).
        transform.position = _originalPosition - _movement * 0.5f;
        // The fade-in takes the first 10% of the swipe; fadeOut, fired at 90%, takes the last 10%.
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration * 0.1f), GetComponent<SpriteRenderer>(), false);
        Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animationDuration, _movement), transform, false);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration * 0.9f, new InvokeTimeFinish(fadeOut), _animationDuration * 0.9f).id;
        // rz ends up holding this finishAnimation timer, which is the one show(false) unregisters;
        // the fadeOut timer above is left to run.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, new InvokeTimeFinish(finishAnimation), _animationDuration).id;
    }
    
    private void fadeOut()
    {
        if (gameObject == null)
            return;
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration * 0.1f), GetComponent<SpriteRenderer>(), false);
    }
    
    public override void finishAnimation()
    {
        // A disabled component ends the loop here, since no new startAnimation is scheduled.
        if (gameObject == null ||
            enabled == false)
            return;
        // One full cycle lasts _animationDuration + _delay.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(startAnimation), _delay).id;
    }
}
