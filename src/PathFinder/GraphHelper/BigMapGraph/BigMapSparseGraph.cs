// Game class (big map): the world map's nodes (infos by id, by cell and by sector) and the views of those shown on screen.
using System.Collections.Generic;

public class BigMapSparseGraph
{
    /// <summary>
    /// Builds the on-screen view of an info and takes views back through recycle.
    /// </summary>
    private BigMapNodeFactory factory;
    /// <summary>
    /// infosById and infosByCell hold the same infos; addNodeInfo keeps each ID and each cell
    /// pointing to a single info.
    /// </summary>
    private Dictionary<string, BigMapNodeInfo> infosById = new Dictionary<string, BigMapNodeInfo>();
    private Dictionary<Point, BigMapNodeInfo> infosByCell = new Dictionary<Point, BigMapNodeInfo>();
    /// <summary>
    /// The infos of each sector, filed under the sector index they were added with.
    /// </summary>
    private Dictionary<int, List<BigMapNodeInfo>> infosBySector = new Dictionary<int, List<BigMapNodeInfo>>();
    /// <summary>
    /// Views only exist for cells shown on screen; these maps are separate from the infos.
    /// </summary>
    private Dictionary<Point, BigMapGraphNode> nodesByCell = new Dictionary<Point, BigMapGraphNode>();

    public BigMapSparseGraph(BigMapNodeFactory factory)
    {
        this.factory = factory;
    }

    /// <summary>
    /// Converts the cell from big-map grid space to sector grid space, then flattens that sector
    /// cell into one index.
    /// </summary>
    private static int sectorOf(Point cell)
    {
        Point sector = GridExtensions.gridSpaceToGridSpace(cell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        return GridExtensions.cellToIndx(sector, Constants.BIG_MAP_SECTOR_GRID_SPACE);
    }

    public void addNodeInfo(BigMapNodeInfo info)
    {
        addNodeInfo(info, sectorOf(info.cell));
    }

    /// <summary>
    /// Any other info already at this cell or under this ID is forgotten first, in every map, so
    /// the new info is the only one found by either key. For example, with A ("x" at 2,3) stored,
    /// adding B ("y" at 2,3) removes A, then files B. Views in nodesByCell are not touched.
    /// </summary>
    private void addNodeInfo(BigMapNodeInfo info, int sector)
    {
        BigMapNodeInfo old;
        if (infosByCell.TryGetValue(info.cell, out old) && old != info)
        {
            forgetInfo(old);
        }
        if (infosById.TryGetValue(info.ID, out old) && old != info)
        {
            forgetInfo(old);
        }
        infosById[info.ID] = info;
        infosByCell[info.cell] = info;
        List<BigMapNodeInfo> inSector;
        if (!infosBySector.TryGetValue(sector, out inSector))
        {
            inSector = new List<BigMapNodeInfo>();
            infosBySector[sector] = inSector;
        }
        // Adding the same info again does not duplicate it in its sector list.
        if (!inSector.Contains(info))
        {
            inSector.Add(info);
        }
    }

    /// <summary>
    /// Files the first count entries under sectorId as given, without computing it from their
    /// cells; null entries are skipped, and count must not exceed the array length.
    /// </summary>
    public void addNodeInfosBatch(BigMapNodeInfo[] infos, int sectorId, int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (infos[i] != null)
            {
                addNodeInfo(infos[i], sectorId);
            }
        }
    }

    /// <summary>
    /// Removes a key only while it still maps to this info, so a newer info under the same ID or
    /// cell survives. The info's sector isn't stored, so every sector list is searched.
    /// </summary>
    private void forgetInfo(BigMapNodeInfo info)
    {
        BigMapNodeInfo stored;
        if (infosById.TryGetValue(info.ID, out stored) && stored == info)
        {
            infosById.Remove(info.ID);
        }
        if (infosByCell.TryGetValue(info.cell, out stored) && stored == info)
        {
            infosByCell.Remove(info.cell);
        }
        foreach (List<BigMapNodeInfo> inSector in infosBySector.Values)
        {
            inSector.Remove(info);
        }
    }

    public BigMapNodeInfo getNodeInfo(Point cell)
    {
        BigMapNodeInfo info;
        return infosByCell.TryGetValue(cell, out info) ? info : null;
    }

    public BigMapNodeInfo getNodeInfo(string id)
    {
        BigMapNodeInfo info;
        return id != null && infosById.TryGetValue(id, out info) ? info : null;
    }

    public IList<BigMapNodeInfo> getNodesInfos()
    {
        // A copy, so callers can change the graph while they walk it.
        return new List<BigMapNodeInfo>(infosById.Values);
    }

