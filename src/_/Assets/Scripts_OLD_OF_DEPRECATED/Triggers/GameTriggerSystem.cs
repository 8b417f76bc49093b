/*
 * Keeps every live trigger and, at registration, sorts each one into audience lists. Each frame it
 * can then try only the triggers that concern defender units, defender buildings, attacker units,
 * or no entity. update runs the try passes first, then steps every trigger's timer and removes any
 * trigger marked for removal. A removed trigger leaves all lists, is unregistered from the
 * EntityManager and has its GameObject destroyed. register and removeTriggerFromOtherLists apply
 * the same routing rules, so each trigger leaves exactly the lists it joined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTriggerSystem
{
    //--------------------------------------------------------------------------
    // Data
    //--------------------------------------------------------------------------
    List<GameTrigger> allTriggers;
    /// <summary>
    /// The audience lists hold the same trigger objects as allTriggers. A Defender trigger with
    /// UnitAndBuilding sits in both defender lists.
    /// </summary>
    List<GameTrigger> triggersAffectUnitDefenderTeam;
    List<GameTrigger> triggersAffectBuildingDefenderTeam;
    List<GameTrigger> triggersAffectUnitAttackerTeam;
    List<GameTrigger> triggersAffectNone;


    //--------------------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------------------
    public GameTriggerSystem()
    {
        allTriggers = new List<GameTrigger>();
        triggersAffectUnitDefenderTeam = new List<GameTrigger>();
        triggersAffectUnitAttackerTeam = new List<GameTrigger>();
        triggersAffectBuildingDefenderTeam = new List<GameTrigger>();
        triggersAffectNone = new List<GameTrigger>();
    }
      
    //--------------------------------------------------------------------------   
    public void update(IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackUnits, float dt)
    {
        // The try passes run before the timers are stepped, so a trigger whose time runs out in
        // this frame's update has still been tried this frame.
        tryGameTriggers(defenderUnits, triggersAffectUnitDefenderTeam);
        tryGameTriggers(defenderBuildings, triggersAffectBuildingDefenderTeam);
        tryGameTriggers(attackUnits, triggersAffectUnitAttackerTeam);

        // The none list is tried with no entities and no active check; each trigger receives a
        // null building.
        tryGameTriggers(triggersAffectNone); //Those that must trigger always

        updateTriggers(dt);
    }

    //--------------------------------------------------------------------------
    private void updateTriggers(float dt)
    {
        GameTrigger trigger;
        int i = 0;
        // count is kept in step by hand because RemoveAt shifts later items down. i advances only
        // when nothing was removed, so the item that moves into slot i is not skipped.
        int count = allTriggers.Count;
        while (i < count)
        {
            trigger = allTriggers[i];
            if (trigger.isToBeRemoved())
            {
                // A trigger is removed in this order: out of allTriggers, out of the
                // EntityManager, out of the audience lists, and finally its GameObject is
                // destroyed.
                allTriggers.RemoveAt(i);
                Singleton<EntityManager>.Instance.removeEntity((BaseGameEntity)trigger);
                removeTriggerFromOtherLists(trigger);
                UnityEngine.Object.Destroy(trigger.gameObject);
                count--;
            }
            else
            {
                // A trigger whose update marks it for removal stays in every list until the next
                // update call reaches it.
                trigger.update(dt);
                i++;
            }
        }
    }

    //--------------------------------------------------------------------------   
    public void register(GameTrigger trigger)
    {
        // Defender triggers go to the building list for Building or UnitAndBuilding, and to the
        // unit list for Unit or UnitAndBuilding. Attacker triggers go to the attacker unit list
        // whatever affectEntities says, and None triggers go to the none list. Any other
        // combination lands only in allTriggers.
        if (trigger.affectTeam == AffectToTeam.Defender)
        {
            if (trigger.affectEntities == AffectToEntities.Building || trigger.affectEntities == AffectToEntities.UnitAndBuilding)
            {
                triggersAffectBuildingDefenderTeam.Add(trigger);
            }
        }
        if (trigger.affectTeam == AffectToTeam.Defender)
        {
            if (trigger.affectEntities == AffectToEntities.Unit || trigger.affectEntities == AffectToEntities.UnitAndBuilding )
            {
                triggersAffectUnitDefenderTeam.Add(trigger);
            }
        }
        if (trigger.affectTeam == AffectToTeam.Attacker)
        {
            triggersAffectUnitAttackerTeam.Add(trigger);
        }
        if (trigger.affectTeam == AffectToTeam.None)
        {
            triggersAffectNone.Add(trigger);
        }

        // There is no duplicate check: registering the same trigger twice adds it twice to each
        // list.
        allTriggers.Add(trigger);
    }

    //--------------------------------------------------------------------------
    private void removeTriggerFromOtherLists(GameTrigger trigger)
    {
        
            // Mirrors the routing in register so that each list the trigger joined loses it.
            // List.Remove drops only the first match.
            if(trigger.affectTeam == AffectToTeam.Defender)
            {
                if (trigger.affectEntities == AffectToEntities.UnitAndBuilding || trigger.affectEntities == AffectToEntities.Building)
                {
                    triggersAffectBuildingDefenderTeam.Remove(trigger);
                }
            }

            if (trigger.affectTeam == AffectToTeam.Attacker)
            {
                triggersAffectUnitAttackerTeam.Remove(trigger);
            }

            if (trigger.affectTeam == AffectToTeam.Defender && (trigger.affectEntities == AffectToEntities.Unit || trigger.affectEntities == AffectToEntities.UnitAndBuilding))
            {
                triggersAffectUnitDefenderTeam.Remove(trigger);
            }

            if (trigger.affectTeam == AffectToTeam.None)
            {
                triggersAffectNone.Remove(trigger);
            }
    }

    //--------------------------------------------------------------------------
    private void tryGameTriggers(IList<Unit> units, IList<GameTrigger> triggers)
    {
        for (int k = 0; k < triggers.Count; k++)
        {
            GameTrigger trigger = triggers[k];
            
            if(!trigger.isActive())
            {
                continue;
            }

            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];

                // Units that are spawning or dead are skipped before the per-unit readiness check.
                if (unit.isSpawning() || unit.isDead())
                {
                    continue;
                }

                // The unit decides from the trigger's ID, shared flag, TID and targetPerSec
                // whether this trigger may act on it now; only then is tryTrigger called.
                if (unit.isReadyForGameTriggerUpdate(trigger.getID(), trigger.shared, trigger.TID, trigger.targetPerSec))
                {
                    trigger.tryTrigger(unit);
                }
            }
        }
    }

    //--------------------------------------------------------------------------
    private void tryGameTriggers(IList<GameTrigger> triggers)
    {
        for (int k = 0; k < triggers.Count; k++)
        {
            GameTrigger trigger = triggers[k];
            // Casting null to Building selects the tryTrigger(Building) overload. Unlike the other
            // passes, this one makes no active check.
            trigger.tryTrigger ( (Building)null);   
        }
    }

    //--------------------------------------------------------------------------
    private void tryGameTriggers(IList<Building> buildings, IList<GameTrigger> triggers)
    {
        for (int k = 0; k < triggers.Count; k++)
        {
            GameTrigger trigger = triggers[k];

            if (!trigger.isActive())
            {
                continue;
            }

            for (int i = 0; i < buildings.Count; i++)
            {
                Building building = buildings[i];
                // Buildings are filtered with isAlive, whereas units are filtered with isSpawning
                // and isDead.
                if (building.isAlive() && building.isReadyForGameTriggerUpdate(trigger.getID(), trigger.shared, trigger.TID, trigger.targetPerSec))
                {
                    trigger.tryTrigger(building);
                }
            }
        }
    }
   
    //--------------------------------------------------------------------------
    public void clear()
    {
        // Destroys each trigger's GameObject and then empties all five lists at once. No trigger's
        // OnRemoveTrigger is raised on this path.
        for (int i = 0; i < allTriggers.Count; ++i)
        {
            UnityEngine.Object.Destroy(allTriggers[i].gameObject);
        }

        allTriggers.Clear();
        triggersAffectUnitDefenderTeam.Clear();
        triggersAffectBuildingDefenderTeam.Clear();
        triggersAffectUnitAttackerTeam.Clear();
        triggersAffectNone.Clear();
    }

    //--------------------------------------------------------------------------
    public void render()
    {
        for (int i = 0; i < allTriggers.Count; ++i)
        {
            allTriggers[i].render();
        }
    }

    //--------------------------------------------------------------------------
    public List<GameTrigger> getGameTriggers()
    {
        // Returns the live defender-unit list rather than a copy, so callers see later
        // registrations and removals.
        return triggersAffectUnitDefenderTeam;
    }
}
