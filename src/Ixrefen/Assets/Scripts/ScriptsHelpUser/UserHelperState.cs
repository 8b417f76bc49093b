/*
 * Base class for one step of a UserHelperStateMachine. The machine calls init on entry, update
 * each frame and finish on leaving, and it scans the transitions list in order to pick the next
 * step.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UserHelperState
{
    protected UserHelperStateMachine _stateMachine;

    private List<UserHelperTransition> _transitions;
    /// <summary>
    /// Cached list size, kept in step only by the add and set methods; the list constructor leaves
    /// it at 0.
    /// </summary>
    private int _transitionAmount;

    public abstract void init();
    public abstract void finish();

    public UserHelperState(UserHelperStateMachine stateMachine)
    {
        _transitions = null;
        _stateMachine = stateMachine;
    }

    /// <summary>
    /// Stores the given list itself and leaves _stateMachine null.
    /// </summary>
    public UserHelperState(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
    }

    public virtual void update(float time)
    {
    }

    /// <summary>
    /// Replaces any existing transitions with a new list holding only this one.
    /// </summary>
    public void setTransition(UserHelperTransition transitions)
    {
        _transitions = new List<UserHelperTransition>();
        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;
    }

    public void addTransition(UserHelperTransition transitions)
    {
        if (_transitions == null)
        {
            _transitions = new List<UserHelperTransition>(); 
        }

        _transitions.Add(transitions);
        _transitionAmount = _transitions.Count;
    }

    public void setTransitions(List<UserHelperTransition> transitions)
    {
        _transitions = transitions;
        _transitionAmount = _transitions.Count;
    }

    public List<UserHelperTransition> getTransitions()
    {
        // Null until a transition is added or set.
        return _transitions;
    }

    public int getTransitionsAmount()
    {
        return _transitionAmount;
    }
}
