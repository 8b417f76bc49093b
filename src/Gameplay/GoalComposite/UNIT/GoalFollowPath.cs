/*
 * Composite goal that feeds a stack of path edges, one at a time, into a single GoalTraverseEdge
 * created in the constructor. Each activate pops an edge, turns the unit only when the direction
 * differs from the last one, and re-initialises the traverse goal with that edge. An empty or null
 * stack removes the subgoal and completes the goal.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalFollowPath : GoalComposite
{
    private Stack<PathEdge> path;
    private float lastDirX, lastDirY;
    private GoalTraverseEdge goalTraverseEdge;
    private PathEdge edge;

    public GoalFollowPath(Unit pUnit, Stack<PathEdge> path)
        : base(pUnit, GoalType.goal_follow_path)
    {
        this.path = path;
        // -1 serves as the start value, so a first edge with direction (1,0) differs from it and
        // triggers face and the animation change.
        lastDirX = lastDirY = -1;
        goalTraverseEdge=new GoalTraverseEdge(null);
        addSubgoal(goalTraverseEdge);
    }

    public override void activate()
    {
		if(path!=null && path.Count>0)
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
			removeAllSubgoals();
			status=GoalResults.completed;
        }
    }

    public override GoalResults process ()
    {
        activateIfInactive();
        
        status=processSubgoals();
        
        if (status==GoalResults.completed && path.Count>0)
        {
			activate();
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
