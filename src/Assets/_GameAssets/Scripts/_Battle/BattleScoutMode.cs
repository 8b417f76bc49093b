/*
 * Sets up a scouting battle with pre-battle and battle times read from the global models, and
 * remembers the last visited big-map node for use by subclasses.
 */
using TPSystem;
using PelriTor.Framework.TriggerSys;


public class BattleScoutMode: BattleMode
{
	protected BigMapNodeInfo nodeInfo;
	
	public BattleScoutMode(BattleManager atkM): base(atkM, 
		BaseModel<GlobalsModel>.FindByName("PRE_BATTLE_TIME_SECONDS", 1).NumberValue,
		BaseModel<GlobalsModel>.FindByName("BATTLE_TIME_SECONDS", 1).NumberValue)
	{
		nodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
	}
	
	public BigMapNodeInfo getNodeInfo() { return nodeInfo; }
}
