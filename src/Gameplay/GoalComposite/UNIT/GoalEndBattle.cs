/*
 * Composite goal that stops a unit at the end of a battle. A unit that is alive, enabled and not
 * spawning loses sensing and its target and plays the walk animation. Every unit then gets a
 * pooled GoalWait with its default duration, which never completes, so process keeps returning
 * active.
 */
using UnityEngine;

public class GoalEndBattle : GoalComposite 
{
    public GoalEndBattle(Unit owner)
        : base(owner, GoalType.goal_end_battle)
    {
    }

    public override void terminate ()
    {
    }

    public override void activate()
    {
		status = GoalResults.active;
		removeAllSubgoals();

        if (!owner.isDead() && !owner.isDisabled() && !owner.isSpawning())
        {
            owner.getSensorMem().setActive(false);
            owner.getTargetSys().setActive(false);
            owner.getTargetSys().clearTarget();
            owner.getAnimSys().setAnim("walk", 0);
        }
        
        addSubgoal(PoolSystem.GoalWaitPool.newObject().init(owner));
    }
    
    public override GoalResults process ()
    {        
        activateIfInactive();
        
		status=processSubgoals();
        
        return status;
    }

    public override void render()
    {
        base.render();
    }
}
