/*
 * Holds the state shared by target choosers: the current target, whether it is a building, and an
 * active flag. Subclasses supply update and isTargetAttackable. scheduleUpdate registers the
 * instance with the shared targeting batch updater, and finalize unregisters it and clears
 * allowUpdate, so the two calls form a pair.
 */
using UnityEngine;

public abstract class TargetingSystem
{
    protected BattleMapGameEntity target;
    protected bool targetingABuilding;
    protected bool active;
    public bool allowUpdate;

    public TargetingSystem()
    {
        active = true;
    }

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.getTargetingBBU().register(this);
    }

    public void finalize()
    {
        Singleton<BattleBatchUpdate>.Instance.getTargetingBBU().unRegister(this);
        allowUpdate = false;
    }

    public abstract void update();

    public virtual bool isPreferedTarget(ref int preferedTargetDamageMod) { return false; }

    public bool isTargetPresent()
    {
        // A target counts as present only when it is set and is neither dead nor disabled.
        // Attackability is checked separately.
        return target != null && target.state != BattleMapGameEntity.Status.dead
                && target.state != BattleMapGameEntity.Status.disabled;
    }

    public void setTarget(BattleMapGameEntity target, bool isBuilding = false)
    {
        this.target = target;
        // The flag is set when the caller asks for it or when the target is a Building, so passing
        // false never clears it for a Building.
        targetingABuilding = isBuilding || target is Building;
    }

    public bool isTargetWithinFOV() { return false; }

    public bool isTargetingABuilding()
    {
        return targetingABuilding;
    }

    public Vector2 getLastRecordedPosition()
    {
        return Vector2.zero;
    }

    public BattleMapGameEntity getTarget()
    {
        return target;
    }

    public void clearTarget()
    {
        target = null;
        targetingABuilding = false;
        // Restores active to true, the value the constructor gives it.
        active = true;
    }

    public abstract bool isTargetAttackable();

    public void setTargetingABuilding(bool targABuilding)
    {
        targetingABuilding = targABuilding;
    }

    public void setActive(bool active)
    {
        this.active = active;
    }

    public bool isActive()
    {
        return active;
    }

    public void render()
    {
    }
}
