/*
 * Runs a graph of UserHelperState steps. init enters the current state. Each update runs that
 * state and fires the first transition whose check is true. nextState then finishes the old state
 * and enters the transition's target, and it ends the machine when the target is null. The first
 * state is set before init, and once the machine is finished, update does nothing.
 */
using UnityEngine;

public class UserHelperStateMachine
{
    protected UserHelperState _currentState;

    protected bool _finished;

    /// <summary>
    /// Set by the update loop and read by nextState to find the fired transition, so nextState
    /// relies on the loop having just run.
    /// </summary>
    private int _index;

    public UserHelperStateMachine()
    {
    }

    public virtual void init()
    {
        _finished = false;
        if (_currentState != null)
        {
            _currentState.init();
        }
    }

    public virtual void update(float time)
    {
        if (isFinish() || _currentState == null)
            return;

        _currentState.update(time);

        for (_index = 0; _index < _currentState.getTransitions().Count; ++_index)
        {
            if (_currentState.getTransitions()[_index].checkChangeState())
            {
                nextState();
                break;
            }
        }
    }

    public virtual void nextState()
    {
        _currentState.finish();

        // A state's finish can end the machine itself, as UHSEXPGainRemovingEffect does; then no
        // next state is entered.
        if (isFinish())
            return;

        _currentState = _currentState.getTransitions()[_index].getNextState();
        if (_currentState != null)
        {
            _currentState.init();
        }
        else
        {
            finish();
        }
    }

    public virtual void finish()
    {
        _finished = true;

        if (_currentState != null)
        {
            _currentState.finish();
        }

        _currentState = null;
    }

    public void setFirstState(UserHelperState currentState)
    {
        _currentState = currentState;
    }

    public void setFinish(bool finished)
    {
        _finished = finished;
    }

    public bool isFinish()
    {
        return _finished;
    }
}
