/// <summary>
/// Moves the owner unit to the cell its house building hands out for that unit's ID, by running a
/// GoalMoveToCell subgoal. The subgoal is restarted whenever it fails or completes with the unit
/// not yet at the building. On termination, a unit found at the building becomes static and sends
/// Msg_UnitArrivedAtBuilding to the building.
/// </summary>
public class GoalMoveToHouseBuilding : GoalComposite
{
    /////////////	
	HouseBuilding houseBuilding;

	public GoalMoveToHouseBuilding(Unit owner, HouseBuilding houseBuilding) : base(owner,GoalType.goal_move_to_house_building)
	{
		this.houseBuilding = houseBuilding;
	}
	///////////////////////////////////////////	
	public override void terminate()
	{
		if (houseBuilding.isAtBuilding(owner))
		{
            owner.becomeStatic(true);
			Singleton<MessageDispatcher>.Instance.DispatchMsg (0d, owner.getID (), houseBuilding.getID (), MessageType.Msg_UnitArrivedAtBuilding, owner, true, true);
		}
	}
	///////////////////////////////////
	public override void activate()
	{
		status=GoalResults.active;
		removeAllSubgoals();
		addSubgoal(new GoalMoveToCell(owner,houseBuilding.getMyCell(owner.getID())));
	}
	/////////////////////////////////////
	public override GoalResults process()
	{
		activateIfInactive();
		status=processSubgoals();
		
		switch(status)
		{
		case GoalResults.failed:
            activate(); break;
		case GoalResults.completed:
			// Reaching the end of the cell path is not enough: only presence at the building
			// counts, and otherwise a fresh move is started.
			if (houseBuilding.isAtBuilding(owner))
			{
                
			}
			else 
			{
				activate();
			}
			break;
		}
		return status;
	}
	
	//////////////////////////
	public override bool handleMessage(Telegram msg)
	{
		bool handled=forwardMessageToFrontMostSubgoal(msg);
		
		if(!handled)
		{
		switch(msg.msg)
		{
		case MessageType.Msg_HouseBuildingMoved:
					if(owner.isControlledByDefArmyState())
					{
						owner.setAlive();//reactivo la unidad
					}
					status = GoalResults.failed;
				return true;
			default:
				return false;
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
