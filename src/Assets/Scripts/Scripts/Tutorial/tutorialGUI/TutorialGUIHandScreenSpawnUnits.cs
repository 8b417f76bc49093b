/*
 * Tap hint loop with two hand objects, a moving hand and a tapping hand, swapped by activating one
 * at a time and faded through the `CanvasGroup`. Each step schedules the next with a
 * `GlobalTimePlanner` timer stored in `rz`: `startAnimation`, then `fadeIn` after
 * `_delayStarFade`, `tap` after the fade plus `_timeTappingDelay`, `unTap` after `_timeTapping`,
 * `fadeOut` after `_timeTappingDelay`, and back to `fadeIn` after `_delayRepetat`.
 * `finishAnimation` unregisters the pending timer, which breaks the chain because no step runs
 * without the previous one's timer.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandScreenSpawnUnits : TutorialGUI
{
    public float _delayStarFade;
    public float _timeTapping;
    public float _timeTappingDelay;
    public float _delayRepetat;

    [Header("Hand Objects")]
    public Transform _handMoving;
    public Transform _handTapping;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////
    public override bool show(bool show, float delay, bool force = false)
    {
        // An immediate or forced hide stops the loop. Showing does not start it; `startAnimation`
        // must be called separately.
        if (base.show(show, delay, force))
        {
            if (!show)
            {
                finishAnimation();
            }
            return true;
        }
        return false;
    }

    public override void startAnimation()
    {
        // Both hands stay hidden until the first fade-in.
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(false);

        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new GlobalTimePlanner.InvokeTimeFinish(this.fadeIn), _delayStarFade).id;
    }

    public void fadeIn()
    {
        GetComponent<CanvasGroup>().alpha = 1;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        CCActionManager.Instance.AddAction(new CCActionFadeInCanvasGroup(_animationDuration, 0, 1), GetComponent<CanvasGroup>(), false);

        // Example: a duration of 0.5 and a tapping delay of 0.3 make the tap happen 0.8 s after
        // `fadeIn` begins.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration + _timeTappingDelay, new GlobalTimePlanner.InvokeTimeFinish(this.tap), _animationDuration + _timeTappingDelay).id;
    }

    public void tap()
    {
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(true);

        // The tapping hand stays visible for `_timeTapping` seconds.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeTapping, new GlobalTimePlanner.InvokeTimeFinish(this.unTap), _timeTapping).id;
    }

    public void unTap()
    {
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeTappingDelay, new GlobalTimePlanner.InvokeTimeFinish(this.fadeOut), _timeTappingDelay).id;
    }

    public void fadeOut()
    {
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_animationDuration, 1, 0), GetComponent<CanvasGroup>(), false);
        // Timed from the start of the fade-out. One full cycle from `fadeIn` to `fadeIn` lasts
        // `_animationDuration + 2·_timeTappingDelay + _timeTapping + _delayRepetat`, for example
        // 0.5 + 0.6 + 0.2 + 1 = 2.3 s.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayRepetat, new GlobalTimePlanner.InvokeTimeFinish(this.fadeIn), _delayRepetat).id;
    }

    public override void finishAnimation()
    {
        // Only the latest timer exists, so cancelling `rz` stops the loop at whichever step is
        // pending.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
    }
}
