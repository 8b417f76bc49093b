/*
 * Manages relocating the main player's base on the big map. createMoveBaseSelectionNode places a
 * selection node with a fixed ID on a tapped cell. tryToMove checks constraints and opens one of
 * two dialogs. If the cooldown is still running, accepting pays gems, clears the cooldown and
 * calls tryToMove again. Otherwise, accepting runs onAcceptCreateMove, which cancels the player's
 * moves, sends a donkey move to the selection node, swaps that node for a flag node and starts a
 * new cooldown. coldDownCompleteTime is the state these paths share.
 */
using UnityEngine;
using System;
using System.Collections;
using GarnoVik.Game;
using System.Collections.Generic;

public class MoveBaseSys : UnitsSys
{
	/// <summary>
	/// An absolute completion time in seconds, compared through GlobalTimePlanner.
	/// onAcceptCreateMove sets it to now plus the global cooldown, and it is set to 0 to clear the
	/// cooldown.
	/// </summary>
	int coldDownCompleteTime;
	bool validCellToMove;
	
	/// <summary>
	/// The argument is stored directly as the completion time, not as a duration.
	/// </summary>
	public MoveBaseSys(int coldDownTime) : base(TID.TID_BIG_MAP_MOVABLE_BASE)
	{
		coldDownCompleteTime = coldDownTime;
	}
	
	public MoveBaseSys() : base(TID.TID_BIG_MAP_MOVABLE_BASE)
	{
		coldDownCompleteTime = 0;
	}

	public BigMapGraphNode createMoveBaseSelectionNode(Vector2 worldPos)
	{
		Point destCell = worldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		// A cell counts as valid only when no node is next to destCell. The result is kept for
		// isAValidCellToMove.
		validCellToMove = !destCell.isThereAnyNeighbourNodeAt();
		// Only one move-base selection node exists at a time. The old one is found by the fixed ID
		// and removed before a new node with the same ID is added.
		removeMoveBaseNode();
		BigMapNodeInfo node = createNodeInfo(AdminID.FixedID.BigMapMoveBaseNode.ToString(), TID.TID_BIG_MAP_NODE_MOVE_BASE, destCell);
		BigMapGraphNode selectionNode = BigMap.Instance.createAndAddBigMapNode(node);
		selectionNode.setSelected(true);	
		return selectionNode;
	}
	
	BigMapGraphNode createNodeFlag(Point destCell)
	{
		BigMapNodeInfo node = createNodeInfo(AdminID.FixedID.BigMapFlagNode.ToString(), TID.TID_BIG_MAP_NODE_FLAG, destCell);
		BigMapGraphNode selectionNode = BigMap.Instance.createAndAddBigMapNode(node);	
		return selectionNode;
	}
	
	public void removeMoveBaseNode()
	{
		BigMapNodeInfo node = BigMap.Instance.getGraph().getNodeInfo(AdminID.FixedID.BigMapMoveBaseNode.ToString());
			if(node != null)
		{
			BigMap.Instance.getGraph().removeRepresentationOrDestroyNode(node.ID);
		}
	}
	
	public void removeAnyFlagNode(Point cell)
	{
			// The lookup is by cell, so whatever node sits on the cell is removed, not just a
			// flag.
			BigMapNodeInfo node = BigMap.Instance.getGraph().getNodeInfo(cell);
			if(node != null)
		{
			BigMap.Instance.getGraph().removeRepresentationOrDestroyNode(node.ID);
		}	
	}
	
	public int gemsForColdDownSec()
	{
		// Converts the remaining cooldown seconds into a gem price through GlobalsModel.
		return GlobalsModel.getGemsForTime(getRemainingColdDownSec());
	}
	
	public float getRemainingColdDownSec()
	{
		return GlobalTimePlanner.Instance.remainingTimeSec(coldDownCompleteTime);
	}

