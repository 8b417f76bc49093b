// Game class (pathfinding): a graph of nodes indexed 0..n-1 with adjacency lists of edges (directed or not).
using System.Collections.Generic;

public class SparseGraph<N, E> where N : GraphNode where E : GraphEdge
{
    /// <summary>
    /// A node's index is its position in this list, and its edge list sits at the same position in
    /// edges.
    /// </summary>
    private List<N> nodes = new List<N>();
    private List<LinkedList<E>> edges = new List<LinkedList<E>>();
    private bool digraph;
    /// <summary>
    /// Equals the node count after each append; replacing a node leaves it unchanged.
    /// </summary>
    private int nextNodeIndex;

    public SparseGraph(bool digraph)
    {
        this.digraph = digraph;
    }

    public bool isDigraph()
    {
        return digraph;
    }

    public int getNextFreeNodeIndex()
    {
        return nextNodeIndex;
    }

    /// <summary>
    /// An index below the count replaces the node in that slot and keeps its edges. Any higher
    /// index appends: with 3 nodes, a node whose index is 7 is stored at 3 and 3 is returned, while
    /// the node's own index is not changed here.
    /// </summary>
    public int addNode(N node)
    {
        if (node.getIndex() < nodes.Count)
        {
            nodes[node.getIndex()] = node;
            return node.getIndex();
        }
        nodes.Add(node);
        edges.Add(new LinkedList<E>());
        nextNodeIndex = nodes.Count;
        return nextNodeIndex - 1;
    }

    public void addEdge(E edge)
    {
        // Edges with an endpoint that is not a node, or that repeat an existing from→to pair, are
        // ignored.
        if (!isValidIndex(edge.getFrom()) || !isValidIndex(edge.getTo()) || isEdgePresent(edge.getFrom(), edge.getTo()))
        {
            return;
        }
        edges[edge.getFrom()].AddLast(edge);
        if (!digraph && !isEdgePresent(edge.getTo(), edge.getFrom()))
        {
            // In an undirected graph the reverse edge gets the same cost. E must have a
            // constructor taking (int, int, double).
            E back = (E)System.Activator.CreateInstance(typeof(E), edge.getTo(), edge.getFrom(), edge.getCost());
            edges[edge.getTo()].AddLast(back);
        }
    }

    /// <summary>
    /// Returns false for an invalid from; to is only compared against existing edges.
    /// </summary>
    public bool isEdgePresent(int from, int to)
    {
        if (!isValidIndex(from))
        {
            return false;
        }
        foreach (E e in edges[from])
        {
            if (e.getTo() == to)
            {
                return true;
            }
        }
        return false;
    }

    public N getNode(int index)
    {
        return isValidIndex(index) ? nodes[index] : null;
    }

    public IList<N> getNodes()
    {
        // The list itself, not a copy.
        return nodes;
    }

    public int getNumNodes()
    {
        return nodes.Count;
    }

    public LinkedList<E> getEdgesFrom(int index)
    {
        // Unlike getNode, an out-of-range index throws here and in getNeighbours.
        return edges[index];
    }

    public IList<N> getNeighbours(int index)
    {
        IList<N> result = new List<N>();
        foreach (E e in edges[index])
        {
            result.Add(nodes[e.getTo()]);
        }
        return result;
    }

    /// <summary>
    /// Scans every node's edge list, so the cost grows with the total number of edges.
    /// </summary>
    public IList<N> getNodesTo(int index)
    {
        IList<N> result = new List<N>();
        for (int i = 0; i < edges.Count; i++)
        {
            if (isEdgePresent(i, index))
            {
                result.Add(nodes[i]);
            }
        }
        return result;
    }

    public int numEdgesTo(int index)
    {
        // Each source node is counted once, since addEdge rejects repeated pairs.
        return getNodesTo(index).Count;
    }

    private bool isValidIndex(int index)
    {
        return index >= 0 && index < nodes.Count;
    }
}
