/*
 * Melee reach for small units: attack is a per-axis cell-gap test against the two footprints, and
 * buildings defer to the building's own check. Tactical spots come from the all-sides or
 * side-filtered query.
 */
using Cocos2D;
using GarnoVik.Ai.TPS;
using UnityEngine;
using TPS = GarnoVik.Ai.TPS;

public class SmallMeleeCombatRange : CombatRangeBehavior
{
	public SmallMeleeCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange) : base(battleMap, ownerName, aggroRange,attackRange){}

	public override bool isTargetAttackable (Point cell, int width, int height, Point cellOther, int withOther, int heightOther)
	{
		return isTargetAttackable (cell.x, cell.y, width, height, cellOther.x, cellOther.y, withOther, heightOther);
	}
	
	public override bool isTargetAttackable (int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight)
	{
		// The deltas are absolute cell gaps. On x the allowed gap is the owner's width when tx >=
		// cx, else the target's width. On y it is the target's height when ty <= cy, else the
		// owner's height.
		int deltaX = tx - cx;
		int deltaY = ty - cy;
		
		//make abs()
		deltaX = deltaX < 0 ? -deltaX : deltaX;
		deltaY = deltaY < 0 ? -deltaY : deltaY;

		//wierd cases go here
		if(cx <= tx){
			if(cy >= ty){
				if(deltaX <= width && deltaY <= tHeight){
					return true;
				}
			}else{
				if(deltaX <= width && deltaY <= height){
					return true;
				}
			}
		}else{
			if(cy >= ty){
				if(deltaX <= tWidth && deltaY <= tHeight){
					return true;
				}
			}else{
				if(deltaX <= tWidth && deltaY <= height){
					return true;
				}

			}
		}
		return false;
	}
	
	/// <summary>
	/// Same logic as the base overload, but not an override, so calls through a CombatRangeBehavior
	/// reference skip it.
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
			Query q = TPS.getQuery (queryID);
			q.genericShortDic["sides_from_attentionTarget"] = (short)sides;
		}

		return TPS.query (queryID, owner, target);
	}
}
