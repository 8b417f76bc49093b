// A trap placed on the battle map (village/defender side): spring state, place and model; in an attack, armed against the attacking troops.
using UnityEngine;

public class Trap : BattleMapGameEntity
{
    /// <summary>
    /// Replaced by the next level's model in entityLevelUp.
    /// </summary>
    public TrapModel trapModel;
    /// <summary>
    /// Set only when init arms the trap; otherwise null.
    /// </summary>
    private GameTrigger detector;

    /// <summary>
    /// Places the trap on its cell and picks its state, then arms a detector for attacking units
    /// only when the trap is untriggered and an attack or replay is running. Always returns true.
    /// </summary>
    public virtual bool init(BattleMap world, TrapModel trapModel, Team team, Point cell, int id, bool triggered)
    {
        init(id, world);
        this.trapModel = trapModel;
        this.team = team;
        setBounds(trapModel.Width, trapModel.Height, trapModel.Width, trapModel.Height);
        setCell(cell);
        // The position is taken from the cell before the center is updated.
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        updateCenter();
        // The larger side times the tile width: a 2×1 trap gets 2 × BATTLE_MAP_TILE_SIZE_X.
        boundingRadius = Mathf.Max(trapModel.Width, trapModel.Height) * Constants.BATTLE_MAP_TILE_SIZE_X;
        state = triggered ? Status.trapTriggered : Status.alive;
        // A trap that is already triggered, or one outside an attack or replay, gets no detector
        // and so can never spring.
        if (!triggered && Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            detector = world.map.getTriggerFactory().createGameTrigger(AffectToTeam.Attacker, AffectToEntities.Unit, true, trapModel.TID,
                (int)trapModel.TriggerTargetPerSec, 0f, float.MaxValue, trapModel.TriggerRadius, cell, trapModel.Width, trapModel.Height);
            detector.OnTrigger += spring;
            world.map.registerGameTrigger(detector);
        }
        return true;
    }

    // The first attacking troop within the trigger radius springs it: after its hit delay it hurts the troops within its damage radius.
    private void spring(BattleMapGameEntity troop)
    {
        detector.setToBeRemovedFromGame();
        state = Status.trapTriggered;
        // A circular hit area on the trap's cell with DamageRadius that, after HitDelay, sends
        // Msg_TakeHitPoints with Damage to attacking units.
        new AOE(this, new GameTrigger.TriggerProfile(AffectToTeam.Attacker, AffectToEntities.Unit, true, TID.TID_TRIGGER_AOE, 0, trapModel.HitDelay, 0f,
            trapModel.DamageRadius, cell, trapModel.Width, trapModel.Height, Vector2.zero, 0f, GameTriggerRegion.Shape.Circular), MessageType.Msg_TakeHitPoints, trapModel.Damage);
        battleMap.addEffectAndPlay(trapModel.DamageEffect, 0.2f, center.x, center.y, trapModel.DamageRadius);
    }

    public override Vector2 getCenter()
    {
        return center;
    }

    public override ICommonModel getCommonModel()
    {
        return trapModel;
    }

    public override ICommonEffectModel getCommonEffectModel()
    {
        return trapModel;
    }

    public override void entityLevelUp()
    {
        // Only the model changes; bounds, radius and any detector stay as init set them.
        trapModel = (TrapModel)trapModel.getNextLevel();
    }

    public override void destroy()
    {
        state = Status.destroyed;
    }
}
