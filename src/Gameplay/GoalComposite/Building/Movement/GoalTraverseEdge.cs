using System;
using GarnoVik.MemStream;
using UnityEngine;

public class GoalTraverseEdge : Goal
{
    private PathEdge edge;
    private bool updatedToDestinationCell;
    private Point sourceCell, destinationCell;
    private bool gridCollSwapped;
    private bool jumpingEdge;
    private TID avoidTID;
    private bool lastEdge;

    private float distTest;
    private float durTest;

    public GoalTraverseEdge(Unit pUnit, PathEdge edge, bool LastEdge)
        : base(pUnit, GoalType.goal_traverse_edge)
    {
        this.edge=edge;
        sourceCell  =edge.source.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        destinationCell = edge.destination.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        lastEdge = LastEdge;
    }

    public GoalTraverseEdge(Unit pUnit)
        : base(pUnit, GoalType.goal_traverse_edge)
    {
        
    }

    public override void terminate()
    {
        if(owner!=null)
        {
            owner.getAnimSys().updateSortingOrder();

            //If we are walking in the middle of an edge (from cell to cell) but we are not done:
            if(jumpingEdge && !owner.steering.isDone(lastEdge))
            {
                if(gridCollSwapped)
                {
                    owner.battleMap.map.navGrid.setValuesAtCells(destinationCell.x, destinationCell.y, owner.cellsCollW, owner.cellsCollH, 0);
                }
                else
                {
                    owner.battleMap.map.navGrid.setValuesAtCells(sourceCell.x, sourceCell.y, owner.cellsCollW, owner.cellsCollH, 0);
                }
            }
        }
    }

    public void init(Unit owner, PathEdge edge, bool lastEdge)
    {
        this.owner = owner;
        this.edge = edge;
        sourceCell = edge.source.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        destinationCell = edge.destination.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        this.status = GoalResults.inactive;
        gridCollSwapped = false;
        jumpingEdge = false;
        this.avoidTID = owner.getTeamAction()==TeamAction.attack ? TID.BUILDING : TID.UNIT;
        this.lastEdge=lastEdge;
    }

    public override void activate()
    {
        status = GoalResults.active;
		float fastDist= Utils.fastSqrt((edge.destination.x-owner.position.x)*(edge.destination.x-owner.position.x) + (edge.destination.y-owner.position.y)*(edge.destination.y-owner.position.y));
        float timeToArriveTo = fastDist / owner.speed;
        distTest = fastDist;
        durTest = timeToArriveTo;

        switch(edge.getBehavior())
        {
            case NavGraphEdge.Flags.creep:
                owner.state=BattleMapGameEntity.Status.jump;
                owner.battleMap.map.navGrid.setValuesAtCells(sourceCell.x, sourceCell.y, owner.cellsCollW, owner.cellsCollH, 0);
                owner.battleMap.map.navGrid.setValuesAtCells(destinationCell.x, destinationCell.y, owner.cellsCollW, owner.cellsCollH, 3);
                gridCollSwapped=true;
                jumpingEdge=true;
                owner.getAnimSys().addAction(AnimatorSystem.ActionFlags.Jump, timeToArriveTo);
                break;

            default:
                if(owner.isJumping())
                {
                    owner.state=BattleMapGameEntity.Status.alive;
                }
                owner.becomeStatic(false);
                break;
        }
        
        updatedToDestinationCell = false;
        owner.steering.moveTo(timeToArriveTo, edge.destination);
    }

    public override GoalResults process()
    {
        activateIfInactive();

        if(!jumpingEdge && !owner.battleMap.canMoveToCell(destinationCell, owner.cell.y, owner.cell.x, owner.cellsCollH, owner.cellsCollW, avoidTID))
        {
            owner.steering.moveToOff();
            owner.becomeStatic(true);
            owner.animSys.updateSortingOrder();
            return GoalResults.failed;
        }

        //If we are walking in the middle
        if(!updatedToDestinationCell && owner.steering.isInMiddleWay())
        {
            updatedToDestinationCell = true;

            owner.battleMap.map.hrchyDensityGrid.decDensity(sourceCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
            owner.battleMap.map.hrchyDensityGrid.incDensity(destinationCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
            
            if(!jumpingEdge)
            {
                owner.cell=destinationCell;
                owner.animSys.updateSortingOrder();
            }

            if(!gridCollSwapped)
            {
                owner.battleMap.map.navGrid.setValuesAtCells(sourceCell.x, sourceCell.y, owner.cellsCollW, owner.cellsCollH, 0);
                owner.battleMap.map.navGrid.setValuesAtCells(destinationCell.x, destinationCell.y, owner.cellsCollW, owner.cellsCollH, 3);
                gridCollSwapped=true;
            }   
        }
        
        //If we arrived at the end, complete the goal
        else if (owner.steering.isDone(lastEdge))
        {
            if(jumpingEdge)
            {
                owner.cell = destinationCell;

                if (owner.isJumping())
                {
                    owner.state = BattleMapGameEntity.Status.alive;
                }
            }
                
            owner.animSys.updateSortingOrder();
            status = GoalResults.completed;
        }

        if(status==GoalResults.completed)
        {
            owner.steering.moveToOff();
        }

        return status;
    }

    public override void render()
    {
        if (DebugConstants.Instance.drawUnitPaths && status==GoalResults.active)
        {
            bool draw = true;

			if (DebugEntityStates.Instance.isTestingSingle())
			{
				draw = DebugEntityStates.Instance.isTestingEntity(owner);
			}

			if (draw)
			{
                if(Utils.randBool())
                {
					Debug.DrawLine(owner.getPos(), edge.destination, Color.blue);
                }
                else
                {
                 	Debug.DrawLine(owner.getPos(), edge.destination, Color.cyan);
                }
			}
        }
    }

    public override void SaveState(TMemoryStream memStream)
    {
        base.SaveState(memStream);

        if (edge!=null)
        {
            memStream.WriteFloat(edge.destination.x);
            memStream.WriteFloat(edge.destination.y);
            memStream.WriteFloat(distTest);
            memStream.WriteFloat(durTest);
            memStream.WriteFloat(owner.speed);
        }
    }

    public override void RestoreState(TMemoryStream memStream)
    {
        base.RestoreState(memStream);

        float destX = memStream.ReadFloat();
        float destY = memStream.ReadFloat();
        float distTest = memStream.ReadFloat();
        float durTest = memStream.ReadFloat();
        float speed = memStream.ReadFloat();
    }

    #if UNITY_EDITOR
    public override void AssertState(TMemoryStream memStream)
    {
        base.AssertState(memStream);

        if (edge!=null)
        {
            memStream.LogAssertValue(edge.destination.x, "GoalTraverseEdge::EdgeDestX", GarnoVik.Replay.MediaReplay.sb);
            memStream.LogAssertValue(edge.destination.y, "GoalTraverseEdge::EdgeDestY", GarnoVik.Replay.MediaReplay.sb);
            memStream.LogAssertValue(distTest, "GoalTraverseEdge::Dist", GarnoVik.Replay.MediaReplay.sb);
            memStream.LogAssertValue(durTest, "GoalTraverseEdge::Duration", GarnoVik.Replay.MediaReplay.sb);
            memStream.LogAssertValue(owner.speed, "GoalTraverseEdge::Speed", GarnoVik.Replay.MediaReplay.sb);
        }
    }
    #endif
}
