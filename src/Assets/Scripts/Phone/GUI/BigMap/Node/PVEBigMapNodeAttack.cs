/*
 * Ties a big-map node to the scene object named PVEBigMapNodeAttackGUI. The constructor stores the
 * node, clears the OnSelectAll and OnSelectChanged subscribers, and hands itself to that GUI's
 * showInfo. sendUnitsHandler has the main player's attack system send units to the node's ID and
 * then hides the same GUI.
 */
using UnityEngine;
using GarnoVik.Game;


public class PVEBigMapNodeAttack {
	
	public delegate void SelectAll();
	public delegate void SendUnits();
	public delegate void SelectChanged(int indx, bool sel);
	
	const string PVEBigMapNodeAttackGUI = "PVEBigMapNodeAttackGUI";	
	BigMapGraphNode node;
	
	public event SelectAll OnSelectAll;
	public event SelectAll OnUnselectAll;
	public event SelectChanged OnSelectChanged;

	public PVEBigMapNodeAttack(BigMapGraphNode node)
	{
		
		this.node = node;
		populateUnitsPacksInMainPlayerBase();
		
		// The GUI object must be found by name, because the result of GameObject.Find is used here
		// without a null check.
		PVEBigMapNodeAttackGUI pveBigMapNodeAttackGUI = GameObject.Find(PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();
		OnSelectAll = null;
		OnSelectChanged = null;
		pveBigMapNodeAttackGUI.showInfo(this);
				
	}
	
	void populateUnitsPacksInMainPlayerBase()
	{
	}
	
	public void sendUnitsHandler()
	{
		Debug.Log("AAAAAAAAAAAAAAADDD CAMERA FOLLOW");
		string ID = node.getNodeID();
		Player player = DataPersistent.Instance.getMainPlayer();
		AttackSys attackSys = player.getAttackSys();
		attackSys.sendUnitsTo(ID);
		// The GUI is looked up by name again rather than kept from the constructor.
		PVEBigMapNodeAttackGUI myGUI = GameObject.Find(PVEBigMapNodeAttackGUI).GetComponent<PVEBigMapNodeAttackGUI>();
		myGUI.hide();
	}
	
	public void onSelectAllHandler()
	{
	}
	
	public void onUnselectAllHandler()
	{
	}
	
	public void onSelectHandler(int indx)
	{
	}
	
	public void onSelectHandler(string indx)
	{
	}
	
	public BigMapGraphNode getNnode()
	{
		return node;
	}
	
	public BigMapUnitMoveInfo getUnitsInMainPlayerBase()
	{
		return null;
	}
}
