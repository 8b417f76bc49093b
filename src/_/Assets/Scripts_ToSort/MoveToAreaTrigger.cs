/*
 * Tracks each unit through two stages by entity ID. When a unit first touches the outer circular
 * region (spell Radius), it is sent Msg_AffectedByMoveToAreaTrigger. When it later touches the
 * inner region (spell MinRadius), it is sent Msg_TriggerEffectCompleted. The targeted dictionary
 * stores each unit's stage, so each message goes out once per stage unless triggerAgain resets the
 * unit. triggerAgain lets a unit that has not completed start over from the first stage.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// MoveToAreaTrigger: 
// --Affects only units
// --Can be temporal
//-----------------------------------------------------------------------------
public class MoveToAreaTrigger : LimitedLifeTimeTrigger
{
    //--------------------------------------------------------------------------
    const byte STATE_UNIT_NOT_TRIGGERED = 0;
    /// <summary>
    /// A missing key stands for the not-triggered stage; this class never stores
    /// STATE_UNIT_NOT_TRIGGERED.
    /// </summary>
    const byte STATE_UNIT_TRIGGERED = 1;
    const byte STATE_UNIT_COMPLETED = 2;

    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    Dictionary<int, byte> targeted;
    GameTriggerRegionTileCircle smallRegionOfInfluence;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public MoveToAreaTrigger() : base()
    {
    }

    //--------------------------------------------------------------------------    
    public bool init(BattleMap world, SpellModel spellModel, Point centerCell)
    {
        addCircularTileRegion(centerCell, 1, 1, spellModel.Radius);
        // Both regions use centerCell as a 1×1 origin; the inner one uses MinRadius as its range.
        smallRegionOfInfluence = new GameTriggerRegionTileCircle(centerCell, 1, 1, spellModel.MinRadius);

        // init must run before tryTrigger or triggerAgain, since both use targeted.
        targeted = new Dictionary<int, byte>();

        addBlinkBehavior();
        return true;
    }

    //--------------------------------------------------------------------------
    public override void render()
    {
        if (Singleton<DebugConstants>.Instance.drawTriggers)
        {
            base.render();
        }
    }

    //--------------------------------------------------------------------------        
    public override void tryTrigger(BattleMapGameEntity entity)
    {
        int entityID = entity.getID();

        byte state;
        // state is meaningful only when the key exists.
        bool targetAlreadyTriggeredOnce = targeted.TryGetValue(entityID,out state);

        if (!targetAlreadyTriggeredOnce)
        {
            if (isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH))
            {
                setAffectedByMoveToAreaTrigger(entityID);
                targeted[entityID] = STATE_UNIT_TRIGGERED;
            }
            
        }
        else if ( targetAlreadyTriggeredOnce && state == STATE_UNIT_TRIGGERED )
        {
            // The inner region is checked only for units in the triggered stage. Completed units
            // match neither branch and are ignored from then on.
            if (smallRegionOfInfluence.isTouching(entity.cell, entity.cellsCollW, entity.cellsCollH) )
            {
                setCompletedMoveToAreaTrigger(entityID);
                targeted[entityID] = STATE_UNIT_COMPLETED;
            }
        }

    }
     
    //--------------------------------------------------------------------------
    private void setAffectedByMoveToAreaTrigger(int entityID)
    {
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, entityID, MessageType.Msg_AffectedByMoveToAreaTrigger, this, shouldLog:true, force: true);
    }    
    
    //--------------------------------------------------------------------------
    private void setCompletedMoveToAreaTrigger(int entityID)
    {
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, entityID, MessageType.Msg_TriggerEffectCompleted, this, shouldLog: true, force: true);
    }

    //--------------------------------------------------------------------------
    public int getRadius()
    {
        return 0;
    }

    //--------------------------------------------------------------------------
    public override void triggerAgain(int entityID)
    {
        byte state;
        bool result = targeted.TryGetValue(entityID, out state);
        // Removing the entry sends the unit back to the first stage, so its next touch of the
        // outer region sends the affected message again. Completed units and unknown IDs are left
        // as they are.
        if (result && state != STATE_UNIT_COMPLETED)
        {
            targeted.Remove(entityID);          
        }
    }
}
