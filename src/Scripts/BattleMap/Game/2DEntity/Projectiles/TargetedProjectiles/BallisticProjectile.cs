/*
 * Moves a projectile along a precomputed Bezier arc from the shooter toward a target point and
 * triggers impact when its travel time runs out. init runs the shared Projectile setup first, then
 * looks up a curve config from the map's getTPS() by projectile name and by the grid-cell offset
 * from origin to target. update advances elapsed time, samples the curve, re-sorts the sprite on
 * grid-cell changes and throttles rotation through a Regulator. SaveState and AssertState handle
 * the same five floats in the same order, so their sequences must stay in step.
 */
using UnityEngine;
using Cocos2D;
using GarnoVik.MemStream;
using GarnoVik.Replay;

public class BallisticProjectile : Projectile {
    private Regulator rotationRegulator;
    private CCBezierConfig bezConfig;

    protected override void Awake()
    {
        base.Awake();
        // Built once per component here; init resets it, so a reused projectile starts each flight
        // with a fresh regulator.
        rotationRegulator = new Regulator(8f);
    }

    public bool init(BattleMap world, BattleMapGameEntity shooter, Vector2 target, int damage, int damageRadius, ProjectileModel projectileInfo, bool showDamageFloatingNumberOnInpact, bool criticalHit, IProjImpactBehaviour impBehaviour)
    {
        base.init(world, shooter, shooter.getCenter(), target, new Vector2(0, 0), damage, damageRadius, projectileInfo, showDamageFloatingNumberOnInpact, criticalHit, impBehaviour);
        Point tCell = target.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        // origin already carries the StartOffset/StartHeight shift applied in base.init, so the
        // cell offset is measured from the shifted launch point.
        Point originCell = origin.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);

        // The curve is chosen by cell offset rather than exact positions, so every shot with the
        // same projectile name and offset follows the same shape.
        bezConfig = shooter.battleMap.getTPS().getBezierConfig(projModel.Name, tCell - originCell);
        
        // Travel time is curve length over speed; for example, a length of 300 at speed 150 gives
        // a 2-second flight.
        duration = bezConfig.nPointsLen / projectileInfo.Speed;

        myTransform.setRotationZ(bezConfig.startAngleD);
        rotationRegulator.reset();

        setAlive();
        return true;
    }

    public override void update(float dt)
    {
        elapsed += dt;
        if (elapsed < duration)
        {
			// Captured before moving so that updateRotation sees this frame's step as the heading.
			Vector2 prevPos = position;
            // The curve is sampled at t = elapsed/duration in [0, 1) and is translated by the
            // origin.
            setPos(bezConfig.lerp(elapsed / duration, origin.x, origin.y));

			updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);

			if(prevCell.x != cell.x || prevCell.y != cell.y){
				updateSortingOrder();
				prevCell = cell;
			}

            // Rotation is updated only when the regulator allows it, not every frame.
            if (rotationRegulator.isReady())
                updateRotation(prevPos, position);
        }
        else
        {
            // Impact happens at the first update where elapsed reaches duration, without placing
            // the sprite at t = 1.
            setImpacted(true);
        }
    }

    private void updateRotation(Vector2 from, Vector2 to)
    {
        Vector2 direction = to - from;
        float angleRAD = Mathf.Atan2(direction.y, direction.x);
        // Converts radians to degrees (57.295 per radian). Atan2 gives (-180, 180], and negatives
        // are shifted into [0, 360); for example, a straight-down step (0, -1) gives -90, which
        // becomes 270.
        float angle = angleRAD * 57.295f;

        if (angle < 0)
            angle += 360f;

        myTransform.setRotationZ(angle);
    }

    public override void SaveState(TMemoryStream memStream)
    {
        memStream.WriteFloat(targetPos.x);
        memStream.WriteFloat(targetPos.y);

        memStream.WriteFloat(duration);
        memStream.WriteFloat(position.x);
        memStream.WriteFloat(position.y);
    }

    public override void AssertState(TMemoryStream memStream)
    {
        memStream.LogAssertValue(targetPos.x, "BallisticProjectile::targetPos.x", MediaReplay.sb);
        memStream.LogAssertValue(targetPos.y, "BallisticProjectile::targetPos.y", MediaReplay.sb);
        memStream.LogAssertValue(duration, "BallisticProjectile::lifeTime", MediaReplay.sb);
        memStream.LogAssertValue(position.x, "BallisticProjectile::position.x", MediaReplay.sb);
        memStream.LogAssertValue(position.y, "BallisticProjectile::position.x", MediaReplay.sb);
    }
}
