/*
 * Composite goal that makes a unit attack the building chosen by an attack-building spell. While
 * the spell's target exists and is not disabled, activation turns on sensing and targeting, lets
 * the planner jump walls, sets the spell target, clears any old path and installs a pooled
 * GoalAttackTarget; otherwise the goal completes at once.
 */
using UnityEngine;

public class GoalAffectedByAttackBuildingSpell : GoalComposite 
{
    private Point centerCell;
    private AttackBuildingSpell spell;
    
    public GoalAffectedByAttackBuildingSpell(Unit pUnit, AttackBuildingSpell spell) 
        : base(pUnit, GoalType.goal_affected_by_attack_building_spell)
    {
		this.spell = spell;
    }

    public override void activate()
    {
        if (spell.getTarget()!=null && !spell.getTarget().isDisabled())
        {
            owner.getSensorMem().setActive(true);
            owner.getTargetSys().setActive(true);
            status=GoalResults.active;
            owner.getPathPlanner().setCanJumpWalls(true);
            owner.getTargetSys().setTarget(spell.getTarget());
            owner.getPathPlanner().clearPath();

            removeAllSubgoals();

            GoalAttackTarget ga = PoolSystem.GAttackTargetPool.newObject();
            ga.init(owner);
            addSubgoal(ga);
        }
        else
        {
            status = GoalResults.completed;
        }
    }
    
    public override GoalResults process ()
    {
        activateIfInactive();
        
        status=processSubgoals();

        // A failed attack is started again from scratch as long as the spell target is still
        // present and enabled.
        if (status == GoalResults.failed && spell.getTarget()!=null && !spell.getTarget().isDisabled())
        {
            activate();
        }
        
        return status;
    }

    public override void terminate()
    {
        // Undoes the wall jumping allowed in activate.
        owner.getPathPlanner().setDefaultCanJumpWalls();
    }

    public override bool handleMessage(Telegram msg)
    {
        bool handled = forwardMessageToFrontMostSubgoal(msg);
        
        return false;
    }
}
