/*
 * Shows a hand that fades in once and then taps repeatedly until stopped. startAnimation hides
 * both hand sprites and schedules fadeIn after _delayStarFade. fadeIn schedules tap, tap schedules
 * unTap after _timeTapping, and unTap schedules tap again after _delayRepetat. finishAnimation
 * clears _active, unregisters the single pending timer held in rz and hands the stop to the
 * TutorialGUIHand on the same object.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandSpell : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // EXPORT VARS
    //////////////////////////////////////////////////////////////////////////
    public float _delayStarFade;

    public float _timeTapping;
    /// <summary>
    /// Here it is only added to the fade-in time, to delay the first press.
    /// </summary>
    public float _timeTappingDelay;
    /// <summary>
    /// Pause between a release and the next press; with _timeTapping 0.4 and this at 0.6, a press
    /// begins every 1.0 s.
    /// </summary>
    public float _delayRepetat;
    
    [Header ("Hand Objects")]
    public Transform _handMoving;
    public Transform _handTapping;
    
    //////////////////////////////////////////////////////////////////////////
    // VARIABLES
    //////////////////////////////////////////////////////////////////////////
    private bool _active;
    
    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////

    public override void startAnimation()
    {
        _active = true;
        // finishAnimation ignores calls on a disabled component, so enabling it here lets a later
        // stop take effect.
        enabled = true;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(false);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new InvokeTimeFinish(fadeIn), _delayStarFade).id;
    }

    public void fadeIn()
    {
        if (!_active)
            return;
        Color temp = _handMoving.GetComponent<SpriteRenderer>().color;
        temp = new Color(1, 1, 1, 0);
       _handMoving.GetComponent<SpriteRenderer>().color = temp;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>(), false);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration + _timeTappingDelay, new InvokeTimeFinish(tap), _animationDuration + _timeTappingDelay).id;
    }

    public void tap()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(true);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeTapping, new InvokeTimeFinish(unTap), _timeTapping).id;
    }

    public void unTap()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        // Loops back to tap, so the press cycle continues until _active is cleared.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayRepetat, new InvokeTimeFinish(tap), _delayRepetat).id;
    }

    public void fadeOut()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration), _handMoving.GetComponent<SpriteRenderer>(), false);
    }

    public override void finishAnimation()
    {
        if (!_active || !enabled)
            return;
        _active = false;
        // Each step schedules only its successor, so at most one timer is pending. Unregistering
        // rz ends the loop, and _active stops any callback that still runs.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        GetComponent<TutorialGUIHand>().finishAnimation();
    }
}
