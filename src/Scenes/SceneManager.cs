/*
 * A Unity singleton that holds the current scene descriptor and drives scene switches. loadScene
 * sets the loading flag, disables the event system and touch input, and fires OnPreLoadingScene.
 * It then picks a loader by the scene's TID and hands it to ScenesTransition together with this
 * manager. Completion arrives through the public onXxxWasLoaded methods, which fire their own
 * event, re-enable input, clear the loading flag and fire OnPostLoadingScene with curScene. GUI
 * overlays load additively in a coroutine that runs its callback one frame later. The
 * isVillage-style queries read the open mode or TID of curScene.
 */
using System.Collections;
using UnityEngine;
using System;


public class SceneManager : Singleton<SceneManager>
{
	/// <summary>
	/// Scene names passed to Application.LoadLevelAdditive; each must match a scene in the build
	/// settings.
	/// </summary>
	public const string LoadingScene = "LoadingScene";
	public const string PostDebugScene = "PostDebugScene";
	public const string PreDebugScene= "PreDebugScene";
	public const string BattleMapScene = "BattleMapScene";
	public const string BigMapScene = "BigMapScene";
	public const string QuestGuyScene = "QuestGuyScene";
	public const string StartScene = "StartScene";
	public const string TutorialScene = "TutorialScene";
	public const string VillageScene = "VillageScene";
	public const string ReplayScene = "ReplayScene";
	public const string AttackScene = "AttackScene";
	public const string ZLogoScene = "Z.LogoScene";

	public delegate void PrePosLoading( IScene newScene);
	public delegate void Loading( IScene oldScene, IScene newScene);
	public delegate void Loaded();
	
	private bool bLoadingScene;
	private IScene loadingScene;
	private IScene curScene;
	/// <summary>
	/// Holds one battle map scene descriptor that callers compare against by player ID or open
	/// mode.
	/// </summary>
	private IScene battleMapSceneCached;	
    public GameObject bigMapScene;
    public GameObject villageScene;
    public GameObject battleMapScene;
    
	/// <summary>
	/// Stays true until a battle map load completes. While it is true, loadMainPlayerGameState
	/// sends an empty player ID.
	/// </summary>
	private bool loadingForTheFirstTime;
	private bool startingTheGame;

	private ScenesTransition transition;

	void Awake ()
	{
		reset ();
	}

	public void reset(bool bigmapvisible = true)
	{
		loadingForTheFirstTime = true;
		// Starts with a village descriptor, so isVillage and similar queries answer before the
		// first load. Finds SceneTransition by name, so that object must exist when Awake runs.
		curScene=new BattleMapScene("1", EScene.Village);
		transition = GameObject.Find("SceneTransition").GetComponent<ScenesTransition>();
		startingTheGame = true;
		battleMapSceneCached = null;
	}
	
	public void loadMainPlayerGameState()
	{
		string playerID = string.Empty;
		
		Singleton<BigMap>.Instance.setLastVisitedNodeInfo(null);
		
		// The first load passes an empty player ID; later loads use the main player's stored ID.
		if( loadingForTheFirstTime == false )
		{
			 playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();		    
		}

		loadScene(new BattleMapScene( playerID, EScene.Village ) );
	}
	
	public void loadVillageGUI(System.Action onFinishLoadVillageGUI)
	{
		StartCoroutine(loadSceneCo(SceneManager.VillageScene, onFinishLoadVillageGUI));
	}

	public void loadAttackGUI()
	{
		StartCoroutine(loadSceneCo(SceneManager.AttackScene, onBattleMapSceneWasLoaded));
	}

	public void loadReplayGUI()
	{
		StartCoroutine(loadSceneCo(SceneManager.ReplayScene, onBattleMapSceneWasLoaded));
	}

