/*
 * Builds an area trigger on the battle map and, when it fires for an entity, dispatches a stored
 * message and payload to that entity. The constructor gets a GameTrigger from the map's trigger
 * factory, hooks onTriggerHandler to its OnTrigger event and registers it with the map. Subclasses
 * change behaviour only by overriding that handler. The two static helpers fill a TriggerProfile
 * for a dying unit or a projectile impact, build the AOE and play an explosion effect at the spot.
 */
using UnityEngine;

public class AOE
{
    private int damage;
    private MessageType msg;

    private object extraInfo;


    public GameTrigger gameTrigger;

    // init game trigger, OnTrigger is handle by subclasses to have different behaviours.
    public AOE(BattleMapGameEntity entity, GameTrigger.TriggerProfile profile, MessageType msg, object extraInfo)
    {
        this.msg = msg;
        this.extraInfo = extraInfo;
        gameTrigger = entity.battleMap.map.getTriggerFactory().createGameTrigger(profile);
        // The delegate binds to the most derived override, so AOEMaxCount and AOEMaxHousingSpace
        // receive hits in their own handlers.
        gameTrigger.OnTrigger += onTriggerHandler;
        entity.battleMap.map.registerGameTrigger(gameTrigger);
    }

    protected virtual void onTriggerHandler(BattleMapGameEntity entity)
    {
        // Delay and sender are 0; the receiver is the entity that entered the region, and the
        // payload is the constructor's extraInfo, such as the unit model's DieDamage for a death
        // AOE.
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, entity.getID(), msg, extraInfo);
    }

    public static void createDieAOE(Unit unit)
    {
        // Create a GameTrigger profile
        GameTrigger.TriggerProfile profile = new GameTrigger.TriggerProfile();
        // Team is inverted: a defending unit's death hits attackers, and any other unit's death
        // hits defenders.
        profile.affectTeam = unit.getTeamAction() == TeamAction.Defend ? AffectToTeam.Attacker : AffectToTeam.Defender;
        profile.affectEntities = AffectToEntities.UnitAndBuilding;
        profile.shared = true;
        profile.TID = TID.TID_TRIGGER_AOE;
        profile.targetPerSec = 0;
        // Delay, radius and footprint come from the unit's model, and the region is anchored at
        // the unit's lower-left cell.
        profile.startDelay = unit.unitModel.DieDamageDelay;
        profile.durationActive = 0;
        profile.tileRange = unit.unitModel.DieDamageRadius;
        profile.entityLowerLeft = unit.cell;
        profile.entityWidth = unit.unitModel.Width;
        profile.entityHeight = unit.unitModel.Height;
        profile.shape = GameTriggerRegion.Shape.Circular;


        // The instance is not stored here; it is held through the handler subscribed to the
        // registered trigger.
        new AOE(unit, profile, MessageType.Msg_TakeHitPoints, unit.unitModel.DieDamage);

        //add explostion animation
        unit.battleMap.addEffectAndPlay("AOE Projectile", 0.2f, unit.getCenter().x, unit.getCenter().y, unit.unitModel.DieDamageRadius);
    }

    public static void createProjectileAOE(Projectile projectile, MessageType msg, object extraInfo)
    {
        // Create a GameTrigger profile
        GameTrigger.TriggerProfile profile = new GameTrigger.TriggerProfile();
        // Defenders' projectiles hit only attacking units, while attackers' projectiles hit
        // defending units and buildings.
        if (projectile.shooter.getTeamAction() == TeamAction.Defend)
        {
            profile.affectTeam = AffectToTeam.Attacker;
            profile.affectEntities = AffectToEntities.Unit;
        }
        else
        {
            profile.affectTeam = AffectToTeam.Defender;
            profile.affectEntities = AffectToEntities.UnitAndBuilding;
        }
        profile.shared = true;
        profile.TID = TID.TID_TRIGGER_AOE;
        profile.targetPerSec = 0;
        profile.startDelay = 0;
        profile.durationActive = 0;
        profile.entityLowerLeft = projectile.impactCell;
        // The impact footprint is a fixed 2 by 2 cell block whose lower-left is impactCell.
        profile.entityWidth = 2;
        profile.entityHeight = 2;
        profile.tileRange = projectile.damageRadius;
        profile.shape = GameTriggerRegion.Shape.Circular;

        new AOE(projectile.shooter, profile, msg, extraInfo);

        //add explostion animation
        Vector2 pos = projectile.impactCell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
        // The impact cell is converted to world space and shifted right by half a tile before the
        // effect is played there with the damage radius.
        pos += new Vector2(Constants.HALF_TILE_SIZE_X, 0f);
        projectile.world.addEffectAndPlay("AOE Projectile", 0.2f, pos.x, pos.y, projectile.damageRadius);
    }
}