    public bool isRepresented(Point cell)
    {
        return nodesByCell.ContainsKey(cell);
    }

    public BigMapGraphNode getNode(Point cell)
    {
        BigMapGraphNode node;
        return nodesByCell.TryGetValue(cell, out node) ? node : null;
    }

    public BigMapGraphNode getNode(string id)
    {
        BigMapNodeInfo info = getNodeInfo(id);
        return info != null ? getNode(info.cell) : null;
    }

    // Shows the node standing at cell (returns the view already shown, or null when no node is there).
    public BigMapGraphNode createRepresentation(Point cell)
    {
        BigMapGraphNode node = getNode(cell);
        if (node != null)
        {
            return node;
        }
        BigMapNodeInfo info = getNodeInfo(cell);
        if (info == null)
        {
            return null;
        }
        node = factory.createBigMapNode(info);
        // Until removeRepresentation, later calls for this cell return this view instead of asking
        // the factory again.
        nodesByCell[cell] = node;
        return node;
    }

    /// <summary>
    /// Takes the view out of the map before giving it back to the factory; the info stays, and a
    /// cell with no view is ignored.
    /// </summary>
    public void removeRepresentation(Point cell)
    {
        BigMapGraphNode node;
        if (nodesByCell.TryGetValue(cell, out node))
        {
            nodesByCell.Remove(cell);
            factory.recycle(node);
        }
    }

    // Hides the node's view; destroyNode also forgets the node itself.
    public void removeRepresentationOrDestroyNode(string id, bool destroyNode = false)
    {
        // An unknown or null id does nothing.
        BigMapNodeInfo info = getNodeInfo(id);
        if (info == null)
        {
            return;
        }
        removeRepresentation(info.cell);
        if (destroyNode)
        {
            forgetInfo(info);
        }
    }

    public bool updateNodeByCell(Point cell, BigMapNodeInfo newInfo)
    {
        return updateNode(getNodeInfo(cell), newInfo);
    }

    public bool updateNodeById(string id, BigMapNodeInfo newInfo)
    {
        return updateNode(getNodeInfo(id), newInfo);
    }

    /// <summary>
    /// Returns false when there is no old info. The old info is refiled under the new one's ID,
    /// cell and sector unless the same object is passed. Any view at the old cell is moved to the
    /// new cell and given the new info.
    /// </summary>
    private bool updateNode(BigMapNodeInfo old, BigMapNodeInfo newInfo)
    {
        if (old == null)
        {
            return false;
        }
        BigMapGraphNode node = getNode(old.cell);
        if (old != newInfo)
        {
            int sector = sectorOf(newInfo.cell);
            forgetInfo(old);
            addNodeInfo(newInfo, sector);
        }
        if (node != null)
        {
            if (old.cell != newInfo.cell)
            {
                nodesByCell.Remove(old.cell);
                nodesByCell[newInfo.cell] = node;
            }
            node.updateNode(newInfo);
        }
        return true;
    }

    /// <summary>
    /// Only the ID key and the info's ID change; the cell and sector entries hold the same object.
    /// Equal IDs or an unknown oldId do nothing, and any entry already under newId is overwritten.
    /// </summary>
    public void replaceNodeID(string oldId, string newId)
    {
        BigMapNodeInfo info;
        if (oldId != newId && infosById.TryGetValue(oldId, out info))
        {
            infosById.Remove(oldId);
            info.ID = newId;
            infosById[newId] = info;
        }
    }

    public void recycleNodesInCellIDs(IList<int> sectorIds)
    {
        for (int i = 0; i < sectorIds.Count; i++)
        {
            List<BigMapNodeInfo> inSector;
            if (!infosBySector.TryGetValue(sectorIds[i], out inSector))
            {
                continue;
            }
            // The list leaves infosBySector before the loop, so forgetInfo, which removes the info
            // from every list still there, doesn't change inSector while it is walked. Unknown
            // sector ids are skipped.
            infosBySector.Remove(sectorIds[i]);
            for (int j = 0; j < inSector.Count; j++)
            {
                removeRepresentation(inSector[j].cell);
                forgetInfo(inSector[j]);
            }
        }
    }

    public void clearAll()
    {
        // Recycles every view from a copy of the values, then empties all four maps.
        foreach (BigMapGraphNode node in new List<BigMapGraphNode>(nodesByCell.Values))
        {
            factory.recycle(node);
        }
        nodesByCell.Clear();
        infosById.Clear();
        infosByCell.Clear();
        infosBySector.Clear();
    }
}
