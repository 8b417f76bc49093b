// Game class (pathfinding): one step of a planned path, from a world position to the next, and how to cross it.
using UnityEngine;

public class PathEdge
{
    public Vector2 source;
    public Vector2 destination;
    public Point destinationCell;
    private NavGraphEdge.Flags behavior;

    public PathEdge(Vector2 source, Vector2 destination, Point destinationCell, NavGraphEdge.Flags behavior)
    {
        this.source = source;
        this.destination = destination;
        this.destinationCell = destinationCell;
        this.behavior = behavior;
    }

    public NavGraphEdge.Flags getBehavior()
    {
        return behavior;
    }
}
