/*
 * Melee reach for large units: attack checks use a fixed ellipse of 2, whatever attackRange holds,
 * and buildings defer to the building's own check. Tactical spots come from the all-sides or
 * side-filtered query, chosen by the side mask.
 */
using Cocos2D;
using GarnoVik.Ai.TPS;
using UnityEngine;
using TPS = GarnoVik.Ai.TPS;

public class BigMeleeCombatRange : CombatRangeBehavior
{
	public BigMeleeCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange) : base(battleMap, ownerName,aggroRange,attackRange){ }

	public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
	{
		return TileUtils.insideRangeEllipse (cell, width, height, cellOther, widthOther, heightOther, 2, Comparation.lessOrEqual);
	}

	public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight)
	{
		return TileUtils.insideRangeEllipse (cx, cy, width, height, tx, ty, tWidth, tHeight, 2, Comparation.lessOrEqual);
	}
	
	/// <summary>
	/// This overload is not an override, so calls made through a CombatRangeBehavior reference run
	/// the base version, not this one, and the same holds for the DefenseBuilding overload below.
	/// </summary>
	public bool isTargetAttackable (Unit owner, BattleMapGameEntity target){
		bool attackable = false;

		//logic for buildings attack behaves as small melee rules
		if(PathFinderExtensions.isAnyBuilding(target.getCommonModel().getTID()))
			attackable = ((Building)target).isBuildingAttackable (this, owner);
		else{
			attackable = isTargetAttackable (owner.cell.x, owner.cell.y, owner.cellsCollW, owner.cellsCollH, target.cell.x, target.cell.y, target.cellsCollW, target.cellsCollH);
		}

		return attackable;
	}
	
	public bool isTargetAttackable (DefenseBuilding owner, BattleMapGameEntity target){
		return false;
	}
	
	public override PointMetadata getTacticalPosition(BattleMapGameEntity owner, BattleMapGameEntity target, Side sides)
	{
		TacticalPositionSystem TPS = owner.battleMap.getTPS ();
		int queryID = 0;

		if(SideUtils.isAllSides(sides))
			queryID = allSidesQueryID;
		else{
			queryID = someSidesQueryID;
			// The sides mask is written into the shared query object before it runs, and it stays
			// there for later runs of the same query ID.
			Query q = TPS.getQuery (queryID);
			q.genericShortDic["sides_from_attentionTarget"] = (short)sides;
		}

		return TPS.query (queryID, owner, target);
	}
}
