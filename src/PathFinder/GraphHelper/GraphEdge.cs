// Game class (pathfinding): a directed, weighted edge between two node indexes of a SparseGraph.
public class GraphEdge
{
    protected int from;
    protected int to;
    protected double cost;

    public GraphEdge(int from, int to, double cost)
    {
        this.from = from;
        this.to = to;
        this.cost = cost;
    }

    public GraphEdge(int from, int to) : this(from, to, 1.0)
    {
    }

    public int getFrom()
    {
        return from;
    }

    public int getTo()
    {
        return to;
    }

    public double getCost()
    {
        return cost;
    }
}
