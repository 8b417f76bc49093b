/*
 * Opens the enter-battle panel for a node at the given position. onEnterBattleHandler loads a
 * BattleMapScene for that node.
 */
using UnityEngine;
using GarnoVik.Game;

public class PVEBigMapNodeEnterBattle
{
	public delegate void SelectAll();
	public delegate void SendUnits();
	public delegate void SelectChanged(int indx, bool sel);
	
	const string PVEBigMapNodeEnterBattleGUI = "PVEBigMapNodeEnterBattleGUI";	
	BigMapGraphNode node;
	
	public PVEBigMapNodeEnterBattle(BigMapGraphNode node, Vector2 pos)
	{
		this.node = node;
		

		PVEBigMapNodeEnterBattleGUI pveBigMapNodeEnterBattleGUI = GameObject.Find(PVEBigMapNodeEnterBattleGUI).GetComponent<PVEBigMapNodeEnterBattleGUI>();
		pveBigMapNodeEnterBattleGUI.showInfo(this, pos);		
				
	}
	
	public BigMapGraphNode getNnode()
	{
		return node;
	}
	
	public void onEnterBattleHandler()
	{
		
		string nodeID = node.getBigMapNodeInfo().ID;
		string playerID = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		
		// Attack is the default. When the node's ID equals the main player's ID, the scene is
		// loaded in Village mode instead.
		EScene eMode = EScene.Attack;
		if(nodeID == playerID){
			eMode = EScene.Village;	
		}
				
		SceneManager.Instance.loadScene(new BattleMapScene(nodeID, eMode));
	}
}
