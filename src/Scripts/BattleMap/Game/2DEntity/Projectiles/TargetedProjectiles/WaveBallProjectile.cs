/*
 * Straight-line projectile that travels a fixed distance, Speed × LifeTime, toward the
 * grid-snapped target point and damages each opposing unit it passes within boundingRadius of, at
 * most once per unit. init snaps the target, runs the base setup, computes the displacement and
 * duration, scales the sprite to the bounding diameter and starts a travelling effect for the
 * flight time. update moves the ball linearly and checks for hits only when it enters a new grid
 * cell; after the duration it removes the effect and calls setImpacted.
 */
using UnityEngine;

using System.Collections.Generic;
using GarnoVik.MemStream;
using GarnoVik.Replay;

public class WaveBallProjectile : Projectile{
	private Effect _effect;
	private Vector2 desplacement;

    /// <summary>
    /// Unit IDs already hit on this flight; only the keys matter. It is cleared in init, so a
    /// reused component starts empty.
    /// </summary>
    private IDictionary<int, byte> collided = new Dictionary<int, byte>();
    
    public bool init(BattleMap world, BattleMapGameEntity shooter, Vector2 target, int damage, int damageRadius
        , ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact, bool criticalHit, IProjImpactBehaviour impB)
	{
        Point tCell = target.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        // Snaps the target to its grid cell's world position, so the direction is taken toward the
        // cell rather than the exact point.
        target = tCell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
        
        base.init(world, shooter, shooter.getCenter(), target, new Vector2(0, 0), damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit, impB);
        
        collided.Clear();
        Vector2 dir = target - origin;
		// Range ignores target distance: with Speed 4 and LifeTime 2 the ball travels 8 units even
		// toward a target 3 units away, and duration comes out as 8/4 = 2.
		float displLen = projectileInfo.Speed * projectileInfo.LifeTime;
        // If the target equals the origin, the normalized direction is zero, so the displacement
        // and duration are zero and the first update with positive dt impacts at once.
        desplacement = dir.normalized*displLen;
        duration = Utils.fastSqrt(desplacement.sqrMagnitude)/projectileInfo.Speed; 
        
        setAlive();
        
        // The sprite is scaled to the bounding diameter, matching the hit radius used in
        // testForImpact.
        myTransform.setScale(boundingRadius * 2, boundingRadius * 2);
        
		if(!projModel.UseRotate)
            setupDirection(dir);
        
        _effect = Singleton<BattleMap>.Instance.addEffectAndPlay(projModel.TravelingEffect, duration);
        return true; 
	}

	public override void update (float dt)
    {
        elapsed += dt;
        // Inclusive, so a frame landing exactly on duration still moves the ball.
        if (elapsed <= duration)
        {
            setPos(origin + desplacement * elapsed / duration);
            updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);

            if (prevCell.x != cell.x || prevCell.y != cell.y)
            {
                updateSortingOrder();
                prevCell = cell;
                // Hit tests run once per cell entered, not once per frame.
                testForImpact();
            }
        }else if(!isDead()){ 
            if(!string.IsNullOrEmpty(projModel.TravelingEffect))
                Singleton<BattleMap>.Instance.getEffectManager().removeEffect(_effect);

            setImpacted(true);
        }   
    }

    private void testForImpact(){
        IList<Unit> units = shooter.getTeam().getOpponent().getUnits();
        for (int i = 0; i < units.Count; i++)
        {
            Unit target = units[i];
            // Units that are spawning, dead, sleeping, jumping or disabled are passed over and can
            // still be hit later on this flight.
            if (target.isSpawning() || target.isDead() || target.isSleeping() || target.isJumping() || target.isDisabled()) 
                continue;
            
            int entId = target.getID();
            if (!collided.ContainsKey(entId))
            {
                float distToTargetSq = Vector2Utils.distanceSq(target.getCenter(), position);
                // Squared distance is compared with the squared radius, so no square root is
                // needed.
                if (distToTargetSq <= boundingRadius*boundingRadius)
                { 
                    collided.Add(entId, 0);
                    // Pass-through damage is sent directly here; the impact behaviour still runs
                    // once at the end through setImpacted.
                    Singleton<MessageDispatcher>.Instance.DispatchMsg(0, shooter.getID(), entId, MessageType.Msg_TakeHitPoints, damageInflicted);
                }
            }
        }
    } 
}
