/*
 * Hides buildings for the span of a spell. init places a circular tile region around the spell's
 * centre cell. It also schedules enableBuildingsDetection to run after the spell's start delay
 * plus active duration, and starts the blink cue. While the trigger lives, each detectable
 * building whose block touches the region is recorded and sent Msg_MakeBuildingUndetectable. When
 * the scheduled call fires, every recorded building is sent Msg_MakeBuildingDetectable. Units are
 * ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// UndetecatableBuildingTrigger: 
// --Affects only buildings
// --Can be temporal
//-----------------------------------------------------------------------------
public class UndetectectableBuildingTrigger : LimitedLifeTimeTrigger
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    IList<Building> undetecBuildings;

    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public UndetectectableBuildingTrigger() : base()
    {
    }
    //--------------------------------------------------------------------------
    public bool init( BattleMap world, SpellModel spellModel, Point centerCell)
    {
        // The centre cell is treated as a single 1×1 block, and the spell radius becomes the
        // region's tile range.
        addCircularTileRegion( centerCell, 1, 1, spellModel.Radius);

        // Launch time planner to make the buildings detectable again when the trigger's life time is over
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), spellModel.StartDelay + spellModel.DurationActive, new InvokeTimeFinish(enableBuildingsDetection), 1);

        // The blink length comes from the inherited startDelay and durationActive fields rather
        // than from spellModel.
        addBlinkBehavior();
        return true;
    }

    //--------------------------------------------------------------------------
    void enableBuildingsDetection()
    {
        // The list is created on the first building affected, so null means no building was ever
        // hidden and no message is sent.
        if (undetecBuildings != null)
        {
            for (int i = 0; i < undetecBuildings.Count; i++)
            {            
                // Each recorded building gets the reverse message with zero delay. The list is not
                // cleared afterwards.
                Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, undetecBuildings[i].getID(), MessageType.Msg_MakeBuildingDetectable, null, shouldLog: true, force: true );
            }
        }
    }

    //--------------------------------------------------------------------------
    public override void render()
    {
        // Region markers are drawn only while the drawTriggers debug flag is on.
        if (Singleton<DebugConstants>.Instance.drawTriggers)
        {
            base.render();
        }
    }

    //--------------------------------------------------------------------------
    public override void tryTrigger(BattleMapGameEntity entity) { }
    
    //--------------------------------------------------------------------------
    public override void tryTrigger(Building building)
    {
        // Only buildings that still report themselves detectable are tested, so a building that
        // already reports undetectable is skipped on later passes.
        if (building.isDetectable())
        {         
            // The building is tested from its blocking pivot cell with its collision width and
            // height.
            bool activated = isTouchingGameTrigger(building.getBlockingPivotCell(), building.cellsCollW, building.cellsCollH);

            if (activated)
            {
                if (undetecBuildings == null)
                {
                    undetecBuildings = new List<Building>();
                }
                // The building is recorded before the message goes out, so it is on the list that
                // enableBuildingsDetection walks later.
                undetecBuildings.Add(building);

                Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, building.getID(), MessageType.Msg_MakeBuildingUndetectable, null, shouldLog: true, force: true );
            }
        }

    }

}
