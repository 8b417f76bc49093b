/// <summary>
/// Runs the State of one DefenseBuilding, as UnitStateMachine does for units, and can also return
/// to the previous state. Because changeState records the state it leaves, calling
/// revertToPreviousState twice swaps back and forth: with A current and B previous, the first call
/// makes B current and A previous, and the second call restores A.
/// </summary>
public class DefenseBuildingStateMachine
{
    private DefenseBuilding owner;
    private State currentState;
    private State previousState;

    public DefenseBuildingStateMachine(DefenseBuilding owner)
    {
        this.owner = owner;
    }

    public void setCurrentState(State state)
    {
        currentState = state;
    }

    public State getCurrentState()
    {
        return currentState;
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

    public void changeState(State newState)
    {
        previousState = currentState;
        if (currentState != null)
        {
            currentState.exit(owner);
        }
        currentState = newState;
        currentState.enter(owner);
    }

    public void revertToPreviousState()
    {
        if (previousState != null)
        {
            changeState(previousState);
        }
    }

    public bool isInState(State state)
    {
        return currentState == state;
    }
}