	void payGemsForMove()
	{
		//Make payment and send command
		if(GUIManager.Instance.spendGems(gemsForColdDownSec()))
		{
			// The cooldown is only cleared and the move retried when spendGems succeeds. The retry
			// lets the move confirmation follow straight after payment.
			GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.FinishNowMoveBaseColdDownTime);
			coldDownCompleteTime = 0;
			tryToMove();
		}
	}
	
	public void tryToMove()
	{
		Player player = DataPersistent.Instance.getMainPlayer();
		// This is the move-base selection node, and it may be null. The constraint check receives
		// it as it is.
		BigMapNodeInfo flagNode = BigMap.Instance.getGraph().getNodeInfo(AdminID.FixedID.BigMapMoveBaseNode.ToString());
		bool canMove = ActionConstraints.checkCanSendMoveBaseInfo(flagNode, this, player.getScoutSys(), player.getAttackSys(), player.getSupportSys());
		if(canMove)
		{	
			//Check if Cold Down time is complete.
			bool complete = GlobalTimePlanner.Instance.isComplete(coldDownCompleteTime);
			if(!complete)
			{
				GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
				info.headerText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH_HEADER;
				info.mainText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH;
				// Sets the initial <count> value. The price method itself is also passed, so the
				// open dialog can recompute the text and button amount as time runs.
				info.mainTextParameters.Add(new KeyValuePair<string, string>("<count>", gemsForColdDownSec().ToString()));
				info.methodUpdateText = gemsForColdDownSec;
				info.acceptMethod = payGemsForMove;
				info.updateText = true;
				info.buttonAmountMethod = gemsForColdDownSec;
				BothGUIManager.Instance.showConfirmationDialog(info);
			}
			else
			{
				Point flagCell = flagNode.cell;
				
				// Chooses the quest-cancel wording when moving from the current base cell to the
				// flag cell would cancel a quest.
				bool mustCancelQuest = player.getChapterPerArea().needToCancelQuest(player.getPlayerInfo().getMapCell(),flagCell);
				TID descriptionTID;
				if(mustCancelQuest){
					descriptionTID = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE_QUEST_CANCEL;
				}else{
					descriptionTID = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE;
				}
				GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
				info.oneButton = false;
				info.headerText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE_HEADER;
				info.mainText = descriptionTID;
				info.mainTextParameters.Add(new KeyValuePair<string, string>("<x>", flagCell.x.ToString()));
				info.mainTextParameters.Add(new KeyValuePair<string, string>("<y>", flagCell.y.ToString()));
				info.acceptMethod = onAcceptCreateMove;
				info.cancelMethod=onConfirmationCancel;
				BothGUIManager.Instance.showConfirmationDialog(info);		
			}
		}
	}
	
	void onAcceptCreateMove()
	{
		// The selection node is fetched again because the dialog waits on the user and the node
		// may be gone by then. In that case the cell-occupied message is shown and nothing moves.
		BigMapNodeInfo flagNode = BigMap.Instance.getGraph().getNodeInfo(AdminID.FixedID.BigMapMoveBaseNode.ToString());
		if(flagNode == null){
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_CELL_OCCUPIED);
			BothGUIManager.Instance.showMessage(message, Color.red);
			return;
		}
		Point flagCell = flagNode.cell;
		
		Player player = DataPersistent.Instance.getMainPlayer();
		string playerID = player.getPlayerInfo().getPlayerID();
		Point baseCell = player.getPlayerInfo().getMapCell();
		
		MoveController moveController = BigMap.Instance.getMoveController();		
		// getMovesThatInvolve matches on origin OR destination. Passing the player ID twice
		// therefore cancels every move that starts or ends at the player's node.
		moveController.cancelMovesThatInvolveNodes(playerID, playerID);	
		
		UnitProfiles donkeyUp = new UnitProfiles();
		donkeyUp.addUnits(TID.TID_DONKEY,1,1);
		
		// Sends a single-donkey package to the selection node with the Destroy action. Camera
		// follow only happens when an item comes back.
		MovableItem moveableItem = sendUnitsToDest(flagNode.ID, donkeyUp, null, BigMapMoveInfo.Action.Destroy );
		if(moveableItem != null)
		{
			TouchController.Instance.getTouchOnBigMap().selectMoveNow(moveableItem);
			Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(moveableItem.transform, 0.2f);
		}
		removeMoveBaseNode();
		// The selection node is removed first and a flag node is created on the same cell to mark
		// the target.
		createNodeFlag(flagCell);
		// Example: with a current time of 1000 and a global value of 3600, the cooldown completes
		// at 4600.
		coldDownCompleteTime = GlobalTimePlanner.Instance.nowSecAsInt() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_COLDDOWN_SEC").NumberValue;	
				
	}
	
	void onConfirmationCancel(){}
	
	BigMapNodeInfo createNodeMoveBaseInfo(Point destCell)
	{
		return new BigMapNodeInfo()
		{
			ID = AdminID.FixedID.BigMapMoveBaseNode.ToString(),
			model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_MOVE_BASE),
			cell = destCell,
			playerName = "(" + destCell.x + " , " + destCell.y + ")"
		};	
	}
	
	BigMapNodeInfo createNodeInfo(string ID, TID TID, Point destCell)
	{
		BigMapNodeInfo node = new BigMapNodeInfo();
		node.ID = ID;
		node.model = BaseModel<BigMapNodeModel>.getByTID(TID);
		node.cell = destCell;
		// The label is the model name, unless the model asks for the main player's name instead.
		node.playerName = node.model.Name;
		if(node.model.UsePlayerName)
		{
			node.playerName = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
		}
		return node;
	}
	
	protected override bool cancelMove()
	{
		bool moveCanceled = base.cancelMove();
		if(moveCanceled){
			// After a successful cancel, the node on the move's destination cell is removed.
			removeAnyFlagNode(moveInfo.dest);
		}
		return moveCanceled;
	}
	
	public void moveIsBeingToCancel(int moveId)
	{
		// Only acts when the base is away from home and the cancelled ID is its own move. It then
		// clears the cooldown and reports the cell as occupied.
		if(!isAtMyBase() && moveInfo.moveID == moveId)
		{
			coldDownCompleteTime = 0;
			string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_CELL_OCCUPIED);
			BothGUIManager.Instance.showMessage(message, Color.red);
		}
	}
	
	public bool isNodeMovingBase(BigMapNodeInfo nodeInfoOther)
	{
		
		string nodeID = nodeInfoOther.ID;
		// Because of getMovesThatInvolve's OR test, passing "-1" as the destination makes matches
		// come from origin equal to nodeID, or from a destination ID that is literally "-1".
		IList<MovableItem> items = BigMap.Instance.getMoveController().getMovesThatInvolve(nodeID, "-1");
		int count = items.Count; 
		while(count-- > 0){
			// Returns true at the first move of the movable-base type.
			if(items[count].getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_BASE){
				return true;
			}
		}
		return false;	
	}
	
	public bool isAValidCellToMove()
	{
		return validCellToMove;
	}
}
