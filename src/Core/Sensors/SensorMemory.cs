/*
 * Each batch update rebuilds the list of opposing units the owner can see. Null, dead, disabled
 * and spawning units are skipped, and the view test is left to subclasses. The class also keeps a
 * set of entity IDs marked unreachable, which the reachability checks read, and a count of
 * approaches per ID. The list is cleared at the start of every update, so callers read it between
 * updates. finalize unregisters from the batch updater and empties all three collections.
 */
using System.Collections.Generic;

// What an entity perceives: the enemy units in its field of view and which entities it cannot reach.
public abstract class SensorMemory
{
    protected BattleMapGameEntity owner;
    protected CombatRangeBehavior combatRange;
    protected IList<Unit> unitsInFOV = new List<Unit>();
    protected ISet<int> unreachables = new HashSet<int>();
    protected IDictionary<int, int> aprouchTimes = new Dictionary<int, int>();
    protected bool active = true;
    public bool allowUpdate;

    public SensorMemory(BattleMapGameEntity owner, CombatRangeBehavior combatRange)
    {
        this.owner = owner;
        this.combatRange = combatRange;
    }

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.getSensorBBU().register(this);
    }

    public virtual void finalize()
    {
        if (Singleton<BattleBatchUpdate>.Instance != null)
        {
            Singleton<BattleBatchUpdate>.Instance.getSensorBBU().unRegister(this);
        }
        allowUpdate = false;
        unitsInFOV.Clear();
        unreachables.Clear();
        aprouchTimes.Clear();
    }

    public void update()
    {
        updateVision();
    }

    public void updateVision()
    {
        unitsInFOV.Clear();
        // With no team or no opponent the list stays empty.
        if (owner.getTeam() == null || owner.getTeam().getOpponent() == null)
        {
            return;
        }

        IList<Unit> enemies = owner.getTeam().getOpponent().getUnits();
        for (int i = 0; i < enemies.Count; i++)
        {
            Unit u = enemies[i];
            if (u == null || u.isDead() || u.isDisabled() || u.isSpawning())
            {
                continue;
            }
            if (isInFieldOfView(u))
            {
                unitsInFOV.Add(u);
            }
        }
    }

    protected abstract bool isInFieldOfView(Unit unit);

    public abstract bool isEntityAttacable(BattleMapGameEntity target);

    public IList<Unit> getUnitsInFieldOfView()
    {
        return unitsInFOV;
    }

    public int getUnitsFieldOfViewCount()
    {
        return unitsInFOV.Count;
    }

    public bool isUnitWithinFOV(Unit unit)
    {
        return unitsInFOV.Contains(unit);
    }

    public CombatRangeBehavior getCombatRangeBehavior()
    {
        return combatRange;
    }

    public void setActive(bool active)
    {
        this.active = active;
    }

    public bool isActive()
    {
        return active;
    }

    public bool isEntityReachable(BattleMapGameEntity entity)
    {
        // An entity counts as reachable until it is marked; null never does.
        return entity != null && !unreachables.Contains(entity.getID());
    }

    public void setEntityUnReachable(BattleMapGameEntity entity)
    {
        if (entity != null)
        {
            unreachables.Add(entity.getID());
        }
    }

    public bool checkRemoveFromUnreachables(BattleMapGameEntity entity)
    {
        // True only when the entity had been marked, so the caller learns whether anything
        // changed.
        return entity != null && unreachables.Remove(entity.getID());
    }

    public void clearUnitsReachables()
    {
        // Only units currently in view are unmarked; marked buildings stay unreachable.
        for (int i = 0; i < unitsInFOV.Count; i++)
        {
            unreachables.Remove(unitsInFOV[i].getID());
        }
    }

    public bool isAnyUnitReachable()
    {
        for (int i = 0; i < unitsInFOV.Count; i++)
        {
            if (isEntityReachable(unitsInFOV[i]))
            {
                return true;
            }
        }
        return false;
    }

    public bool isAnyBuildingReachable()
    {
        if (owner.getTeam() == null || owner.getTeam().getOpponent() == null)
        {
            return false;
        }

        IList<Building> buildings = owner.getTeam().getOpponent().getBuildings();
        for (int i = 0; i < buildings.Count; i++)
        {
            Building b = buildings[i];
            // Walls never count, nor do destroyed, disabled or undetectable buildings.
            if (!b.isWall && !b.isDestroyed() && !b.isDisabled() && b.isDetectable() && isEntityReachable(b))
            {
                return true;
            }
        }
        return false;
    }

    public void incAprouchTimes(int entityID)
    {
        int times;
        // A missing ID reads as 0, so the first call stores 1.
        aprouchTimes.TryGetValue(entityID, out times);
        aprouchTimes[entityID] = times + 1;
    }

    public int getAprouchTimes(int entityID)
    {
        int times;
        // 0 for an ID never approached.
        aprouchTimes.TryGetValue(entityID, out times);
        return times;
    }
}
