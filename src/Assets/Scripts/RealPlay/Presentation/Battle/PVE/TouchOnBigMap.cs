/*
 * Tracks what is selected on the big map: one movable item, one graph node, or a pending
 * selection. A pending selection waits either for a node's cell to load or for the big map to
 * open. The status field decides how entity is read: as a MovableItem in MovementSelected, as a
 * BigMapGraphNode in NodeSelected. Pending selections keep only moveId or nodeCell. A tap on
 * release checks for a movement first, then a graph node, then an empty loaded cell, which gets a
 * temporary move-base node. The tap always clears the old selection before making a new one. Other
 * code sets up pending selections with selectNodeWhenLoads or selectMoveWhenBigmapOpen. These
 * complete through mayISelect, or through the map-loaded event that Start subscribes to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchOnBigMap : TouchDelegate
{

    enum State
    {
        NoSelection, MovementSelected, NodeSelected, SelectNodeWhenLoads, SelectMoveWhenBigMapOpens
    }
    State status;
	BaseGameEntity entity;
    /// <summary>
    /// Set by selectNode; when true, unselecting the node also removes the temporary move-base
    /// node.
    /// </summary>
    bool nodeIsMoveBaseNode;

    /// <summary>
    /// moveId is only meaningful in SelectMoveWhenBigMapOpens, and nodeCell only in
    /// SelectNodeWhenLoads.
    /// </summary>
    int moveId;
    Point nodeCell;

    public TouchOnBigMap()
    {
    }

    private void Start()
    {
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onBigmapWasLoaded;
    }


    override public bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        return false;
    }
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {

        // Dragging the map stops the camera from following the selected or pending move.
        if (status == State.MovementSelected || status == State.SelectMoveWhenBigMapOpens)
        {
            Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
        }
        return false;
    }
    override public bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // A release that ends a drag is not treated as a tap.
        bool isMoving = (Singleton<TouchController>.Instance.getState() == TouchController.TouchState.MOVING);
        if (isMoving)
        {
            return false;
        }
        Vector2 worldPos = Camera.main.ScreenToWorldPoint(touch[0].position);
        // When a movement and a node overlap, the movement is chosen.
        MovableItem moveItem = Singleton<BigMap>.Instance.getMovementAt(worldPos);
        if (moveItem != null)
        {
            switch (status)
            {
                case State.MovementSelected:
                    // Tapping the move that is already selected only centres the camera on it
                    // again.
                    if (moveItem.getID() == entity.getID())
                    {
                        Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(moveItem.transform, 0.2f);
                        return false;
                    }
                    unselectMove();
                    break;
                case State.NodeSelected:
                case State.SelectNodeWhenLoads:
                    removeNodeSelection(nodeCell);
                    break;
            }
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(moveItem.transform, 0.2f);
            selectMove(moveItem);
            status = State.MovementSelected;
        }
        else
        {
            // The tap position is turned into a cell on the big-map grid.
            Point cell = worldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
            BigMapGraphNode graphNode = Singleton<BigMap>.Instance.getGraph().getNode(cell);
            if (graphNode != null)
            {
                switch (status)
                {
                    case State.MovementSelected:
                        unselectMove();
                        break;
                    case State.NodeSelected:
                        BigMapGraphNode nodeSelected = (BigMapGraphNode)entity;
                        // Tapping the node that is already selected changes nothing.
                        if (graphNode.getNodeID() == nodeSelected.getNodeID())
                        {
                            return false;
                        }
                        unselectNode();
                        break;
                    case State.SelectNodeWhenLoads:
                        removeNodeSelection(nodeCell);
                        break;
                }
                selectNode(graphNode);
                status = State.NodeSelected;

            }
            else
            {
                switch (status)
                {
                    case State.NoSelection:
                        // The cell is turned into an index on the sector grid, so that its
                        // sector's loaded state can be checked.
                        Point cSectorgs = cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
                        int sectorInd = cSectorgs.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
                        bool areCellsLoaded = Singleton<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(new int[] { sectorInd });
                        if (areCellsLoaded)
                        {
                            // Only with nothing selected, and only on a cell with no node info, is
                            // a temporary move-base node created and selected.
                            if (Singleton<BigMap>.Instance.getGraph().getNodeInfo(cell) == null)
                            {
                                BigMapGraphNode node = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().createMoveBaseSelectionNode(worldPos);
                                selectNode(node);
                                status = State.NodeSelected;
                            }
                        }
                        else
                        {
                            Debug.Log(cell + "  sector not loaded");
                        }
                        break;
                    case State.MovementSelected:
                        unselectMove();
                        // With a selection, a tap on empty ground only clears it.
                        status = State.NoSelection;
                        break;
                    case State.NodeSelected:
                        unselectNode();
                        status = State.NoSelection;
                        break;
                    case State.SelectNodeWhenLoads:
                        removeNodeSelection(nodeCell);
                        break;
                }
            }
        }
        return false;
    }
    void unselectAll()
    {
        // The status is left as it was; callers set the new status after this.
        switch (status)
        {
            case State.MovementSelected:
                unselectMove();
                break;
            case State.NodeSelected:
                unselectNode();
                break;
        }
    }
    void selectMove(MovableItem moveItem)
    {
        entity = moveItem;
        moveItem.setSelected(true);
    }
    void unselectMove()
    {
        // The cast assumes the status is MovementSelected.
        MovableItem moveItem = (MovableItem)entity;
        moveItem.setSelected(false);
    }
    void selectNode(BigMapGraphNode node)
    {
        entity = node;
        node.setSelected(true);
        // Marks whether this is the move-base node, so that unselectNode can remove it later.
        nodeIsMoveBaseNode = node.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE;
    }
    void unselectNode()
    {
        BigMapGraphNode node = (BigMapGraphNode)entity;
        node.setSelected(false);
        if (nodeIsMoveBaseNode)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().removeMoveBaseNode();
        }
    }

    void onBigmapWasLoaded()
    {
        if (status == State.SelectMoveWhenBigMapOpens)
        {
            IList<MovableItem> moves = Singleton<BigMap>.Instance.getMoveController().getMoves();
            int count = moves.Count;
            // Searches from the end for the pending move id; if none matches, the selection stays
            // pending.
            while (count-- > 0)
            {
                if (moves[count].getID() == moveId)
                {
                    selectMove(moves[count]);
                    status = State.MovementSelected;
                    break;
                }
            }
        }
    }
    public void onBigmapClosses()
    {
        unselectAll();
        status = State.NoSelection;
    }
    public void mayISelect(BigMapGraphNode node)
    {
		// Called when a node becomes available; it is selected only if its cell matches the
		// pending cell.
		if (status == State.SelectNodeWhenLoads && nodeCell == node.getBigMapNodeInfo().cell)
        {
            selectNode(node);
            status = State.NodeSelected;
        }
    }

    public void removeMoveSelection(int moveId)
    {
        // A move is dropped only if the id matches the selected move or the pending one.
        if (status == State.MovementSelected)
        {
            if (entity.getID() == moveId)
            {
                unselectMove();
                entity = null;
                status = State.NoSelection;
            }
        }
        else if (status == State.SelectMoveWhenBigMapOpens)
        {
            if (moveId == this.moveId)
            {
                status = State.NoSelection;
            }
        }
    }
    public void selectNodeWhenLoads(Point cell)
    {
        unselectAll();
        nodeCell = cell;
        status = State.SelectNodeWhenLoads;

    }
    public void removeNodeSelection(Point cell)
    {
        if (status == State.NodeSelected)
        {
            unselectNode();
            status = State.NoSelection;
        }
        else if (status == State.SelectNodeWhenLoads)
        {
            if (nodeCell == cell)
            {
                // The pending cell is reset to (-1,-1) so that it matches no real cell.
                nodeCell.x = -1;
                nodeCell.y = -1;
                status = State.NoSelection;
            }
        }
    }
    public void selectMoveWhenBigmapOpen(int moveId)
    {
        unselectAll();
        this.moveId = moveId;
        status = State.SelectMoveWhenBigMapOpens;

    }
    public void selectMoveNow(MovableItem moveItem)
    {
        // Asking for the move that is already selected returns early, so it is not unselected and
        // selected again.
        if (status == State.MovementSelected)
        {
            if (entity.getID() == moveItem.getID())
            {
                return;
            }
        }
        unselectAll();
        selectMove(moveItem);
        status = State.MovementSelected;
    }
    public void selectNodeNow(BigMapGraphNode node)
    {
        if (status == State.NodeSelected)
        {
            BigMapGraphNode nodeSelected = (BigMapGraphNode)entity;
            if (nodeSelected.getNodeID() == node.getNodeID())
            {
                return;
            }
        }
        unselectAll();
        selectNode(node);
        status = State.NodeSelected;
    }
    public void replaceMoveId(int oldMoveId, int newMoveId)
    {
		// Only the pending id is swapped, whatever the current status.
		if (oldMoveId == this.moveId)
        {
			this.moveId = newMoveId;
        }
    }
    public void selectNodeAt(Point cell)
    {
        // Nodes already in the graph are selected at once; other cells become a pending selection
        // until their node loads.
        if (Singleton<BigMap>.Instance.getGraph().isRepresented(cell))
        {
            BigMapGraphNode node = Singleton<BigMap>.Instance.getGraph().getNode(cell);
            selectNodeNow(node);
        }
        else
        {
            selectNodeWhenLoads(cell);
        }
    }
    private void OnDestroy()
    {
        // The handler is left subscribed while the application quits or the game reloads.
        if (GameApplication.quitting || GarnoVik.Loading.StartGameFlow.reLoading)
        {
            return;
        }
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onBigmapWasLoaded;
    }
	public BaseGameEntity getEntitySelected()
	{
		return entity;
	}
}
