// One side of a battle: its units, buildings and defense buildings, its opponent, and messages to all of them.
using System.Collections.Generic;
using UnityEngine;

public class Team
{
    /// <summary>
    /// attack or defender, set from the isDefender flag given to the constructor.
    /// </summary>
    public TeamAction action;

    private BattleMap battleMap;
    /// <summary>
    /// Stays null until setOpponent is called.
    /// </summary>
    private Team opponent;
    private List<Unit> units = new List<Unit>();
    private List<Building> buildings = new List<Building>();
    private List<DefenseBuilding> defBuildings = new List<DefenseBuilding>();

    public Team(BattleMap battleMap, bool isDefender)
    {
        this.battleMap = battleMap;
        action = isDefender ? TeamAction.defender : TeamAction.attack;
    }

    public void setOpponent(Team opponent)
    {
        this.opponent = opponent;
    }

    public Team getOpponent()
    {
        return opponent;
    }

    /// <summary>
    /// The live list is returned, so changes made by the caller change the team itself.
    /// </summary>
    public IList<Unit> getUnits()
    {
        return units;
    }

    public IList<Building> getBuildings()
    {
        return buildings;
    }

    public IList<DefenseBuilding> getDefBuildings()
    {
        return defBuildings;
    }

    public int getNumBuildings()
    {
        return buildings.Count;
    }

    public void addUnit(Unit unit)
    {
        units.Add(unit);
    }

    // Takes the unit out of the team and of the entity registry; its game object goes at the end of the frame.
    public bool removeUnit(Unit unit, int indx)
    {
        // indx is only a hint. If it does not point at the unit, the unit is searched for; for
        // example removeUnit(u, 3) with u now at 2 removes index 2. If the unit is not in the
        // team, the method returns false and nothing is removed or destroyed.
        if (indx < 0 || indx >= units.Count || units[indx] != unit)
        {
            indx = units.IndexOf(unit);
        }
        if (indx < 0)
        {
            return false;
        }
        units.RemoveAt(indx);
        Singleton<EntityManager>.Instance.removeEntity(unit);
        Object.Destroy(unit.gameObject);
        return true;
    }

    public bool removeUnitAtIndx(int indx)
    {
        // An index outside the list throws from the list indexer before removeUnit is reached.
        return removeUnit(units[indx], indx);
    }

    // A pre-filled squad unit of the team enters the battle at the cell.
    public Unit spawnUnitInBattle(int id, Point cell)
    {
        // The squad unit must already be in the team. The first unit with the id is spawned, and
        // null comes back when none matches.
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i].getID() == id)
            {
                units[i].spawn(cell);
                return units[i];
            }
        }
        return null;
    }

    public void addBuilding(Building building)
    {
        // A defense building is kept in both lists, so it is updated and counted as a building
        // too.
        buildings.Add(building);
        DefenseBuilding defense = building as DefenseBuilding;
        if (defense != null)
        {
            defBuildings.Add(defense);
        }
    }

    public bool removeBuilding(Building building, bool destroy = false)
    {
        // The defense list is cleaned even if the building was not in buildings. Finalizing and
        // destroying happen only when it was in buildings and destroy is true.
        bool removed = buildings.Remove(building);
        DefenseBuilding defense = building as DefenseBuilding;
        if (defense != null)
        {
            defBuildings.Remove(defense);
        }
        if (removed && destroy)
        {
            building.finalize();
            Singleton<EntityManager>.Instance.removeEntity(building);
            Object.Destroy(building.gameObject);
        }
        return removed;
    }

    /// <summary>
    /// Affects only the defense list; the building is still counted, updated and notified.
    /// </summary>
    public void removeDefenseBuilding(DefenseBuilding defense)
    {
        defBuildings.Remove(defense);
    }

    public void update(float dt)
    {
        for (int i = 0; i < units.Count; i++)
        {
            // Disabled units are skipped, while every building is updated each frame.
            if (!units[i].isDisabled())
            {
                units[i].update(dt);
            }
        }
        for (int i = 0; i < buildings.Count; i++)
        {
            buildings[i].update(dt);
        }
    }

    // Sends the message to every unit and building of the team.
    public void notifyTeam(double delay, int sender, MessageType msg, object extraInfo)
    {
        MessageDispatcher dispatcher = Singleton<MessageDispatcher>.Instance;
        for (int i = 0; i < units.Count; i++)
        {
            // Each unit and building gets its own message with the same delay, sender and payload.
            dispatcher.DispatchMsg(delay, sender, units[i].getID(), msg, extraInfo);
        }
        for (int i = 0; i < buildings.Count; i++)
        {
            dispatcher.DispatchMsg(delay, sender, buildings[i].getID(), msg, extraInfo);
        }
    }

    public void notifyTeamOfUnitRemoval(Unit unitRemoved)
    {
        // The removed unit is both the sender id and the payload.
        notifyTeam(MessageDispatcher.SEND_MSG_IMMEDIATELY, unitRemoved.getID(), MessageType.Msg_UnitRemoved, unitRemoved);
    }

    public void notifyTeamOfBuildingRemoval(Building buildingRemoved, Unit killer)
    {
        // With no killer, the message goes out with SENDER_ID_IRRELEVANT as sender.
        int sender = killer != null ? killer.getID() : MessageDispatcher.SENDER_ID_IRRELEVANT;
        notifyTeam(MessageDispatcher.SEND_MSG_IMMEDIATELY, sender, MessageType.Msg_BuildingRemoved, buildingRemoved);
    }

    // Tells the entity the unit was attacking that the unit no longer attacks it.
    public void notifyTeamILeftAttackingEntity(BattleMapGameEntity target, Unit unit)
    {
        if (target == null)
        {
            return;
        }
        // A null target sends nothing. The unit's id is the sender and the unit itself is the
        // payload.
        Singleton<MessageDispatcher>.Instance.DispatchMsg(MessageDispatcher.SEND_MSG_IMMEDIATELY, unit.getID(), target.getID(), MessageType.Msg_EntityLeftAttacking, unit);
    }

    public void onGameOpen()
    {
    }

    public void onGameClose()
    {
        for (int i = 0; i < units.Count; i++)
        {
            units[i].finalize();
            Object.Destroy(units[i].gameObject);
        }
        // Buildings are finalized from a copy, so changes to buildings during finalize cannot
        // disturb the loop.
        List<Building> toClose = new List<Building>(buildings);
        for (int i = 0; i < toClose.Count; i++)
        {
            toClose[i].finalize();
            Object.Destroy(toClose[i].gameObject);
        }
        // Unlike removeUnit and removeBuilding, this does not call EntityManager.removeEntity; it
        // only finalizes, destroys and empties the lists.
        units.Clear();
        buildings.Clear();
        defBuildings.Clear();
    }
}
