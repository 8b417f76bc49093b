/*
 * Composite goal that runs the behaviour for the unit's current spell. Activation reads the spell
 * from the unit's spell system and installs the matching subgoal for a move-to-area or
 * attack-building spell, or completes when no spell is present. process restarts the goal on
 * failure and returns it to inactive when the current spell differs from the one read, so the next
 * call rebuilds for the new spell.
 */
using UnityEngine;

public class GoalAffectedBySpell : GoalComposite {
    private Point centerCell;
    private Spell spell;

    public GoalAffectedBySpell(Unit pUnit)
        : base(pUnit, GoalType.goal_affected_by_spell)
    {
    }

    public override void activate()
    {
        UnitSpellSystem spellSys = owner.getSpellSys();

        if (spellSys.isSpellPressent())
        {
            spell=owner.getSpellSys().getCurSpell();

            // A spell with any other TID gets no new subgoal here, though the goal still becomes
            // active.
            if (spell.spellModel.TID == TID.TID_SPELL_MOVE_TO_AREA)
            {                
                removeAllSubgoals();
                addSubgoal(new GoalAffectedByMoveToAreaSpell(owner, spell));
            }
            else if (spell.spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
            {                
                removeAllSubgoals();
                addSubgoal(new GoalAffectedByAttackBuildingSpell(owner, (AttackBuildingSpell) spell));
            }

            status = GoalResults.active;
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
        
        if (status == GoalResults.failed)
        {
            activate();
        }

        if (spell != owner.getSpellSys().getCurSpell())
        {
            status=GoalResults.inactive;
        }
        
        return status;
    }

    public override void terminate()
    {
    }

    public override bool handleMessage(Telegram msg)
    {
        bool handled = forwardMessageToFrontMostSubgoal(msg);

        if (!handled)
        {
            switch(msg.msg)
            {
                // An effect-completed telegram ends the goal and clears the unit's spell only when
                // no subgoal has handled it.
                case MessageType.Msg_TriggerEffectCompleted:
                    status=GoalResults.completed;
                    owner.getSpellSys().clearSpell();
                    return true;
            }
        }
        
        return false;
    }
}
