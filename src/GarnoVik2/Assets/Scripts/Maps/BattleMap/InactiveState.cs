/// <summary>
/// A single shared state that does nothing: all its steps are empty and it handles no message, so
/// the entity stays idle.
/// </summary>
public class InactiveState : State
{
    private static InactiveState instance = new InactiveState();
    public static State Instance { get { return instance; } }

    private InactiveState()
    {
    }

    public override void enter(BaseGameEntity entity)
    {
    }

    public override void execute(BaseGameEntity entity, float dt)
    {
    }

    public override void exit(BaseGameEntity entity)
    {
    }

    public override bool onMessage(BaseGameEntity agent, Telegram msg)
    {
        return false;
    }
}
