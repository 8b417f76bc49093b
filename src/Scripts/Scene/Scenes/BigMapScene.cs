// The world map; it remembers the map it was opened from (SceneManager.getCommingFromMapID).
public class BigMapScene : IScene
{
    private string comingFromID;

    public BigMapScene(IScene comingFrom)
    {
        comingFromID = comingFrom != null ? comingFrom.getPlayerID() : string.Empty;
    }

    public TID getTID()
    {
        return TID.TID_SCENE_BIGMAP;
    }

    public EScene getOpenMode()
    {
        return EScene.BigMap;
    }

    public string getPlayerID()
    {
        return comingFromID;
    }
}
