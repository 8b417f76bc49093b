using System.Collections.Generic;
using UnityEngine;

public class GoalFollowPathCheckingToAttack : GoalComposite
{
    const int STATE_WAITING_FOR_NEXT_CELL_EMPTY=1;
    int state;

    private Stack<PathEdge> path;
    private PathEdge edge;

    private UnitTargetingSystem targSys;
    private TID tidBlockPath;
    private float lastDirX, lastDirY;
    private GoalTraverseEdge goalTraverseEdge;

    public GoalFollowPathCheckingToAttack()
        : base(null, GoalType.goal_follow_path_checking_to_attack)
    {
    }

    public void init(Unit pUnit, Stack<PathEdge> path, bool checkByDist, Point targetCell)
    {
        this.status=GoalResults.inactive;
        subGoal=null;
        owner=pUnit;
        this.path = path;
        Point targetCellHrchy = targetCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        
        targSys = (UnitTargetingSystem) owner.getTargetSys();        
		
		//Do not look for anything if there are no more edges!
        if (path.Count==0)
        {
           status = GoalResults.completed;
        }

        lastDirX=lastDirY=-1;
        goalTraverseEdge=new GoalTraverseEdge(null);
        addSubgoal(goalTraverseEdge);
    }

    public override void activate()
    {
        if(path.Count>0)
        {
            status=GoalResults.active;

            edge=path.Pop();
            float dirX= edge.destination.x - edge.source.x;
            float dirY= edge.destination.y - edge.source.y;
                
            if(dirX!=lastDirX || dirY!=lastDirY)
            {
                owner.face(dirX, dirY);
                owner.getAnimSys().setAnim(owner.orientation, 0);
                lastDirX = dirX;
                lastDirY = dirY;        
            }

            goalTraverseEdge.init(owner, edge, path.Count==0);
        }
        else
        {
            status=GoalResults.completed;
        }
    }

    public override GoalResults process()
    {
        activateIfInactive();

		if (status != GoalResults.completed)
		{
        	status=processSubgoals();
		}        
        
        if(status==GoalResults.completed)
        {
            //NOTE: This part only makes sense if we are looking for a building "para ponerle una cruz". The problem
            //is that we kinda are gettin ready to fix problems when the TargetingSystem NARROWS our target by some commands
            //like squad focus building or something, so that i focus always in the CLOSEST structure!
            if (targSys.isTargetAttackable())
            {
                return status;
            }
            
            if (path.Count>0)
            {
                activate();
            }
            else
            {
                return status;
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
        //Pool stacks back
        PoolSystem.stacksPool.free(path);

        if (path == null)
        {
            Debug.LogError("Goal Follow pat puth a path NULL! to the stackPool!");
        }
    }
}
