/*
 * Base behaviour for tutorial overlay widgets. `show` turns the GameObject on or off, either at
 * once or after a delay timed by the `GlobalTimePlanner`. Subclasses override the `init`,
 * `setText`, `startAnimation` and `finishAnimation` hooks. A delayed show stores the requested
 * state and the timer id, and `showDelayed` later re-enters the virtual `show` with `force` set so
 * the state is applied immediately. The `rz` field holds the latest timer id; subclasses overwrite
 * it with their own timers, and it is unregistered when the component is disabled or destroyed.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUI : MonoBehaviour
{
    protected Transform _transform;
    public float _animationDuration;

    // TIMERS
    private bool _showDelayed;
    /// <summary>
    /// Id of the pending delayed-show timer; 0 means no delayed show is waiting.
    /// </summary>
    private int _showRz = 0;
    /// <summary>
    /// Latest planner timer id, shared with subclasses. Only this one id is cancelled in
    /// `OnDisable` and `OnDestroy`, so whichever timer was stored last is the one that gets cleaned
    /// up.
    /// </summary>
    protected int rz = 0;




    void Awake()
    {
        // Cached once here and used by `setPosition`, `flip` and the subclasses' Cocos2D actions.
        _transform = transform;

    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    void Start()
    {

    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public virtual void init()
    {
    }

    public virtual bool show(bool show, float delay = 0, bool force = false)
    {
        if (gameObject == null)
        {
            return false;
        }

        // Cancels an earlier pending delayed show so only the latest request takes effect. For
        // example, `show(true, 2)` followed by `show(false, 1)` hides the object after 1 s and
        // never shows it.
        if (_showRz != 0 && SingletonEntity<GlobalTimePlanner>.Instance != null)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_showRz);
            _showRz = 0;
        }

        // A zero delay or `force` applies the state now. Any other delay schedules `showDelayed`
        // and returns false, because nothing has changed yet; subclasses rely on that false to
        // skip starting their animation.
        if (!force && delay != 0)
        {
            _showDelayed = show;
            // Both fields get the same id: `_showRz` for cancelling here, `rz` for the disable and
            // destroy cleanup.
            rz = _showRz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new GlobalTimePlanner.InvokeTimeFinish(this.showDelayed), delay).id;
            return false;
        }
        else
        {
            gameObject.SetActive(show);
            return true;
        }
    }

    public virtual void setText(string text)
    {

    }

    public virtual void startAnimation()
    {

    }

    public virtual void finishAnimation()
    {

    }

    public virtual void setPosition(Vector3 position)
    {
        _transform.position = position;
    }

    /// <summary>
    /// With `original` the scale is reset to exactly (1,1,1), dropping any other scale. Otherwise x
    /// is negated, so two calls restore the starting scale.
    /// </summary>
    public virtual void flip(bool original = false)
    {
        if (original)
        {
            _transform.localScale = Vector3.one;
        }
        else
        {
            _transform.localScale = new Vector3(_transform.localScale.x * -1, _transform.localScale.y, _transform.localScale.z);
        }
    }

    public bool isVisible()
    {
        return (gameObject.activeSelf);
    }

    public virtual void showDelayed()
    {
        // Passes `force` so the call applies the stored state instead of scheduling again. Because
        // `show` is virtual, the subclass override runs here, and so does any start or finish
        // animation it performs.
        show(_showDelayed, 0, true);
    }




    public float getAnimationTime()
    {
        return (_animationDuration);
    }

    public void setAnimationTime(float animationTime)
    {
        _animationDuration = animationTime;
    }



    void OnDisable()
    {
        // Stops the pending timer so it cannot call back into this object while it is inactive.
        if (rz != 0 && SingletonEntity<GlobalTimePlanner>.Instance != null)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        }
    }

    void OnDestroy()
    {
        // While the game reloads or quits, the planner call is skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        if (rz != 0 && SingletonEntity<GlobalTimePlanner>.Instance != null)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        }
    }
}
