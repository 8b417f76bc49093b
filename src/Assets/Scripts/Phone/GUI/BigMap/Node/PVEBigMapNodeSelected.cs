/*
 * Handles taps on a big-map node. The constructor either hides the node panels or shows the
 * selected-node panel for this instance. The handler methods then act on the stored node: attack,
 * support, scout, move base, open the donate dialog, or send donated troops. Each send goes
 * through the main player's AttackSys or SupportSys. The resulting MovableItem is selected on the
 * big map, and the main camera follows its transform.
 */
using UnityEngine;
using GarnoVik.Game;

public class PVEBigMapNodeSelected  {
	public delegate void SelectAll();
	public delegate void SendUnits();
	public delegate void SelectChanged(int indx, bool sel);
	
	const string PVEBigMapNodeSelectedGUI = "PVEBigMapNodeSelectedGUI";	
	const string PVEBigMapNodeAttackGUI = "PVEBigMapNodeAttackGUI";
	const string PVEBigMapMyVillageNodeSelectedGUI = "PVEBigMapMyVillageNodeSelectedGUI";
	BigMapGraphNode node;

	public PVEBigMapNodeSelected(BigMapGraphNode node)
	{
		// For a node that is not selected, the three panels that exist are hidden and the
		// constructor returns early, leaving node null. The handlers below dereference node, so
		// they are only valid on instances built from a selected node.
		if(!node.isSelected()){
			GameObject go = GameObject.Find(PVEBigMapNodeSelectedGUI);
			if(go != null){
				PVEBigMapNodeSelectedGUI pveBigMapNodeSelectedGUI = go.GetComponent<PVEBigMapNodeSelectedGUI>();
				pveBigMapNodeSelectedGUI.hideButtons();
			}
			go = GameObject.Find(PVEBigMapNodeAttackGUI);
			if(go != null)
			{
				PVEBigMapNodeAttackGUI pveBigMapNodeAttackGUI = go.GetComponent<PVEBigMapNodeAttackGUI>();
				pveBigMapNodeAttackGUI.hide();
			}
			
			go = GameObject.Find(PVEBigMapMyVillageNodeSelectedGUI);
			if(go != null){
				PVEBigMapMyVillageNodeSelectedGUI pveBigMapMyVillageNodeSelectedGUI = go.GetComponent<PVEBigMapMyVillageNodeSelectedGUI>();
				pveBigMapMyVillageNodeSelectedGUI.hide();
			}

			return;
		}
		
		this.node = node;
		// The attack panel is hidden before the selected-node panel is shown, so only one of the
		// two is visible.
		GameObject goPveBigMapNodeAttackGUI = GameObject.Find(PVEBigMapNodeAttackGUI);
		if(goPveBigMapNodeAttackGUI != null)
		{
			PVEBigMapNodeAttackGUI pveBigMapNodeAttackGUI = goPveBigMapNodeAttackGUI.GetComponent<PVEBigMapNodeAttackGUI>();
			pveBigMapNodeAttackGUI.hide();
		}
		
		GameObject pveBigMapNodeSelectedGameObject = GameObject.Find(PVEBigMapNodeSelectedGUI);
		if(pveBigMapNodeSelectedGameObject != null){
			PVEBigMapNodeSelectedGUI pveBigMapNodeSelectedGUI = pveBigMapNodeSelectedGameObject.GetComponent<PVEBigMapNodeSelectedGUI>();
			pveBigMapNodeSelectedGUI.showInfo(this);
		}
	}
	
	public void attackHandler()
	{
		AttackSys attackSys = DataPersistent.Instance.getMainPlayer().getAttackSys();
		SupportSys supportSys = DataPersistent.Instance.getMainPlayer().getSupportSys();
		// ActionConstraints decides from the node info and both systems whether an attack may go.
		// Nothing happens when it returns false.
		bool canSend = ActionConstraints.checkSendAttackMoveConstraints(node.getBigMapNodeInfo(), attackSys, supportSys);
		if(canSend)
		{
			MovableItem movableItem = attackSys.sendUnitsTo(node.getNodeID() );
			// The new move is selected and followed at once. This needs sendUnitsTo to return a
			// non-null item.
			TouchController.Instance.getTouchOnBigMap().selectMoveNow(movableItem);
			Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(movableItem.transform, 0.2f);
		}
	}

