/*
 * Moves the owner unit toward a world position in two steps: activate requests a path from the
 * path planner and holds a wait subgoal while the request is pending, then the planner's reply
 * message swaps the wait for a GoalFollowPath. Msg_PathReady and Msg_NoPathAvailable are handled
 * the same way, so an unreachable position still moves the unit along whatever path the planner
 * returns.
 */
using UnityEngine;



//--------------------------------------------------------------------------
public class GoalMoveToPosition : GoalComposite
{
	private Vector2 pos;
	
	public GoalMoveToPosition(Unit pUnit,Vector2 pos):base(pUnit, GoalType.goal_move_to_position)
	{
		this.pos=pos;
	}
	////////////////////////////////////
	public override void terminate()
	{
	}
	///////////////
	public override void activate()
	{
		status=GoalResults.active;

		removeAllSubgoals();

		bool bSearchPath=owner.getPathPlanner().requestPathToPosition(pos, TID.ANY, false, false, false); 
	
		if(bSearchPath)
		{
			addSubgoal(PoolSystem.GoalWaitPool.newObject().init( owner, float.MaxValue));
		}
		
	}
	//////////////////////////////
	public override GoalResults process()
	{
		activateIfInactive();

		status=processSubgoals();

		// A failed subgoal triggers a new path request at once, but the failed status is still
		// returned for this tick.
		if(status==GoalResults.failed)
		{
			//try another path
			activate();

			return status;
		}

		reactivateIfFailed();
		
		return status;
	}
	//////////////////////////////
	public override bool handleMessage(Telegram msg)
	{
		bool handled=forwardMessageToFrontMostSubgoal(msg);
		
		if(!handled)
		{
	

		switch(msg.msg)
		{
			case MessageType.Msg_PathReady:

				removeAllSubgoals();
				addSubgoal(new GoalFollowPath(owner,owner.getPathPlanner().getPath()));
				return true;
				
			case MessageType.Msg_NoPathAvailable:

				removeAllSubgoals();
				addSubgoal(new GoalFollowPath(owner,owner.getPathPlanner().getPath()));// return the closest
				return true;
				
			default: return false;
		}   

		}
		else
		{
			return true;
		}
	}
	//////////////////////
	public override void render()
	{
		base.render();
	}
}
