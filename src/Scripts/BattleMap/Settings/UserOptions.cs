/// <summary>
/// Global debug-display toggles that are only stored here. The path, opponent, goal, health and
/// quick-smoothing flags default to on; the rest default to off.
/// </summary>
public class UserOptions : Singleton<UserOptions> {

	//the user has the option to turn on/off the debug info rendered to the 
	//render target
	public bool bShowGraph					= false;
	public bool bShowNodeIndices			= false;
	public bool bShowTargetOfSelectedBot	= false;

	//user can toggle the showing of opponents to the bot that is in a 
	//selected state
	public bool bOnlyShowBotsInTargetsFOV		= false;
	
	public bool bSmoothPathsPrecise			= false;

	public bool bShowWeaponAppraisals		= false;

	public bool bShowPathOfSelectedBot		= true;
	public bool bShowOpponentsSensedBySelectedBot = true;
	public bool bShowGoalsOfSelectedBot		= true;
	public bool bShowGoalAppraisals			= true;
	public bool bSmoothPathsQuick			= true;
	public bool bShowBotHealth				= true;
	public bool bShowBotIDs					= false;
	public bool bShowScore					= false;
}
