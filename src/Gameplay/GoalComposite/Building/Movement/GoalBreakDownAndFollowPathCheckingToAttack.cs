/*
 * Composite goal that walks a unit along a path edge by edge and stops early as soon as its target
 * becomes attackable. Each activate pops one edge, turns the unit to face it, starts the walk
 * animation and installs a GoalTraverseEdge for it, flagging the last edge when the stack is
 * empty. process keeps popping edges while the target stays out of reach, and reports failure once
 * the path runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalBreakDownAndFollowPathCheckingToAttack : GoalComposite
{
    private Stack<PathEdge> path;
    private PathEdge edge;
    private IList<Point> pathToBuildingInPoints;  
    private UnitTargetingSystem targSys;

    public GoalBreakDownAndFollowPathCheckingToAttack(Unit pUnit, Stack<PathEdge> path)
        : base(pUnit, GoalType.goal_break_down_and_follow_path)
    {       
		this.path=path;
        processPath(path);
        targSys = (UnitTargetingSystem) owner.getTargetSys();
    }

    /// <summary>
    /// Converts every edge destination to battle-map grid cells; a single-edge path is read through
    /// Peek, so the path must hold at least one edge.
    /// </summary>
    private void processPath(Stack<PathEdge> path)
    {
        pathToBuildingInPoints = new List<Point>();
        int pathCount = path.Count;

		if (pathCount>1)
		{
    		foreach(PathEdge pathEdge in path)
            {
				pathToBuildingInPoints.Add(pathEdge.destination.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE));
			}
		}
		else
		{
			pathToBuildingInPoints.Add(path.Peek().destination.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE));
		}
    }

    public override void activate()
    {
        status=GoalResults.active;

        edge=path.Pop();
        owner.face(edge.source, edge.destination);
        owner.setAnimAndOr("walk", owner.orientation, 0);
        addSubgoal(new GoalTraverseEdge(owner, edge, path.Count==0));
    }

    public override GoalResults process()
    {
        activateIfInactive();

        status=processSubgoals();

        //Extra condition: The Target is attackable now.
        if(status==GoalResults.completed)
        {
            if (targSys.isTargetAttackable())
            {
                return status;
            }
            else 
            {
                if(path.Count>0)
                {
                    activate();
                }
                else if (path.Count==0)
                {
                    return GoalResults.failed;
                }
            }
        }
            
        return status;
    }

    public override void render()
    {
        base.render();
    }

    public override void terminate()
    {
    }
}
