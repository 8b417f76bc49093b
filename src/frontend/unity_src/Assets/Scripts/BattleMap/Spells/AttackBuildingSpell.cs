/*
 * Sends each entity its region triggers on to attack the spell's target building, through
 * Msg_AffectedByABTrigger and only once per entity ID. When the trigger is removed, every entity
 * told so far gets Msg_TriggerEffectCompleted before the base cleanup runs.
 */
using System.Collections.Generic;

// Sends the units that cross its region to attack the spell's target building.
public class AttackBuildingSpell : Spell
{
    private ISet<int> affected = new HashSet<int>();

    public AttackBuildingSpell() : base()
    {
    }

    public override bool init(BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget)
    {
        // Cleared on init so that IDs from an earlier use of this object don't block the messages.
        affected.Clear();
        return base.init(world, spellModel, centerCell, entityTarget);
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        // Once the target is gone, disabled or destroyed, no new entities are told. Those already
        // told stay in the set and still get the completion message.
        if (target == null || target.isDisabled() || target.isDestroyed())
        {
            return;
        }

        // HashSet.Add returns false for an ID already present, so repeated triggers on one entity
        // send a single message.
        if (affected.Add(mapGameEntity.getID()))
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0f, 0, mapGameEntity.getID(), MessageType.Msg_AffectedByABTrigger, this);
        }
    }

    protected override void onRemoveTriggerHandler()
    {
        foreach (int id in affected)
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0f, 0, id, MessageType.Msg_TriggerEffectCompleted, this);
        }
        affected.Clear();

        base.onRemoveTriggerHandler();
    }
}