	public void supportHandler()
	{
		SupportSys supportSys = DataPersistent.Instance.getMainPlayer().getSupportSys();
		AttackSys attackSys = DataPersistent.Instance.getMainPlayer().getAttackSys();
		bool canSend = true;
		if(canSend)
		{
			UnitProfiles unitToSupport = new UnitProfiles();
			
			//For test get the first one.
			UnitProfiles.UnitP test = DataPersistent.Instance.getMainPlayer().getAttackSys().getUnitProfiles().getUnitPrototype(TID.TID_FOOTMAN);
			// The support package is only built when the main player's footman prototype exists
			// with a count above zero. It is made from fixed addUnits calls rather than the
			// player's choice.
			if(test != null && test.count > 0){
				unitToSupport.addUnits(TID.TID_FOOTMAN, 1, 6);
				unitToSupport.addUnits(TID.TID_ARCHER, 1, 6);
				unitToSupport.addUnits(TID.TID_TANK,1, 1);
				
				// The units are passed with the attack system, so
				// sendUnitsToAndRemoveThemFromSystem can take them out of the player's pool.
				MovableItem mi = supportSys.sendUnitsToAndRemoveThemFromSystem(node.getNodeID(), unitToSupport, DataPersistent.Instance.getMainPlayer().getAttackSys());
				TouchController.Instance.getTouchOnBigMap().selectMoveNow(mi);
				Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(mi.transform, 0.2f);
			}else{
				Debug.Log("Hey you dont have EVEN 1 footman to support!");
			}
		}
	}

	
	public void scoutHandler()
	{
		BigMapNodeInfo nodeInfo = node.getBigMapNodeInfo();
		// The node info is stored on BigMap before the scene changes.
		BigMap.Instance.setLastVisitedNodeInfo(nodeInfo);
		BigMapNodeModel nodeModel = nodeInfo.model;		
		IScene targetScene = null;
		// PVE and PVP nodes open a BattleMapScene in Scout mode and quest-giver nodes open a
		// QuestGuyScene. For any other model, targetScene stays null when it is passed to
		// loadScene.
		if(nodeModel.isPVE() || nodeModel.isPVP())
		{
			targetScene = new BattleMapScene(nodeInfo.ID, EScene.Scout);
		}else if(nodeModel.isQuestGuy()){
			targetScene = new QuestGuyScene(nodeInfo.ID);
		}
		// The StartScout command goes to the client before the scene load starts.
		GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.StartScout, nodeInfo.ID);
		SceneManager.Instance.loadScene(targetScene);
	}

	
	public void moveBaseHandler()
	{
		DataPersistent.Instance.getMainPlayer().getBigMapMoveBaseSys().tryToMove();
	}
	
	public void donateTroopHandler()
	{
		GUIManager.Instance.openDialog("DonateTroopDialog");
	}
	
	/// <summary>
	/// Returns whether the support constraints allowed the donation. The move is only created and
	/// followed when they did.
	/// </summary>
	public bool sendDonateTroop(UnitProfiles unitsToDonate)
	{
		SupportSys supportSys = DataPersistent.Instance.getMainPlayer().getSupportSys();

		bool canDonate = ActionConstraints.checkSendSupportMoveConstraints(node.getBigMapNodeInfo(), supportSys);
		if(canDonate)
		{
			MovableItem mi = supportSys.sendUnitsToAndRemoveThemFromSystem(node.getNodeID(), unitsToDonate, DataPersistent.Instance.getMainPlayer().getAttackSys());
			TouchController.Instance.getTouchOnBigMap().selectMoveNow(mi);
			Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(mi.transform, 0.2f);
		}
		return canDonate;
	}

	public BigMapGraphNode getNnode()
	{
		return node;
	}
}
