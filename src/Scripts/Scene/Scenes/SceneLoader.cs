// Loads a scene once ScenesTransition has closed the clouds; the shared steps of closing the current scene.
using UnityEngine;

public abstract class SceneLoader
{
    protected SceneManager sceneManager;
    protected IScene scene;

    protected SceneLoader(SceneManager sceneManager, IScene scene)
    {
        this.sceneManager = sceneManager;
        this.scene = scene;
    }

    public abstract void load();

    protected void closeCurScene()
    {
        IScene curScene = sceneManager.getCurScene();
        if (curScene == null)
        {
            return;
        }
        if (curScene.getTID() == TID.TID_SCENE_BIGMAP)
        {
            BigMap bigMap = Singleton<BigMap>.Instance;
            bigMap.onClose();
            bigMap.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if (curScene.getTID() == TID.TID_SCENE_QUEST_GUY)
        {
            unloadScene(SceneManager.QuestGuyScene);
        }
    }

    protected void setBattleMapVisible(bool visible)
    {
        if (sceneManager.battleMapScene != null)
        {
            sceneManager.battleMapScene.SetActive(visible);
        }
    }

    // The village GUI stays for every mode but attack and replay, which load their own GUI scene.
    protected void prepareGUIFor(EScene openMode)
    {
        unloadScene(SceneManager.AttackScene);
        unloadScene(SceneManager.ReplayScene);
        if (sceneManager.villageScene != null)
        {
            sceneManager.villageScene.SetActive(openMode != EScene.Attack && openMode != EScene.Replay);
        }
    }

    protected static void unloadScene(string sceneName)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            UnityEngine.SceneManagement.SceneManager.UnloadScene(sceneName);
        }
    }
}
