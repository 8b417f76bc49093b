// Opens the world map over the (cached, hidden) battle map.
public class BigMapLoader : SceneLoader
{
    private SimpleJSON.JSONNode cellsArrived;

    public BigMapLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
        Singleton<BigMap>.Instance.getBigMapRefresh().OnReqArrived += onCellsArrived;
    }

    // The world-map sectors the server sent while the clouds closed; BigMapRefresh keeps them for the loader.
    private void onCellsArrived(SimpleJSON.JSONNode cells)
    {
        cellsArrived = cells;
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
        bigMap.getBigMapRefresh().OnReqArrived -= onCellsArrived;
        if (cellsArrived != null)
        {
            bigMap.getBigMapRefresh().prepareReq(cellsArrived);
        }

        sceneManager.onMapSceneWasLoaded();
    }
}
