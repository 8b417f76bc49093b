//--------------------------------------------------------------------------
public class GoalWaitUntilWallDestroyed : GoalComposite 
{
	public GoalWaitUntilWallDestroyed(Unit pUnit):base( pUnit, GoalType.goal_wait_until_wall_destroyed)
	{
	}
	///////////
	public override void activate()
	{
		status = GoalResults.active; 
	}
	////////
	public override GoalResults process()
	{
		// Does nothing per tick but stay active; only a message can complete it.
		activateIfInactive();

		return status;
	}
	////
	public override void terminate()
	{
	}
	///////////////
	//////////////////////////////
	public override bool handleMessage(Telegram msg)
	{
		bool handled=forwardMessageToFrontMostSubgoal(msg);

		if(!handled)
		{
			switch(msg.msg)
			{
			case MessageType.Msg_BuildingRemoved:
				// Only defending units react: removal of a Wall marks the goal completed, which
				// GoalMoveToCell in its wall-waiting state turns into a failed result. The message
				// is still reported as unhandled.
				if(owner.getTeamAction()== TeamAction.defense)
				{
					Building buildingRemoved = (Building)msg.extraInfo;
					if(buildingRemoved is Wall)
					{
						status = GoalResults.completed;
						return false;
					}
				}
				return false;
			
			default:
				return false;
			}   
		}
		return false;
	}
}
