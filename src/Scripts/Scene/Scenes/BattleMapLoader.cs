// Opens a battle map: waits for its game state (requested by BattleMapRefresh), rebuilds the map unless cached, then its GUI.
// A state that did not come (the request failed) leaves the map as it is: the player goes home and the message shows.
using System.Collections;
using UnityEngine;

public class BattleMapLoader : SceneLoader
{
    private bool arrived;

    public BattleMapLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
        Singleton<BattleMap>.Instance.getBattleMapRefresh().OnReqArrived += onReqArrived;
    }

    // BattleMapRefresh raises it only for a request that succeeded.
    private void onReqArrived(SimpleJSON.JSONNode gameState)
    {
        arrived = true;
    }

    // Shown once home, as loading a map clears the messages.
    private void onBackHome(IScene home)
    {
        sceneManager.OnPostLoadingScene -= onBackHome;
        Singleton<BothGUIManager>.Instance.showMessage(TID.TID_NOTIFICATION_USER_NOT_FOUND_TITLE_TEXT, Color.red);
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
        refresh.OnReqArrived -= onReqArrived;
        if (!cached && !arrived)
        {
            sceneManager.OnPostLoadingScene += onBackHome;
            sceneManager.loadMainPlayerGameState();
            yield break;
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
