/// <summary>
/// Runs the UnitState of one Unit: update passes the owner and dt to the current state's execute,
/// and handleMessage offers a telegram to it. With no current state, both do nothing and
/// handleMessage returns false.
/// </summary>
public class UnitStateMachine
{
    private Unit owner;
    private UnitState currentState;
    private UnitState previousState;

    public UnitStateMachine(Unit owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Sets the state without calling exit or enter and without recording previousState, so it
    /// suits the first state.
    /// </summary>
    public void setCurrentState(UnitState state)
    {
        currentState = state;
    }

    public UnitState getCurrentState()
    {
        return currentState;
    }

    public UnitState getPreviousState()
    {
        return previousState;
    }

    public void update(float dt)
    {
        if (currentState != null)
        {
            currentState.execute(owner, dt);
        }
    }

    public bool handleMessage(Telegram msg)
    {
        return currentState != null && currentState.onMessage(owner, msg);
    }

    /// <summary>
    /// The old state's exit runs before the new state's enter; newState must not be null, since
    /// enter is called on it unchecked.
    /// </summary>
    public void changeState(UnitState newState)
    {
        previousState = currentState;
        if (currentState != null)
        {
            currentState.exit(owner);
        }
        currentState = newState;
        currentState.enter(owner);
    }

    public bool isInState(UnitState state)
    {
        return currentState == state;
    }
}
