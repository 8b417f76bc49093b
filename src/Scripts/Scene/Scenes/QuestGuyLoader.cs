// Opens the quest-guy scene of a world-map node.
public class QuestGuyLoader : SceneLoader
{
    public QuestGuyLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
    }

    public override void load()
    {
        closeCurScene();
        setBattleMapVisible(false);
        prepareGUIFor(scene.getOpenMode());
        sceneManager.setCurScene(scene);
        sceneManager.loadQuestGuyScene(sceneManager.onQuestGuySceneWasLoaded);
    }
}
