/*
 * Limited-lifetime trigger that reacts only to buildings. Its unit overload of tryTrigger is
 * empty, so only the inherited building test can raise OnTrigger. It overrides triggerAgain with
 * an empty body, which replaces the base warning, and keeps the base validity test.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// AttackBuildingTrigger: 
// --Generic: can affect buildings / units on either attacker or defender team
// --Can be temporal
//-----------------------------------------------------------------------------
public class AttackBuildingTrigger : LimitedLifeTimeTrigger
{
    //--------------------------------------------------------------------------
    public AttackBuildingTrigger( ) : base()
    {
    }

    //--------------------------------------------------------------------------
    public override void tryTrigger(BattleMapGameEntity entity)
    {
    }

    //--------------------------------------------------------------------------
    private void setAffectedByABTrigger(int entityID)
    {
        // Sends Msg_AffectedByABTrigger to the entity with zero delay, passing this trigger as the
        // message payload.
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, entityID, MessageType.Msg_AffectedByABTrigger, this, shouldLog: true, force: true);
    }

    //--------------------------------------------------------------------------
    public Building getTarget()
    {
        return null;
    }

    //--------------------------------------------------------------------------
    public override void triggerAgain( int entityID)
    {
 
    }

    //--------------------------------------------------------------------------
    public override bool isValidTriggerForEntity(BattleMapGameEntity entity)
    {
        return base.isValidTriggerForEntity( entity);
    }
}
