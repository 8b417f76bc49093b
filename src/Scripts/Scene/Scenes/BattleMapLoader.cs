// Opens a battle map: waits for its game state (requested by BattleMapRefresh), rebuilds the map unless cached, then its GUI.
using System.Collections;

public class BattleMapLoader : SceneLoader
{
    public BattleMapLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
    }

    public override void load()
    {
        sceneManager.StartCoroutine(loadCo());
    }

    private IEnumerator loadCo()
    {
        bool cached = sceneManager.isBattleMapSceneCached(scene)
            && sceneManager.isBattleMapSceneCachedOpenMode(scene.getOpenMode());
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        BattleMapRefresh refresh = battleMap.getBattleMapRefresh();

        while (!cached && !refresh.reqArrived())
        {
            yield return null;
        }

        sceneManager.onBattleMapSceneStartLoading(scene);
        closeCurScene();
        sceneManager.setCurScene(scene);
        setBattleMapVisible(true);

        if (!cached)
        {
            battleMap.onGameClose();
            battleMap.enabled = true;
            battleMap.onGameOpen();
            refresh.loadBattleMapSync();
            sceneManager.setBattleMapSceneCached(scene);
        }

        EScene openMode = scene.getOpenMode();
        prepareGUIFor(openMode);
        if (openMode == EScene.Attack)
        {
            sceneManager.loadAttackGUI();
        }
        else if (openMode == EScene.Replay)
        {
            sceneManager.loadReplayGUI();
        }
        else
        {
            sceneManager.onBattleMapSceneWasLoaded();
        }
    }
}
