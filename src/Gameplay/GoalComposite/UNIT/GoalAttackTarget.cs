/*
 * Pooled composite goal that keeps a unit attacking the target held by its targeting system. It
 * either installs a pooled GoalMoveCloseToTarget when the target is out of reach, or starts the
 * unit's attack and parks an endless GoalWait under it. process switches between these as the
 * target changes, moves or is no longer present. It also keeps the owner in the unitAttackingMe
 * list of a unit target, adding it in attack and removing it when the target changes. init must
 * run before use, because the constructor leaves the owner null.
 */
using System;
using UnityEngine;

public class GoalAttackTarget : GoalComposite
{
    const int STATE_INITIALIZE=0;
    const int STATE_TARGET_HAS_CHANGED=1;
    /// <summary>
    /// state is STATE_INITIALIZE after init and STATE_TARGET_HAS_CHANGED once process sees a
    /// different target; targetCell records where the target stood when the attack started.
    /// </summary>
    int state;
    Point targetCell;
    BattleMapGameEntity target;
    UnitTargetingSystem targSys;

    public GoalAttackTarget()
        : base(null, GoalType.goal_attack_target)
    {
        targetCell = new Point();
    }

    public void init(Unit owner)
    {
        targSys = (UnitTargetingSystem) owner.getTargetSys();
        target=targSys.getTarget();

        this.owner=owner;
        this.state=STATE_INITIALIZE;
        this.targetCell.x=0;
        this.targetCell.y=0;
        status = GoalResults.inactive;
    }

    private void activateInitialize()
    {
        if (!owner.getTargetSys().isTargetPresent())
        {
            status = GoalResults.completed;
            return;
        }

        // When the target is already attackable nothing is added, so the first processSubgoals
        // reports completed and process then calls attack.
        if (!targSys.isTargetAttackable())
        {
            moveCloseToTarget();
        }
    }

    private void activateTargetHasChanged()
    {
        // The previous target drops the owner from its attacker list before the new target is
        // read.
        if(target.getCommonModel().getTID().isUnitTid())
        {
            Unit unit = (Unit) target;

            if (unit.unitAttackingMe.Contains(owner))
            {
                unit.unitAttackingMe.Remove(owner);
            }
        }
            
        target=owner.getTargetSys().getTarget();
        targetCell.x = target.cell.x;
        targetCell.y = target.cell.y;

        if (targSys.isTargetAttackable())
        {
            if(owner.state==BattleMapGameEntity.Status.attack)
            {
                attack();
            }
            else
            {
                attack();
            }
        }
        else
        {
            removeAllSubgoals();
            moveCloseToTarget();
        }
    }

    public override void activate()
    {
        status = GoalResults.active;
        removeAllSubgoals();

        switch(state)
        {
            case STATE_INITIALIZE:
                activateInitialize();
                break;

            case STATE_TARGET_HAS_CHANGED:
                activateTargetHasChanged();
                break;
        }
    }

    public override GoalResults process()
    {
        activateIfInactive();
        
        //If the target has changed reprocess all
        if(owner.getTargetSys().isTargetPresent() && target != owner.getTargetSys().getTarget())
        {
            state = STATE_TARGET_HAS_CHANGED;
            activate();
        }

        status = processSubgoals();
        
        // Worked case: init with an attackable target leaves targetCell at (0,0) and no subgoal,
        // so this branch runs, copies the target's cell and starts the attack.
        if (status == GoalResults.completed)
        {
            if (targSys.isTargetAttackable())
            {
                //If we just totally killed something, but we arent attacking, this lets us
                //continue the attack so that the unit can again attack or run to the next target.
                if (!owner.isAttacking())
                {
                    targetCell.x = target.cell.x;
                    targetCell.y = target.cell.y;
                    status=GoalResults.active;
                    attack();
                    return status;
                }
            }
            else
            {
                if (!owner.getTargetSys().isTargetPresent())
                    return status;

                removeAllSubgoals();
                moveCloseToTarget();
            }
        }

        // With no target the goal completes and the attack stops. If the target has left the cell
        // it was attacked in, the goal only records the new cell while the target is still in
        // reach; otherwise it drops the attack and chases.
        if(owner.getTargetSys().isTargetPresent())
        {
            //If our target has moved to another cell while we attack
            if (owner.isAttacking() && target.cell != targetCell)
            {
                if (targSys.isTargetAttackable())
                {	
                    targetCell.x=target.cell.x;
                    targetCell.y=target.cell.y;
                }
                else
                {
                    owner.battleMap.getTPS().setPointStateOfTarget(owner, target, targetCell, 0, null);

                    removeAllSubgoals();
                    moveCloseToTarget();
                }
            }
        }
        else
        {
            status = GoalResults.completed;
            owner.stopAttack();
        }
        
        // A failure is turned into inactive here, so the next process call runs activate again in
        // the current state.
        reactivateIfFailed();

        return status;
    }

    public override void terminate()
    {
        owner.stopAttack();
        
		owner.getSteering().moveToOff();
    }

    private void moveCloseToTarget()
    {
        GoalMoveCloseToTarget goalMoveCloseToTarget = PoolSystem.GMoveCloseToTargetPool.newObject();
        goalMoveCloseToTarget.init(owner, owner.getTargetSys().getTarget());
        addSubgoal(goalMoveCloseToTarget);
        owner.stopAttack();
    }

    private void attack()
    {
        owner.attack(true);
        removeAllSubgoals();
        // A GoalWait with its default duration never completes, so the attack goes on until
        // process removes this subgoal.
        addSubgoal(new GoalWait().init(owner));

        //Adding to the unit array.
        BattleMapGameEntity bge = owner.getTargetSys().getTarget();

        if(bge.getCommonModel().getTID().isUnitTid())
        {
            Unit unit = (Unit) bge;

            // The Contains check keeps the owner in the list at most once.
            if (!unit.unitAttackingMe.Contains(owner))
            {
                unit.unitAttackingMe.Add(owner);
            }
        }
    }

    public override bool handleMessage(Telegram msg)
    {
        bool handled = forwardMessageToFrontMostSubgoal(msg);
        return handled;
    }
}
