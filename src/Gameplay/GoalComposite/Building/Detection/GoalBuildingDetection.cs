/*
 * Atomic goal that sends a unit looking for a building to attack. Activation asks the unit's path
 * planner for a path to an item of the chosen building kind and marks the goal active, and the
 * result arrives later as a telegram. handleMessage turns a detection message into a target lock
 * on the detected entity plus completion, and a not-detected message into failure. process only
 * activates on first use and then reports whatever status the messages have set.
 */
using UnityEngine;

public class GoalBuildingDetection : Goal
{
    public GoalBuildingDetection(Unit pUnit)
        : base(pUnit, GoalType.goal_detect_building)
    {
    }

    /// <summary>
    /// Resets the goal to inactive so the next process call runs activate again.
    /// </summary>
    public void init()
    {
        status = GoalResults.inactive;
    }

    public override void activate()
    {
        bool isCachedPath=false;

        if (!isCachedPath)
        {
            owner.getPathPlanner().requestPathToItem(decideTIDLookFor());
            
            status = GoalResults.active;
        }
    }

    private bool tryToUsePathCache()
    {
        Point unitCell = owner.getPathPlanner().getUnitCell().gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        PathCache.PathToTarget p = owner.battleMap.getPathManager().getPathCache().tryToGetPath(owner, unitCell);

        if (p != null)
        {
            owner.getPathPlanner().pathInCache = true;
            owner.getTargetSys().setTarget(p.target);
            status = GoalResults.completed;
            owner.getSensorMem().setActive(true);
            owner.getTargetSys().setActive(true);
            return true;
        }
        return false;
    }

    private TID decideTIDLookFor()
    {
        TID tidLookFor = owner.unitModel.PreferedTargetBuildingClass.buildingClassToTID();

        //Here we check if there are any buildings of the prefered class, if there are none
        //by changing the tid of the tidLookFor to any, we "search for everything"
        if (tidLookFor!=TID.ANY_BUILDING && !owner.battleMap.buildingClassesCounter.existInBattle(tidLookFor))
        {
            tidLookFor=TID.ANY_BUILDING;
        }

        return tidLookFor;
    }

    public override GoalResults process()
    {
        activateIfInactive();

        return status;
    }

    public override void terminate()
    {
    }

    public override bool handleMessage(Telegram msg)
    {
        switch(msg.msg)
		{	
            //If we detect a building, destroy it!
            case MessageType.Msg_EntityDetected:
                status = GoalResults.completed;
                BattleMapGameEntity ent= (BattleMapGameEntity) msg.extraInfo;
                    
                // The detected entity gets a BuildingTargetCross only when
                // setTargetABuildingBeforeIfNot returns false; in both cases the target is then
                // set to the detected entity.
                if (!((UnitTargetingSystem)owner.getTargetSys()).setTargetABuildingBeforeIfNot())
                {
                    BuildingTargetCross.create(ent);
                }

                owner.getTargetSys().setTarget(ent);
                owner.getSensorMem().setActive(true);
                owner.getTargetSys().setActive(true);
                owner.setRegulatorsReady();

                // Only units with a positive attack range have the planner save its range point,
                // so a unit with range 0 skips this.
                if (owner.unitModel.AttackRange > 0)
                {
                    owner.getPathPlanner().saveRangeTIDPoint();
                }
                    
                return true;

            case MessageType.Msg_EntityNotDetected:
                status= GoalResults.failed;
                return true;

            // Any other message type also fails the goal, but returns false so the caller treats
            // the message as unhandled.
            default:
                status = GoalResults.failed;
            //works as a unhandledMessage
                return false; 
        }
    }
}
