/*
 * Owns the list of MovableItem objects on the big map. Moves enter through
 * createAndRegisterUnitMove or createAndRegisterResourceMove. Each builds its move info with
 * BigMapMovesFactory and passes it to createAndAddMovableItem, which creates the item, appends it
 * and raises OnMoveAdded. update ticks the items, and lookups work by move ID, list index,
 * reference or filters. Cancel calls are forwarded to the item, while removal methods destroy the
 * GameObject and drop it from the list. getMovableItems and getMoves return the live list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveController
{
	public delegate void MoveAdded(MovableItem move);
	
	private IList<MovableItem> movableItems;
	private MovableItemFactory movableItemFact;
	private BigMapMovesFactory moveFact;
	
	public event MoveAdded OnMoveAdded;
	
	public MoveController(BigMap bigMap)
	{
		movableItems = new List<MovableItem>();		
		this.movableItemFact = new MovableItemFactory(bigMap);
		this.moveFact = new BigMapMovesFactory();
	}

	public void update(float dt)
	{
		// The count is read once, so items appended during this loop are not updated until the
		// next call.
		int count = movableItems.Count;
		while(count-- > 0)
		{
			movableItems[count].update(dt);		
		}
	}
	
	public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID)
	{
		MovableItem movableItem = movableItemFact.createMovableItem(bigMapMoveInfo, ID);
		movableItems.Add(movableItem);
		
		// The event fires after the item is in the list, so handlers can already find it through
		// the lookups.
		if(OnMoveAdded !=null)
			OnMoveAdded(movableItem);
		return movableItem;
	}
	
	public bool isMovementAt(Vector2 worldPos)
	{
		return getMovementAt(worldPos) != null;
	}

	/// <summary>
	/// Collects items not marked ToBeDestroyed whose bounding circle contains the point. A
	/// main-player move wins, otherwise the first hit in list order. Example: if other-player move
	/// A and main-player move B both overlap, B is returned.
	/// </summary>
	public MovableItem getMovementAt(Vector2 worldPos)
	{
		List<MovableItem> movableItemsAtPoint = new List<MovableItem>(movableItems.Count);
		for (int i = 0; i < movableItems.Count; i++)
		{
			if (movableItems[i].moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed)
			{
				bool touch = Geometry.circleOverlapPoint(movableItems[i].position, movableItems[i].getBoundingRadius(), worldPos);
				if (touch)
				{
					movableItemsAtPoint.Add(movableItems[i]);
				}
			}
		}
		for (int i = 0; i < movableItemsAtPoint.Count; i++)
		{
			if (movableItemsAtPoint[i].getMoveInfo().isMainPlayer())
				return movableItemsAtPoint[i];
		}
		if (movableItemsAtPoint.Count > 0) return movableItemsAtPoint[0];
		return null;
	}
	
	/// <summary>
	/// Destroys every GameObject and empties the list. Unlike the other removal paths, it does not
	/// touch camera follow or move selection.
	/// </summary>
	public void clear()
	{
		for (int i=0;i<movableItems.Count;i++){
			GameObject.Destroy(movableItems[i].gameObject);
		}
		movableItems.Clear();
	}
	
	public void clearMovesButInvolvesMainPlayer()
	{
		string mainPlayerID = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		int count = movableItems.Count;
		// Keeps only moves whose origin or destination is the main player. It walks backwards so
		// each RemoveAt cannot shift items not yet visited.
		while(count-- > 0)
		{
            MovableItem item = movableItems[count];
			if(!item.getMoveInfo().nodeOriginID.Equals(mainPlayerID) && 
               !item.getMoveInfo().nodeDestinationID.Equals(mainPlayerID))
            {
				// A selected move first stops camera follow and drops its touch selection, so
				// neither keeps pointing at a destroyed object.
				if(item.isSelected())
				{
					Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
					TouchController.Instance.getTouchOnBigMap().removeMoveSelection(item.getMoveInfo().moveID);
				}
				GameObject.Destroy(item.gameObject);
                movableItems.RemoveAt(count);
            }
		}
	}
	
	public BigMapMoveInfo getMoveInfo(string playerId, string nodeDest, TID TID)
	{
		int count = movableItems.Count;
		// Searches from the end, so among several matches on TID, player and destination the
		// last-added one is returned.
		while(count-- > 0){
			if(movableItems[count].getMoveInfo().moveTID == TID && movableItems[count].getMoveInfo().playerID.Equals(playerId) && movableItems[count].getMoveInfo().nodeDestinationID.Equals(nodeDest))
			{
				return movableItems[count].getMoveInfo();
			}
		}
		return null;
	}
	
	public void removeAndDestroyMovableItem(MovableItem movableItem)
	{
		BigMapMoveInfo moveInfo = movableItem.getMoveInfo();
		for(int i  = 0; i< movableItems.Count; i++)
		{
			// Matches by moveID, not by reference, and removes only the first match. It is taken
			// out of the list before its GameObject is destroyed.
			if(movableItems[i].moveInfo.moveID == moveInfo.moveID){
				if(movableItems[i].isSelected())
				{
					Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
					TouchController.Instance.getTouchOnBigMap().removeMoveSelection(movableItems[i].getMoveInfo().moveID);
				}
				MovableItem movableItemToDestroy = movableItems[i];
				movableItems.RemoveAt(i);
				GameObject.Destroy(movableItemToDestroy.gameObject);
				break;
			}
		}	
	}	
	
	public IList<MovableItem> getMovableItems(){
		return movableItems;
	}
	
	public MovableItem getMovableItemByID(int moveID)
	{
		for(int i  = 0; i< movableItems.Count; i++)
		{
			if(movableItems[i].getMoveInfo().moveID == moveID)
			{
				return movableItems[i];
			}
		}
		return null;
	}
		
	public IList<MovableItem> getMoves()
	{
		return movableItems;
	}
	
	public BigMapMoveInfo getMoveInfo(int moveID)
	{
		MovableItem movableItem = getMovableItemByID(moveID);
		if(movableItem != null){
			return movableItem.getMoveInfo();
		}
		return null;
	}
	
	public MovableItem getMovableItemOfMoveInfo(BigMapMoveInfo moveInfo )
	{
		for(int i  = 0; i< movableItems.Count; i++)
		{
			// Compares references, so only the exact info instance matches.
			if(movableItems[i].getMoveInfo() == moveInfo){
				return movableItems[i];
			}
		}
		return null;
	}

	public MovableItem createAndRegisterUnitMove(int ID, TID unitMoveTID, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point destination, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, 
			UnitProfiles armyV, UnitProfiles armySupport, bool markAsSeleted = false, BigMapPositionGroup pgroup = null)
	{
		BigMapUnitMoveInfo bigMapMoveInfo = moveFact.createBigMapUnitMoveInfo(ID, playerName, playerID, nodeOriginID, nodeDestID, origin, destination, actionOnStart, actionOnComplete, completeTime, armyV, armySupport, unitMoveTID, pgroup);	
		MovableItem movableItem = createAndAddMovableItem(bigMapMoveInfo, ID);
		// The march effect plays only for main-player moves that are outbound, and not during the
		// tutorial.
		if(bigMapMoveInfo.isMainPlayer() && bigMapMoveInfo.comingBack == false && !GameInfo.Instance.playingTutorial){
			BattleMap.Instance.addEffectAndPlay("Unit March");
		}
		return movableItem;
	}
	
	public MovableItem createAndRegisterResourceMove(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point dest, 
			BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, int goldReward, int foodReward, int gemsReward, int stonesReward, IList<ChestModel> chests,  
			bool markAsSeleted = false, BigMapPositionGroup pgroup = null)
	{
		BigMapResourceMoveInfo bigMapMoveInfo = moveFact.createBigMapResourceMoveInfo(id, playerName, playerID, nodeOriginID, nodeDestID, origin, dest, actionOnStart, actionOnComplete, completeTime, goldReward, 
				foodReward, gemsReward, stonesReward, chests,  pgroup);
		MovableItem movableItem = createAndAddMovableItem(bigMapMoveInfo, id);
		return movableItem;
	}
	
	public int indxOfMoveInfo(int id)
	{
		for(int i  = 0; i< movableItems.Count; i++)
		{
			if(movableItems[i].getMoveInfo().moveID == id)
			{
				return i;
			}
		}
		// Returns -1 when no item has the ID.
		return -1;
	}
	
	public MovableItem getMovableItemAt(int indx)
	{
		// The index must be in range, because the list indexer throws otherwise.
		return movableItems[indx];
	}
	
	public int indxOfMoveInfo(TID moveTID, Point origin, Point dest, string playerID, double completeTime)
	{
		for(int i  = 0; i< movableItems.Count; i++)
		{
			if(movableItems[i].getMoveInfo().moveTID == moveTID && movableItems[i].getMoveInfo().origin == origin && movableItems[i].getMoveInfo().dest == dest && movableItems[i].getMoveInfo().playerID == playerID
				&& Mathf.Abs((float)(movableItems[i].getMoveInfo().completeTime - completeTime)) <= 4 /* in sec margin*/ ){ 
				return i;
			}
		}
		return -1;
	}
	
	public void updateMoveAt(int i, BigMapMoveInfo newMoveInfo)
	{
		// Updates the item at a known index in place. Indices from indxOfMoveInfo are only valid
		// until the list changes.
		movableItems[i].refreshState(newMoveInfo);
	}
	
	
	public void cancelMovesThatInvolveNodes(string nodeOriginId, string nodeDestinationID)
	{
		// Items marked ToBeDestroyed are skipped, so a move being torn down is not cancelled
		// twice.
		IList<MovableItem> itemsToCancel = getMovesThatInvolve(nodeOriginId, nodeDestinationID);

		int count = itemsToCancel.Count;
		while(count-- > 0)
		{
			itemsToCancel[count].cancel();
		}
	}
	
	public bool cancelMove(int moveID)
	{
		MovableItem m = getMovableItemByID(moveID);
		if(m != null){
			m.cancel();
			return true;
		}
		return false;
	}
		
	public bool finishNowMove(int moveID)
	{
		MovableItem m = getMovableItemByID(moveID);
		if(m != null){
			m.finishNow();
			return true;
		}
		return false;
	}
	
	public bool cancelMoveAt(int i)
	{
		// There is no bounds check, so i must be a valid index.
		movableItems[i].cancel();
		return true;
	}
	
	/// <summary>
	/// Example of the OR test: with origin "A" and destination "B", this returns moves leaving A
	/// for anywhere and moves from anywhere arriving at B. The list is a new copy.
	/// </summary>
	public IList<MovableItem> getMovesThatInvolve(string nodeOriginId, string nodeDestinationID)
	{
		IList<MovableItem> itemsToCancel = new List<MovableItem>(2);
		int count = movableItems.Count; 
		while(count-- > 0){
			BigMapMoveInfo moveInfo = movableItems[count].getMoveInfo();
			if(moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed){
				if(moveInfo.nodeOriginID == nodeOriginId || moveInfo.nodeDestinationID == nodeDestinationID){
					itemsToCancel.Add(movableItems[count]);
				}
			}
		}
		return itemsToCancel;
	}
	
	public void cancelMoveInfo(int moveInfoID)
	{
		for(int i  = 0; i< movableItems.Count; i++)
		{
			if(movableItems[i].getMoveInfo().moveID == moveInfoID){
				movableItems[i].cancel();
				// Only the first item with this ID is cancelled.
				break;
			}
		}
	}

	public BigMapMovesFactory getBigMapMovesFactory()
	{
		return moveFact;
	}
}
