/// <summary>
/// The same four-step state lifecycle as State, but typed to Unit and driven by UnitStateMachine.
/// </summary>
public abstract class UnitState
{
    public abstract void enter(Unit entity);

    public abstract void execute(Unit entity, float dt);

    public abstract void exit(Unit entity);

    public abstract bool onMessage(Unit agent, Telegram msg);
}
