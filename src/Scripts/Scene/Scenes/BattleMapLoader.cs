// Opens a battle map: waits for its game state (requested by BattleMapRefresh), rebuilds the map unless cached, then its GUI.
// A state that did not come (the request failed) leaves the map as it is: the player goes home and the message shows.
// A replay's map is played out: it is not kept as cached, so that a replay played again is loaded afresh.
using System.Collections;
using UnityEngine;

public class BattleMapLoader : SceneLoader
{
    public BattleMapLoader(SceneManager sceneManager, IScene scene) : base(sceneManager, scene)
    {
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
        if (!cached && !refresh.reqSucceeded())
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
            sceneManager.setBattleMapSceneCached(scene.getOpenMode() == EScene.Replay ? null : scene);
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
