// Game class (pathfinding): a navigation edge that also says how it is crossed (walking, or creeping/jumping over a wall).
public class NavGraphEdge : GraphEdge
{
    public enum Flags
    {
        normal = 0,
        creep = 1
    }

    protected Flags flags;

    public NavGraphEdge(int from, int to, double cost, Flags flags) : base(from, to, cost)
    {
        this.flags = flags;
    }

    public Flags getFlags()
    {
        return flags;
    }
}
