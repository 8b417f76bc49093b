/*
 * Creates spell entities from one prefab. For each supported spell TID it instantiates the prefab
 * under a container, adds the matching Spell subclass, initialises it and registers it with the
 * EntityManager. It then adds the extras that spell type uses: a range circle, a blink or
 * transparency behaviour, a circular game trigger and a pre-deploy effect. Triggers built in the
 * switch are registered on the map and handed to the spell afterwards. A TID outside the switch
 * returns null.
 */
using UnityEngine;

public class SpellFactory {
    private GameObject spellRef;
    private BattleMap world;
    private Transform spellContainer;

    public SpellFactory( BattleMap world, Transform container ) {
        this.world = world;
        spellRef = Resources.Load<GameObject>( "items/spells/Spell" );
        spellContainer = container;
    }

    /// <summary>
    /// centerCell is converted once to a world-space center, which is used for range circles and
    /// effects. target is dereferenced only by TID_SPELL_ATTACK_BUILDING, which needs it non-null.
    /// </summary>
    public Spell createSpell( SpellModel spellModel, Point centerCell, bool AoERect = false, Building target = null, int lowerX = 0, int lowerY = 0, int width = 0, int height = 0, int range = 0, int entityWidth = 0, int damage = 0 ) {
        Spell spell = null;
        Vector2 spellCenter = centerCell.gridSpaceToWorldSpace( Constants.BATTLE_MAP_GRID_SPACE );
        GameTrigger spellTrigger = null;
        switch( spellModel.TID ) {
            case TID.TID_SPELL_UNDETECTABLE_BUILDING:
                UndetectectableBuildingSpell detectableSpell = createObjectAndAddComponent<UndetectectableBuildingSpell>( spellModel.Name );
                detectableSpell.init( world, spellModel, centerCell );
                spell = detectableSpell;

                // The undetectable-building spell gets a range circle at the spell center, a
                // circular trigger with the model's Radius at centerCell, and a blink behaviour.
                // It plays no pre-deploy effect.
                Singleton<EntityManager>.Instance.registerEntity( spell );
                addAndSetRange( spell.transform, spellCenter, spellModel );
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                spell.addBlinkBehavior();
                break;
            case TID.TID_SPELL_EARTH_QUAKE:
            case TID.TID_SPELL_HEAL:
                spell = createObjectAndAddComponent<AreaOfEffectSpell>( spellModel.Name );
                // Earthquake and heal share AreaOfEffectSpell. They get a circular trigger and the
                // pre-deploy effect at the center, but no range circle.
                spell.init( world, spellModel, centerCell, null );
                Singleton<EntityManager>.Instance.registerEntity( spell );
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_UNIT_SPAWNER:
            case TID.TID_SPELL_SUMMON_DOGS:
                UnitSpawnerSpell spawnSpell = createObjectAndAddComponent<UnitSpawnerSpell>( spellModel.Name );
                spawnSpell.init( world, spellModel, centerCell );
                spell = spawnSpell;

                Singleton<EntityManager>.Instance.registerEntity( spell );
                // Spawner spells get a yellow range circle and a transparency behaviour but no
                // trigger. A Msg_DestroyEntity message for the spell's ID is dispatched with
                // DebugVisualEffectTime + 0.1 as its time, so 2.0 becomes 2.1.
                addAndSetRange( spell.transform, spellCenter, spellModel ).setColor( Color.yellow );
                spell.addTransparentBehavior( 1f );
                Singleton<MessageDispatcher>.Instance.DispatchMsg( spellModel.DebugVisualEffectTime + 0.1f, 0, spell.getID(), MessageType.Msg_DestroyEntity, 0, true, true );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_FREEZE:
            case TID.TID_SPELL_SLEEP:
                spell = createObjectAndAddComponent<SleepSpell>( spellModel.Name );
                // Freeze and sleep share SleepSpell, with the same trigger-plus-effect setup as
                // the area spells.
                spell.init( world, spellModel, centerCell, null );
                Singleton<EntityManager>.Instance.registerEntity( spell );
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_UNIT_TRANSFORM:
                UnitTransformSpell transformSpell = createObjectAndAddComponent<UnitTransformSpell>( spellModel.Name );
                // The transform spell gets only the pre-deploy effect. It has no range circle and
                // no trigger, so the block after the switch leaves it alone.
                transformSpell.init( world, spellModel, centerCell );
                spell = transformSpell;
                Singleton<EntityManager>.Instance.registerEntity( spell );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_EMPOWER:
                spell = createObjectAndAddComponent<RageSpell>( spellModel.Name );
                spell.init( world, spellModel, centerCell, null );
                Singleton<EntityManager>.Instance.registerEntity( spell );
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_ATTACK_BUILDING:
                AttackBuildingSpell attackBuildingSpell = createObjectAndAddComponent<AttackBuildingSpell>( spellModel.Name );
                attackBuildingSpell.init( world, spellModel, centerCell, target );
                spell = attackBuildingSpell;
                Singleton<EntityManager>.Instance.registerEntity( spell );


                // The range circle and trigger are centred on the target building, not on
                // centerCell. The pre-deploy effect still plays at the spell center.
                addAndSetRange( spell.transform, target.getCenter(), spellModel ).setColor( new Color( .7f, .5f, .8f, .3f ) );
                spell.addBlinkBehavior();
                // setSprite puts the range_circle image on the spell's own Sprite child, separate
                // from the Range object.
                setSprite( spell.transform, spellModel );
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, target.centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                world.addEffectAndPlay( spellModel.PreDeployEffect, spellModel.DebugVisualEffectTime, spellCenter.x, spellCenter.y, spellModel.Radius, 0f );
                break;
            case TID.TID_SPELL_MOVE_TO_AREA:
                MoveToAreaSpell moveToAreaSpell = createObjectAndAddComponent<MoveToAreaSpell>( spellModel.Name );
                moveToAreaSpell.init( world, spellModel, centerCell );
                spell = moveToAreaSpell;
                Singleton<EntityManager>.Instance.registerEntity( spell );
                // Uses the same tinted circle and sprite as attack-building, but centred on
                // centerCell.
                addAndSetRange( spell.transform, spellCenter, spellModel ).setColor( new Color( .7f, .5f, .8f, .3f ) );
                setSprite( spell.transform, spellModel );

                spell.addBlinkBehavior();
                spellTrigger = world.map.getTriggerFactory().createGameTrigger( spellModel.AffectTeam, spellModel.AffectEntities, spellModel.Shared, spellModel.TID,
                    spellModel.TriggerTargetPerSec, spellModel.StartDelay, spellModel.DurationActive, spellModel.Radius, centerCell, 1, 1, GameTriggerRegion.Shape.Circular );
                break;
        }

        // Only spells that built a trigger reach this block. The trigger is registered on the map
        // before the spell receives it.
        if( spellTrigger != null ) {            
            world.map.registerGameTrigger( spellTrigger );
            spell.setTrigger( spellTrigger );
        }        

        return spell;
    }

