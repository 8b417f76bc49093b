/*
 * Base for an edge out of a state. The machine polls checkChangeState each update while the owning
 * state is current, and when it returns true the machine moves to the next state; a null next
 * state ends the machine.
 */
using UnityEngine;

public abstract class UserHelperTransition
{
    protected UserHelperStateMachine _stateMachine;
    
    protected UserHelperState _nextState;

    public UserHelperTransition(UserHelperStateMachine stateMachine)
    {
        _nextState = null;
        _stateMachine = stateMachine;
    }

    public UserHelperTransition(UserHelperState nextState, UserHelperStateMachine stateMachine)
    {
        _nextState = nextState;
        _stateMachine = stateMachine;
    }

    public void setNextState(UserHelperState nextState)
    {
        _nextState = nextState;
    }

    public UserHelperState getNextState()
    {
        return _nextState;
    }

    public abstract bool checkChangeState();
}
