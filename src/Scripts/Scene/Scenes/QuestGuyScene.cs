// The quest-guy scene of a world-map node; it is visited like a scout (GUISceneActivation).
public class QuestGuyScene : IScene
{
    private string nodeID;

    public QuestGuyScene(string nodeID)
    {
        this.nodeID = nodeID;
    }

    public TID getTID()
    {
        return TID.TID_SCENE_QUEST_GUY;
    }

    public EScene getOpenMode()
    {
        return EScene.Scout;
    }

    public string getPlayerID()
    {
        return nodeID;
    }
}
