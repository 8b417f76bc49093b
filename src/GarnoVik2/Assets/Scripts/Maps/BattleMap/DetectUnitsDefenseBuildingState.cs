/// <summary>
/// A single shared state for a DefenseBuilding. Each update it detects and targets units, and it
/// attacks only when the targeting system holds a target. It casts the entity, so it needs
/// DefenseBuilding owners.
/// </summary>
public class DetectUnitsDefenseBuildingState : State
{
    private static DetectUnitsDefenseBuildingState instance = new DetectUnitsDefenseBuildingState();
    public static State Instance { get { return instance; } }

    private DetectUnitsDefenseBuildingState()
    {
    }

    public override void enter(BaseGameEntity entity)
    {
    }

    public override void execute(BaseGameEntity entity, float dt)
    {
        DefenseBuilding building = (DefenseBuilding)entity;
        building.detectUnits();
        building.targetUnits();

        if (building.getTargetSys().isTargetPresent())
        {
            building.attackUnit();
        }
    }

    public override void exit(BaseGameEntity entity)
    {
    }

    public override bool onMessage(BaseGameEntity agent, Telegram msg)
    {
        return false;
    }
}
