/// <summary>
/// Puts a DefenseBuilding to sleep with no target for a set time, then hands it to
/// DetectUnitsDefenseBuildingState, whose change calls exit here and wakes the building.
/// </summary>
public class FreezeDefenseBuildingState : State
{
    private float seconds;

    public FreezeDefenseBuildingState(float seconds)
    {
        this.seconds = seconds;
    }

    public override void enter(BaseGameEntity entity)
    {
        DefenseBuilding building = (DefenseBuilding)entity;
        building.setSleep();
        building.getTargetSys().clearTarget();
    }

    public override void execute(BaseGameEntity entity, float dt)
    {
        // The counter is decremented in place: with 2 seconds and dt 0.5, the fourth update
        // reaches 0 and switches.
        seconds -= dt;
        if (seconds <= 0f)
        {
            ((DefenseBuilding)entity).FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
        }
    }

    public override void exit(BaseGameEntity entity)
    {
        ((DefenseBuilding)entity).setAlive();
    }

    public override bool onMessage(BaseGameEntity agent, Telegram msg)
    {
        return false;
    }
}
