/*
 * Hold-to-spawn hint built from two hand `SpriteRenderer`s, guarded by an `_active` flag so steps
 * whose timers fire after finishing return early. The chain runs `startAnimation`, then `fadeIn`
 * after `_delayStarFade`, `tap` after the fade plus `_timeTappingDelay`, `unTap` after
 * `_timeTapping`, and `tap` again after `_delayRepetat`. After the first fade-in it alternates tap
 * and untap. `finishAnimation` clears the flag, cancels the pending timer and asks the
 * `TutorialGUIHand` on the same object to finish.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandSpawnHold : TutorialGUI
{
    public float _delayStarFade;
    public float _timeTapping;
    public float _timeTappingDelay;
    public float _delayRepetat;

    [Header("Hand Objects")]
    public Transform _handMoving;
    public Transform _handTapping;

    /// <summary>
    /// True between `startAnimation` and the first `finishAnimation`; every timed step checks it.
    /// </summary>
    private bool _active;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override void startAnimation()
    {
        // The flag is set and the component is enabled before scheduling, because
        // `finishAnimation` ignores a disabled component.
        _active = true;
        enabled = true;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(false);

        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new GlobalTimePlanner.InvokeTimeFinish(this.fadeIn), _delayStarFade).id;

    }

    public void fadeIn()
    {
        if (!_active)
        {
            return;
        }
        Color c = _handMoving.GetComponent<SpriteRenderer>().color;

        // The read colour is replaced by transparent white so the fade-in always starts from alpha
        // 0.
        c = new Color(1, 1, 1, 0);
        _handMoving.GetComponent<SpriteRenderer>().color = c;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        CCActionManager.Instance.AddAction(new Cocos2D.CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>(), false);
        CCActionManager.Instance.AddAction(new Cocos2D.CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>(), false);

        // Example: a duration of 0.4 and a tapping delay of 0.2 make the first tap happen 0.6 s
        // after `fadeIn`.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration + _timeTappingDelay, new GlobalTimePlanner.InvokeTimeFinish(this.tap), _animationDuration + _timeTappingDelay).id;
    }

    public void tap()
    {
        if (!_active)
        {
            return;
        }
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(true);

        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeTapping, new GlobalTimePlanner.InvokeTimeFinish(this.unTap), _timeTapping).id;
    }

    public void unTap()
    {
        // The null check uses Unity's destroyed-object comparison, so a late timer on a destroyed
        // hint does nothing.
        if (gameObject == null || !_active)
        {
            return;
        }
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        // Loops back to `tap`, not to a fade. Each tap-to-tap cycle lasts `_timeTapping +
        // _delayRepetat`, for example 0.3 + 1.0 = 1.3 s.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayRepetat, new GlobalTimePlanner.InvokeTimeFinish(this.tap), _delayRepetat).id;
    }

    public void fadeOut()
    {
        if (!_active)
        {
            return;
        }
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        // Fades only the moving hand and schedules nothing after it.
        CCActionManager.Instance.AddAction(new Cocos2D.CCFadeOut(_animationDuration), _handMoving.GetComponent<SpriteRenderer>(), false);
    }

    public override void finishAnimation()
    {
        // Only the first call while active and enabled does any work; repeated calls are ignored.
        if (gameObject == null || !_active || !enabled)
        {
            return;
        }
        _active = false;
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        // Requires a `TutorialGUIHand` on this GameObject. Its `finishAnimation` returns early
        // when that component is disabled.
        GetComponent<TutorialGUIHand>().finishAnimation();
    }


}
