// The battle map showing the game state of a player (or node, or replay) in one open mode.
public class BattleMapScene : IScene
{
    private string playerID;
    private EScene openMode;

    public BattleMapScene(string playerID, EScene openMode)
    {
        this.playerID = playerID;
        this.openMode = openMode;
    }

    public TID getTID()
    {
        return TID.TID_SCENE_BATTLEMAP;
    }

    public EScene getOpenMode()
    {
        return openMode;
    }

    public string getPlayerID()
    {
        return playerID;
    }
}