    /// <summary>
    /// The component is added at runtime instead of taken from the prefab, so the single Spell
    /// prefab serves every spell type. The object is named after the model and parented to the
    /// container.
    /// </summary>
    private T createObjectAndAddComponent<T>( string name ) where T : MonoBehaviour {
        GameObject gameObj = UnityEngine.Object.Instantiate( spellRef );

        gameObj.name = name;

        T spell = gameObj.AddComponent<T>();
        gameObj.transform.SetParent( spellContainer );

        return spell;
    }

    private SpriteRenderer setSprite( Transform transf, SpellModel info ) {
        SpriteRenderer spriteRende = transf.Search<SpriteRenderer>( "Sprite" );
        // The range_circle sprite is loaded from Resources on every call.
        Sprite _sprite = Resources.Load<Sprite>( "items/triggers/range_circle" );
        spriteRende.sprite = _sprite;
        return spriteRende;
    }

    /// <summary>
    /// Instantiates a fresh Range prefab under the spell at the given world center. It is
    /// initialised with 1, 1, the model's Radius and MinRadius, sorted at 11 and shown at once, and
    /// returned so callers can tint it.
    /// </summary>
    private RangeController addAndSetRange( Transform transf, Vector2 center, SpellModel spellModel ) {
        GameObject goPrefab = Resources.Load<GameObject>( "items/complements/attackrange/Range" );
        GameObject go = UnityEngine.Object.Instantiate( goPrefab );
        go.name = "Range";
        go.transform.setPosition( center );
        go.transform.parent = transf;
        RangeController rangeController = go.GetComponent<RangeController>();
        rangeController.init( 1, 1, spellModel.Radius, spellModel.MinRadius );
        rangeController.setSorteringOrder( 11 );
        rangeController.show( true );
        return rangeController;
    }
}
