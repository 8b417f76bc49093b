/*
 * Debug component that, on Start, gives loadtestMap to the global time planner, and loadtestMap
 * loads battle map scene "18" in attack mode. It also holds a helper that loads the big map and a
 * scene-loaded handler that unsubscribes itself.
 */
using UnityEngine;
using Debug2 = CoreLog.Debug2;

public class DebugChooseMethodAndMap : MonoBehaviour {

	public KeyCode mapKey;



	void Start () {
    // AdminID.getNextValidID gives this planner entry its own id, and loadtestMap is reached only
    // through the Battle and InvokeTimeFinish wrappers.
    SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(loadtestMap)), 1f);

  }

  void loadtestMap() {

    Singleton<SceneManager>.Instance.loadScene(new BattleMapScene("18", EScene.Attack));




  }

  private bool changed;
  public bool bChangeScene = true;


  void changeScene() {


    if (!changed) {
      changed = true;
    }

    if (Singleton<SceneManager>.Instance.isVillage()) {


    }
    else if (Singleton<SceneManager>.Instance.isAttack()) {
    }


  }

  void onSceneWasLoaded() {
    // The handler removes itself from OnBattleMapSceneWasLoaded, so it runs at most once per
    // subscription.
    Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onSceneWasLoaded;
  }



  void goBigMap() {
    Singleton<SceneManager>.Instance.loadBigMapScene();
  }







}
