/*
 * Slides a character image up into its resting place while fading it in on show, and back down
 * while fading it out on hide. init records the resting position. show(true) starts the rise only
 * when the base show succeeds. show(false) gives the base the caller's delay plus
 * _animationDuration and, unless forced, schedules finishAnimation at the caller's delay.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUIOldGuy : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // VARS
    //////////////////////////////////////////////////////////////////////////
    public Vector3 _originalPos;
    
    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////
    public override void init ()
    {
        _originalPos = _transform.position;
        base.init();
    }
    
    public override bool show (bool show, float delay = 0, bool force = false)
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
            // Example: a delay of 1 and a duration of 0.5 pass 1.5 to base.show while
            // finishAnimation fires at 1.0, which leaves the exit its full 0.5 s.
            delay += _animationDuration;
            base.show(show, delay, force);
            if (force == false)
            {
                rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new InvokeTimeFinish(finishAnimation), delay - _animationDuration).id;
            }
            return true;
        }
        return false;
    }
    
    public override void startAnimation() 
    {
        _transform.position = _originalPos;
        // Starts 173 units below rest and moves up by the same 173, ending on _originalPos.
        _transform.position -= Vector3.up * 173f;
        Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animationDuration, Vector3.up * 173f), _transform, false);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), GetComponent<Image>(), false);
    }
    
    public override void finishAnimation() 
    {
        if (gameObject == null ||
            enabled == false)
            return;

        Singleton<CCActionManager>.Instance.AddAction(new CCMoveBy(_animationDuration, -Vector3.up * 173f), _transform, false);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration), GetComponent<Image>(), false);
    }
}
