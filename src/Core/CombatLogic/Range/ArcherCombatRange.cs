/*
 * Ranged attack rule: a target can be attacked inside the attackRange ellipse and, when a minimum
 * range is set, outside the minAttackRange ellipse. Tactical spots always come from the all-sides
 * query, whatever side is passed.
 */
using Cocos2D;
using GarnoVik.Ai.TPS;
using UnityEngine;
using TPS = GarnoVik.Ai.TPS;

public class ArcherCombatRange : CombatRangeBehavior
{
	public ArcherCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange, int minAttackRange) : base(battleMap, ownerName,aggroRange,attackRange){
		this.minAttackRange = minAttackRange;
	}
	
	public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int widthOther, int heightOther)
	{
		bool isAttackable = TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, widthOther, heightOther, attackRange, Comparation.lessOrEqual);

		// With minAttackRange 0 this check is skipped, so only attackRange counts. With 6 and 2, a
		// target that passes both the 6 and the 2 ellipse tests is rejected.
		if(minAttackRange > 0){
			isAttackable &= !TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, widthOther, heightOther, minAttackRange, Comparation.lessOrEqual);
		}

		return isAttackable;
	}

	public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
	{
		return isTargetAttackable (cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther);
	}
	
	public override PointMetadata getTacticalPosition(BattleMapGameEntity owner, BattleMapGameEntity target, Side side)
	{
		TacticalPositionSystem TPS = owner.battleMap.getTPS ();
		return TPS.query (allSidesQueryID, owner, target);
	}
}
