/*
 * Produces projectile objects from one shared pool of a generic projectile prefab.
 * createProjectile takes an object, renames it and sets its frame from the units_projectiles_carts
 * atlas. It then reuses or adds a BallisticProjectile or WaveBallProjectile component and
 * initialises it with the battle map, shooter, target and damage values. createAnimatedProjectile
 * stops after the sprite and returns only the transform.
 */
using UnityEngine;
using System;

public class ProjectileFactory {
    private BattleMap world;
    private Transform projPool;
    /// <summary>
    /// Holds the sprite assigned most recently, overwritten on every setSprite call.
    /// </summary>
    private Sprite _sprite;
    public ProjectileFactory( BattleMap world, Transform container ) {
        this.world = world;
        this.projPool = container;

        // The pool must exist before either create method runs, since both draw from
        // PoolSystem.arrowProjectile.
        PoolSystem.initArrowProjectilePool( Resources.Load<GameObject>( "items/projectiles/Projectile" ), projPool );          
    }

    public Projectile createProjectile( ProjectileModel projectileInfo, BattleMapGameEntity shooter, int damage, int damageRadius, Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit  ) {

        GameObject go = PoolSystem.arrowProjectile.newObject();

        go.transform.SetParent( this.projPool );
        go.name = projectileInfo.Name;

        setSprite( go, projectileInfo );

        Projectile projectile = addProjectileComponent( go, shooter, target, damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit );

        return projectile;
    }

    public Transform createAnimatedProjectile( TID tid ) {
        // Looks up the model whose TID property equals tid, with 1 passed to findByProperty
        // unchanged.
        ProjectileModel projectileInfo = ProjectileModel.findByProperty( "TID", tid, 1 );

        GameObject go = PoolSystem.arrowProjectile.newObject();

        go.transform.SetParent( this.projPool );
        go.name = projectileInfo.Name;

        setSprite( go, projectileInfo );
        return go.transform;
    }

    private void setSprite( GameObject projectileStructure, ProjectileModel projectileInfo ) {

        // A failed lookup or a missing renderer is logged and swallowed. The object is still
        // returned and keeps whatever sprite it already had.
        try {
            SpriteRenderer spriteRenderer = projectileStructure.GetComponent<SpriteRenderer>();
            _sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( projectileInfo.ExportName, "FullAtlas/units_projectiles_carts" );
            spriteRenderer.sprite = _sprite;
        }
        catch( Exception e ) {

            Debug.Log( "Image " + projectileInfo.ExportName + " in units_projectiles_carts not found  | " + e.ToString() );

        }
    }

    private Projectile addProjectileComponent( GameObject gameObj, BattleMapGameEntity shooter, Vector2 target, int damage, int damageRadius, ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact, bool criticalHit ) {
        Projectile projectile = null;
        Projectile.IProjImpactBehaviour impactBehaviour = createProjImpactBehaviour( shooter );

        // IsBallistic selects the component type. A pooled object may still carry that component
        // from earlier use, so it is reused when present and added otherwise, then re-initialised.
        if( projectileInfo.IsBallistic ) {
            BallisticProjectile ballisticProjectile = gameObj.GetComponent<BallisticProjectile>();
            if( ballisticProjectile == null )
                ballisticProjectile = gameObj.AddComponent<BallisticProjectile>();

            ballisticProjectile.init( world, shooter, target, damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit, impactBehaviour );
            projectile = ballisticProjectile;
        }
        else {
            WaveBallProjectile waveBallProjectile = gameObj.GetComponent<WaveBallProjectile>();
            if( waveBallProjectile == null )
                waveBallProjectile = gameObj.AddComponent<WaveBallProjectile>();

            waveBallProjectile.init( world, shooter, target, damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit, impactBehaviour );
            projectile = waveBallProjectile;
        }

        return projectile;
    }

    /// <summary>
    /// A new ImpactDamageBehaviour is created for every projectile, whatever the shooter.
    /// </summary>
    private Projectile.IProjImpactBehaviour createProjImpactBehaviour( BattleMapGameEntity shooter ) {
        Projectile.IProjImpactBehaviour impactBehaviour = null;
        TID crusherTid = shooter.getCommonModel().getTID();
        impactBehaviour = new ImpactDamageBehaviour();
        return impactBehaviour;
    }

}
