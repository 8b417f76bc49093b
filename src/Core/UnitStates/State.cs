/// <summary>
/// A state of a BaseGameEntity's state machine: entered, run every update with dt, exited, and sent
/// telegrams.
/// </summary>
public abstract class State
{
    public abstract void enter(BaseGameEntity entity);

    public abstract void execute(BaseGameEntity entity, float dt);

    public abstract void exit(BaseGameEntity entity);

    public abstract bool onMessage(BaseGameEntity agent, Telegram msg);
}
