/*
 * A single shared state for a HouseBuilding. Each update it detects and targets units, and when a
 * target exists it tells its units to attack that target. The entity is cast to HouseBuilding, so
 * only houses may be put in this state.
 */
using CoL.Entities;

public class DetectUnitsDefenesArmyState : State
{
    /// <summary>
    /// One instance is shared by every house, so the state keeps no data of its own.
    /// </summary>
    private static DetectUnitsDefenesArmyState instance = new DetectUnitsDefenesArmyState();
    public static State Instance { get { return instance; } }

    private DetectUnitsDefenesArmyState()
    {
    }

    public override void enter(BaseGameEntity entity)
    {
    }

    public override void execute(BaseGameEntity entity, float dt)
    {
        HouseBuilding house = (HouseBuilding)entity;
        house.detectUnits();
        house.targetUnits();

        if (house.getTargetSys().isTargetPresent())
        {
            house.notifyUnitsToAttackTarget(house.getTargetSys().getTarget());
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
