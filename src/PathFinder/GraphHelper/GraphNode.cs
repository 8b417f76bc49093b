// Game class (pathfinding): a node of a SparseGraph, known by its index.
public class GraphNode
{
    public const int INVALID_INDEX = -1;

    protected int index;

    public GraphNode(int index)
    {
        this.index = index;
    }

    public int getIndex()
    {
        return index;
    }

    public void setIndex(int index)
    {
        this.index = index;
    }
}
