// Game class (big map): a map entity that is a node of the world map graph (the BigMapGraphNode views derive from it).
public class GraphNodeEntity : MapGameEntity
{
    protected BigMap world;

    public void init(BigMap world, float boundingRadius, int id)
    {
        this.world = world;
        setBoundingRadius(boundingRadius);
        init(id);
    }

    public BigMap getWorld()
    {
        return world;
    }
}
