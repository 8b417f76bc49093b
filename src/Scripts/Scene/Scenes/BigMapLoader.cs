// Opens the world map over the (cached, hidden) battle map.
public class BigMapLoader : SceneLoader
{
    public BigMapLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
    }

    public override void load()
    {
        sceneManager.onMapSceneStartLoading(scene);
        closeCurScene();
        setBattleMapVisible(false);
        prepareGUIFor(scene.getOpenMode());
        sceneManager.setCurScene(scene);

        BigMap bigMap = Singleton<BigMap>.Instance;
        bigMap.transform.GetChild(0).gameObject.SetActive(true);
        bigMap.onOpen();

        sceneManager.onMapSceneWasLoaded();
    }
}
