/*
 * An arrow that bobs between a resting position and that position plus `_movementPosition`, using
 * Cocos2D `CCMoveTo` actions. `startAnimation` moves to `_moveTo` and schedules `revertAnimation`,
 * which moves back and schedules `startAnimation`, so the loop runs until the timer in `rz` is
 * unregistered. `setPosition` sets the resting point and recomputes the target. `followObjetive`
 * attaches the arrow to a named scene object and polls it through `InvokeRepeating`, repositioning
 * and restarting the loop whenever the object moves. Hiding waits one extra animation duration
 * before deactivating and schedules `finishAnimation` at the requested delay to stop the actions
 * and reset the following and movement state.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIArrowScreen : TutorialGUI
{
    /// <summary>
    /// Offset from the resting position to the far end of the bob; `setMovement` changes it and
    /// finishing resets it.
    /// </summary>
    public Vector2 _movementPosition;
    /// <summary>
    /// Captured in `init`. If `init` never ran, finishing resets the movement to the zero vector.
    /// </summary>
    private Vector2 _originalMovement;
    private Transform _objetive;
    private string _objetiveName;
    /// <summary>
    /// Added to the target's centre to place the arrow.
    /// </summary>
    private Vector3 _offset;

    private bool _following;
    /// <summary>
    /// Last seen target position; only x and y are compared when polling.
    /// </summary>
    private Vector3 _lastPos;
    private Vector3 _originalPos;
    private Vector3 _moveTo;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // MONOVEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override void init()
    {
        base.init();
        // Keeps the inspector value so later `setMovement` calls can be undone when the animation
        // finishes.
        _originalMovement = _movementPosition;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC /////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////

    public override bool show(bool show, float delay, bool force = false)
    {
        if (show)
        {
            // The bob starts only when the base applied the show now. A delayed show returns false
            // here, and the later forced re-entry through `showDelayed` starts the bob then.
            if (base.show(show, delay, force))
            {
                startAnimation();
                return true;
            }
        }
        else
        {
            // Stops the running bob timer before hiding.
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
            // Deactivation happens one animation length after the requested delay. With delay 0.5
            // and duration 0.3, `finishAnimation` runs at 0.5 s and the object turns off at 0.8 s.
            // Even delay 0 becomes a timed hide unless `force` is set.
            delay += _animationDuration;
            base.show(show, delay, force);

            if (!force)
            {
                // Overwrites the `rz` set by the base with the `finishAnimation` timer.
                rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new GlobalTimePlanner.InvokeTimeFinish(this.finishAnimation), delay - _animationDuration).id;
            }
            else
            {
                // A forced hide does the `finishAnimation` work inline, since the base has already
                // deactivated the object.
                CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);

                SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
                _following = false;
                _movementPosition = _originalMovement;
            }

            return true;

        }
        return false;
    }

    public void startAnimation()
    {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        // Relies on `_moveTo` having been computed by `setPosition` or `setMovement`. Each half of
        // the bob lasts `_animationDuration`.
        CCActionManager.Instance.AddAction(new CCMoveTo(_animationDuration, _moveTo), _transform, false);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, this.revertAnimation, _animationDuration).id;
    }

    public void revertAnimation()
    {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        CCActionManager.Instance.AddAction(new CCMoveTo(_animationDuration, _originalPos), _transform, false);
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, this.startAnimation, _animationDuration).id;
    }

    public override void finishAnimation()
    {
        CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);

        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
        _following = false;
        _movementPosition = _originalMovement;
    }

    public override void setPosition(Vector3 position)
    {

        // Stops any move in progress; otherwise a running `CCMoveTo` would keep pulling the arrow
        // toward its old target.
        CCActionManager.Instance.RemoveAllActionsFromTarget(_transform);

        base.setPosition(position);
        _originalPos = position;
        setMovement(_movementPosition);
    }

    public void setMovement(Vector2 newMovement)
    {
        _movementPosition = newMovement;
        // Example: resting at (100,200,0) with movement (0,30) gives a `_moveTo` of (100,230,0).
        _moveTo = _originalPos + (Vector3)newMovement;

    }

    public void stopFollow()
    {
        _following = false;
    }

    public void followObjetive(string objetiveName, Vector3 offset)
    {
        GameObject go = GameObject.Find(objetiveName);
        // If no object has that name, nothing changes and no polling starts.
        if (go == null)
        {
            return;
        }
        _objetiveName = objetiveName;
        _objetive = go.transform;
        _offset = offset;

        _following = true;
        Vector3 center = Vector3.zero;
        // Buildings are targeted at their `getCenter()`; any other object at its transform
        // position.
        Building building = _objetive.GetComponent<Building>();
        if (building != null)
        {
            center = (Vector3)building.getCenter();
        }
        else
        {
            center = _objetive.position;
        }
        setPosition(center + _offset);
        _lastPos = _objetive.position;

        // Polls the target at a 0.001 s interval.
        InvokeRepeating("checkIfMoveObjetive", 0.001f, 0.001f);
    }

    public void checkIfMoveObjetive()
    {
        // If following was stopped or the target was destroyed, the target is looked up again by
        // name. When it is gone, polling ends for good.
        if (!_following || _objetive == null)
        {
            GameObject go = GameObject.Find(_objetiveName);
            if (go != null)
            {
                _objetive = go.transform;
            }
            else
            {
                CancelInvoke("checkIfMoveObjetive");
                return;
            }
        }
        // A change in z alone is ignored.
        if (_objetive.position.x != _lastPos.x || _objetive.position.y != _lastPos.y)
        {
            Vector3 center = Vector3.zero;
            Building building = _objetive.GetComponent<Building>();
            if (building != null)
            {
                center = (Vector3)building.getCenter();
            }
            else
            {
                center = _objetive.position;
            }
            setPosition(center + _offset);

            _lastPos = _objetive.position;
            // Clears actions and the timer, then restarts the bob from the new resting position.
            CCActionManager.Instance.RemoveAllActionsFromTarget(transform);

            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
            _following = true;
            startAnimation();
        }
    }
}