	public void loadQuestGuyScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo(SceneManager.QuestGuyScene, onFinish));
	}

	public void loadStartScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo(SceneManager.StartScene, onFinish));
	}

	public void loadLoadingScene(System.Action onFinish)
	{
		StartCoroutine(loadSceneCo("Z.LoadingScene", onFinish));
	}
	
	private IEnumerator loadSceneCo(string sceneName, System.Action onFinish)
	{
		Application.LoadLevelAdditive(sceneName);

		// LoadLevelAdditive finishes at the end of the frame, so the callback waits one frame
		// before the new scene's objects can be used.
		yield return 0; 

		if(onFinish != null)
			onFinish();
	}



	public void loadScene(IScene scene)
	{

		// The flag and the target are set before the pre-load event fires, so its listeners can
		// query isLoadingScene and getLoadingScene.
		bLoadingScene = true;			
		loadingScene = scene;		
		
		// Input stays off for the whole transition and comes back only in the onXxxWasLoaded
		// handlers.
		setEventSysActive(false);
		if (OnPreLoadingScene != null) 
		{
			OnPreLoadingScene( scene );
		}


		switch (scene.getTID())
		{
			case TID.TID_SCENE_BATTLEMAP:
				loadBattleMapScene(scene);
				break;
			case TID.TID_SCENE_BIGMAP:
				loadBigMapScene(scene);
				break;
			case TID.TID_SCENE_QUEST_GUY:
				loadQuestGuyScene( scene );
				break;
		}



	}
    

    private void loadBattleMapScene(IScene scene)
    {
    	// The transition gets the current and target descriptors; curScene itself is not changed
    	// here.
    	transition.playTransition(curScene, scene, new BattleMapLoader(this, scene));
    }


    private void loadBigMapScene(IScene scene)
    {

    	transition.playTransition(curScene, scene, new BigMapLoader(this, scene));
    }
    
  
    private void loadQuestGuyScene(IScene scene)
    {
    	transition.playTransition(curScene, scene, new QuestGuyLoader(this, scene));
    }
    
    public event PrePosLoading OnPreLoadingScene;
    public event PrePosLoading OnPostLoadingScene;
	public event Loading OnBattleMapSceneStartLoading;
	public event Loading OnMapSceneStartLoading;
	public event Loaded OnMapSceneWasLoaded;
	public event Loaded OnBattleMapSceneWasLoaded;
	public event Loaded OnQuestGuySceneWasLoaded;
	public event Loaded OnStartSceneWasLoaded;

	



	/// <summary>
	/// OnMapSceneWasLoaded fires while the loading flag is still set; OnPostLoadingScene fires
	/// after it is cleared.
	/// </summary>
	public void onMapSceneWasLoaded()
	{
		if(OnMapSceneWasLoaded != null)
			OnMapSceneWasLoaded();

		setEventSysActive(true);
		
		bLoadingScene = false;
		if(OnPostLoadingScene != null)
			OnPostLoadingScene( curScene );
		
	}

	public void onMapSceneStartLoading(IScene newScene)
	{
		if(OnMapSceneStartLoading != null)
			OnMapSceneStartLoading(curScene, newScene);
	}

	public void onBattleMapSceneStartLoading(IScene newScene) {
		if (OnBattleMapSceneStartLoading != null) {
			OnBattleMapSceneStartLoading(curScene,newScene);
		}
	}

	/// <summary>
	/// Only battle map completion also clears the first-load and game-start flags.
	/// </summary>
	public void onBattleMapSceneWasLoaded()
	{
		if (OnBattleMapSceneWasLoaded != null) {
			OnBattleMapSceneWasLoaded ();
		}

		setEventSysActive(true);

		bLoadingScene = false;
		loadingForTheFirstTime = false;
		startingTheGame = false;

		if (OnPostLoadingScene != null) {
			OnPostLoadingScene(curScene);
		}
	}

	public void onQuestGuySceneWasLoaded()
	{
		if(OnQuestGuySceneWasLoaded != null)
			OnQuestGuySceneWasLoaded();
		
		bLoadingScene = false;
		setEventSysActive(true);
		if(OnPostLoadingScene != null)
			OnPostLoadingScene(curScene);		

	}

	
	/// <summary>
	/// Toggles both the EventSystem object held by StartGameFlow and the TouchController's
	/// GameObject.
	/// </summary>
	private void setEventSysActive(bool active)
	{
		Singleton<GarnoVik.Loading.StartGameFlow>.Instance.eventSystemGo.SetActive( active );

		Singleton<TouchController>.Instance.gameObject.SetActive(active);

	}
	

	public IScene getCurScene()
	{
		return curScene;
	}

	public void setCurScene(IScene newScene)
	{
		curScene = newScene;
	}
	
	public void setBattleMapSceneCached( IScene other )
	{
		battleMapSceneCached = other;
	}
	
	/// <summary>
	/// Compares only player IDs; the open mode of the cached scene is ignored.
	/// </summary>
	public bool isBattleMapSceneCached( IScene other )
	{	
		return battleMapSceneCached != null
			&& (battleMapSceneCached.getPlayerID() == other.getPlayerID());
	}
	
	public bool isBattleMapSceneCachedOpenMode( EScene openMode )
	{	
		return battleMapSceneCached != null
			&& (battleMapSceneCached.getOpenMode() == openMode);
	}
	
	public bool isMainPlayerBattleMapSceneCached()
	{	
		return battleMapSceneCached != null
			&& (battleMapSceneCached.getOpenMode() == EScene.Village);
	}
	
	public bool isBigMapScene()
	{
		return curScene.getTID() == TID.TID_SCENE_BIGMAP;
	}
	
	public string getCurSceneBattleMapName()
	{	
	   return curScene.getPlayerID();
	}

	public string getCurScenePlayerID()
	{
		return curScene.getPlayerID();
	}

	public string getCommingFromMapID()
	{
		return curScene.getPlayerID();
	}
	
	public void loadBigMapScene()
	{
		IScene curScene = getCurScene();
		loadScene(new BigMapScene(curScene));
	}
	

	/// <summary>
	/// Uses the loader directly, so the loading flag, input disabling and pre-load event from
	/// loadScene do not happen here.
	/// </summary>
	public void loadHomeThenBigMapScene()
	{		
		Player.PlayerInfo p_info = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
		new BattleMapThenBigMapLoader(this, new  BattleMapScene(p_info.getPlayerID(), EScene.Village ), new BigMapScene(curScene)).load(); 		
	}

	/// <summary>
	/// Each mode query returns false when curScene is null.
	/// </summary>
	public bool isVillage()
	{
		return ((curScene != null) && (curScene.getOpenMode() == EScene.Village));
	}
	
	public bool isAttack()
	{
		return ((curScene != null) && (curScene.getOpenMode() == EScene.Attack));
	}
	
	public bool isAttackOrReplay()
	{
		return ((curScene != null) && (curScene.getOpenMode() == EScene.Attack || curScene.getOpenMode() == EScene.Replay));
	}
	
	public bool isScout()
	{
		return ((curScene != null) && (curScene.getOpenMode() == EScene.Scout));
	}

	public bool isReplay()
	{
		return ((curScene != null) && (curScene.getOpenMode() == EScene.Replay));
	}
	
	public bool isQuestGuy()
	{
		return ((curScene != null) &&(curScene.getTID() == TID.TID_SCENE_QUEST_GUY));
	}
	
	public bool isMapScene()
	{
		return ((curScene != null) && (curScene.getTID() == TID.TID_SCENE_BIGMAP));
	}
	
	public bool isLoadingScene()
	{
		return bLoadingScene;
	}
	
	public IScene getLoadingScene()
	{
		return loadingScene;
	}
	
	public void setLoadingScene(bool loadingScene)	
	{
		bLoadingScene = loadingScene;
	}
	
	public bool isLoadingForTheFirstTime()
	{
		return loadingForTheFirstTime;
	}
	
	public bool isStartingTheGame()
	{
		return startingTheGame;
	}
	/// <summary>
	/// Returns the value just assigned.
	/// </summary>
	public bool setStartingTheGame( bool sGame)
	{
		return startingTheGame = sGame;
	}

	public ScenesTransition getTransition()
	{
		return transition;
	}

}
