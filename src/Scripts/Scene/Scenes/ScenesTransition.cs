/*
 * Drives the cloud and camera effects around scene changes. `playTransition` receives the outgoing
 * and incoming scenes and a `SceneLoader`. It starts closing the clouds or moving the camera, then
 * starts a coroutine that calls `sceneLoader.load` once the effect has had time to finish. After
 * the new scene loads, the `SceneManager` events subscribed in `register` call the matching
 * handler, which reopens the clouds, animates the camera zoom and hides the loading image. The
 * clouds, camera and loading image are looked up once in `Awake` and shared by every step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;

public class ScenesTransition : BaseGameEntity
{
	/// <summary>
	/// Extra seconds added to the transition time when it is passed to `loadingImg.show`.
	/// </summary>
	public const float SHOW_LOADING_IMG_DELAY_SEC = 3;

	public float _timeWaitingBetweenScene;
	
	public float _initialZoomInBattleMap;
	public float _finishZoomInBattleMap;
	
	public float _initialZoomTimeInBattlaMap;
	public float _initialZoomingSpeed;
	
	public float _finalZoomClosingBattleMap;
	public float _finalZoomSpeedClosingBattleMap;
	
	public float _startingZoomInBigMap;
	public float _finalZoomOpeningBigMap;
	public float _timeToZoomOut; 
	
	public float _timeToGoVillage;
	public float _finalZoomGoToVillage;
	public float _timeToZoomGoToVillage;

	private TouchCameraInertiaTest _camera;
	private CloudsController _clouds;
	private LoadingImg loadingImg;
	
	protected override void Awake()
	{
		base.Awake();
		
		init(AdminID.getNextValidID());

		// If no `CloudsController` object exists, `_clouds` stays null.
		GameObject cloudsObj =  GameObject.Find("CloudsController");
		if( cloudsObj != null)
		{
			_clouds = cloudsObj.GetComponent<CloudsController>();
		}

		loadingImg = myTransform.FindChild("LoadingImage").GetComponent<LoadingImg>();

		_camera = Camera.main.GetComponent<TouchCameraInertiaTest>();

		register();

		Singleton<EntityManager>.Instance.registerEntity(this);
	}

	public void register()
	{	
		SceneManager sceneManager = Singleton<SceneManager>.Instance;
		
		sceneManager.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		sceneManager.OnMapSceneWasLoaded += onMapSceneWasLoaded;
		sceneManager.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoaded;
	}

	/// <summary>
	/// Removes the same three handlers that `register` added. Calling `register` twice without
	/// `unRegister` in between would subscribe each handler twice.
	/// </summary>
	public void unRegister()
	{	
		SceneManager sceneManager = Singleton<SceneManager>.Instance;
		
		sceneManager.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		sceneManager.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
		sceneManager.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoaded;
	}

	private void onMapSceneWasLoaded()
	{
		float halfTime = 0;
		// The clouds open halfway through their travel time. For example, a travel time of 2 s
		// opens them 1 s after the map loads.
		halfTime = _clouds.getTravelTime() * 0.5f;
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(),halfTime,
		                                                                           new InvokeTimeFinish( delegate{ _clouds.openClouds();}),halfTime);
		
		// The camera jumps to the starting zoom with zoom input off, then animates to the final
		// zoom over `_timeToZoomOut`. A timer of the same length re-enables zoom when the
		// animation ends.
		_camera.setFinalOrtographicSize(_startingZoomInBigMap,true);
		
		_camera.setZoomEnabled(false);
		
		_camera.transitionZoomingToZoom(_finalZoomOpeningBigMap,_timeToZoomOut,0f);
		
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(),_timeToZoomOut,
		                                                                           new InvokeTimeFinish( delegate{_camera.enableZoom();}),_timeToZoomOut);
			
		loadingImg.hide();
	}

	public void onBattleMapSceneWasLoaded()
	{	
		_camera.setZoomEnabled(false);
		
		_camera.setFinalOrtographicSize(_initialZoomInBattleMap,true);

		//zoom
		_camera.setCenterPos();
		
		_clouds.openClouds();
		
		_camera.transitionZoomingToZoom(_finishZoomInBattleMap,_initialZoomTimeInBattlaMap,0);

		// In a tutorial attack, the camera goes 2 units right of its finish position. Otherwise it
		// centres on the first town hall found, and stays put if there is none.
		if (Singleton<GameInfo>.Instance.playingTutorial && Singleton<SceneManager>.Instance.isAttack())
		{
			Vector3 extra = Vector3.right * 2f;
			_camera.moveCameraToPosition(_camera.getFinishPos() + extra, false);

		} else {

			IList<Building> listTh =  Singleton<BattleMap>.Instance.getAllBuidingsByType( TID.TID_BUILDING_TOWN_HALL );

			if( listTh.Count != 0 ) 
			{
				Vector3 townHallPos = listTh[0].getCenter();
				_camera.moveCameraToPosition( townHallPos, false);		
			}
		}

		_camera.setZoomEnabled(true);

		loadingImg.hide();
	}

	private void onQuestGuySceneWasLoaded()
	{	
		_camera.setZoomEnabled(false);

		_camera.setFinalOrtographicSize(_initialZoomInBattleMap,true);
		
		//zoom
		_camera.setCenterPos();
		
		_clouds.openClouds();
		
		_camera.transitionZoomingToZoom(_finishZoomInBattleMap,_initialZoomTimeInBattlaMap,0);
		
		_camera.setZoomEnabled(true);
		
		loadingImg.hide();
	}

	public void playTransition(IScene fromScene, IScene toScene, SceneLoader sceneLoader)
	{
		// The checks are independent ifs, and each of these pairs picks one path: battle or quest
		// scene to big map, big map to battle or quest scene, big map to big map, and battle map
		// to battle map. Any other pair starts no coroutine, so `sceneLoader.load` is not called
		// from here.
		if(fromScene.getTID() == TID.TID_SCENE_BATTLEMAP ||
		   fromScene.getTID() == TID.TID_SCENE_QUEST_GUY)
		{
			if(toScene.getTID() == TID.TID_SCENE_BIGMAP)
			{
				XXXToBigMapTransition(sceneLoader);
			}
		}
		
		if(fromScene.getTID() == TID.TID_SCENE_BIGMAP)
		{
			if(toScene.getTID() == TID.TID_SCENE_BATTLEMAP ||
			   toScene.getTID() == TID.TID_SCENE_QUEST_GUY)
			{
				bigMapToXXXTransition(toScene,sceneLoader);
			}
		}

		if(fromScene.getTID() == TID.TID_SCENE_BIGMAP && toScene.getTID() == TID.TID_SCENE_BIGMAP ){
			bigMapToBigMapTransition(toScene,sceneLoader);
		}

		if(fromScene.getTID() == TID.TID_SCENE_BATTLEMAP && toScene.getTID() == TID.TID_SCENE_BATTLEMAP ){
			XXXToBigMapTransition(sceneLoader);
		}


		//Show loading image (once transition supposed to be launched and a delay)
		loadingImg.show(getTransitionTime() + SHOW_LOADING_IMG_DELAY_SEC);

	}
	
	private void XXXToBigMapTransition(SceneLoader sceneLoader)
	{
		float waitingTime = 0;
		
		// If the clouds are already closed, `waitingTime` stays 0 and the load runs right after
		// the coroutine's zero-second wait.
		if(_clouds.areOpen())
		{
			_camera.transitionZoomingToZoom(_finalZoomSpeedClosingBattleMap,_timeToZoomOut,0);
			
			_clouds.gameObject.SetActive(true);
			
			_clouds.closeClouds();
			
			waitingTime = getTransitionTime();
		}

		StartCoroutine(waitForTransition(waitingTime,sceneLoader));
	}
	
	private void  bigMapToXXXTransition(IScene newScene, SceneLoader sceneLoader)
	{
		startClosingBigMap(newScene);
		
		// The wait covers the camera's move to the city plus the cloud travel and pause. For
		// example, `_timeToGoVillage` 1.5, travel 2 and wait 0.5 load the scene after 4 s.
		float waitingTime = _timeToGoVillage + getTransitionTime();

		StartCoroutine(waitForTransition(waitingTime,sceneLoader));
	}
	
	private void  bigMapToBigMapTransition(IScene newScene, SceneLoader sceneLoader)
	{
		startClosingBigMapForTeleport(newScene);
		
		float waitingTime =  getTransitionTime();
		
		StartCoroutine(waitForTransition(waitingTime,sceneLoader));
	}
	
	private float getTransitionTime()
	{
		// Cloud travel time plus the pause between scenes. This is the base of every wait here and
		// of the loading-image timing.
		return _clouds.getTravelTime() + _timeWaitingBetweenScene;
	} 

	private void startClosingBigMap(IScene  newScene)
	{
		Vector2 initialPos = new Vector2();
		BigMapNodeInfo bigMapNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo( newScene.getPlayerID() );
		
		if( bigMapNodeInfo == null ) //RayCastInfo won't find our city if the city is disabled because of low level
		{
			//get our city
			Point cellPos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
			initialPos = cellPos.gridSpaceToWorldSpace( Constants.BIG_MAP_GRID_SPACE);
		}
		else
		{
			initialPos = bigMapNodeInfo.cell.gridSpaceToWorldSpace( Constants.BIG_MAP_GRID_SPACE);
		}
		
		// The camera move and zoom start together, and the clouds start closing only once the move
		// time has passed. That is why `bigMapToXXXTransition` adds `_timeToGoVillage` to its
		// wait.
		_camera.transitionMoveToPosIn( initialPos, _timeToGoVillage,0);
		
		_camera.transitionZoomingToZoom( _finalZoomGoToVillage, _timeToZoomGoToVillage,0);

	
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow( AdminID.getNextValidID(),_timeToGoVillage,
		                                                                           new InvokeTimeFinish( delegate{ _clouds.closeClouds();}), _timeToGoVillage);


	}

	private void startClosingBigMapForTeleport(IScene  newScene)
	{	
		_clouds.closeClouds();
	}
	
	private IEnumerator waitForTransition(float waitForSec, SceneLoader sceneLoader)
	{	
		yield return new WaitForSeconds(waitForSec);

		//Load scene
		sceneLoader.load();
	
	}

	public CloudsController getCloudsController()
	{
		return _clouds;
	}

	public override bool handleMessage (Telegram telegram)
	{
		MessageType iCurrentMsg = telegram.msg;

		switch(iCurrentMsg)
		{
			case  MessageType.Msg_show_loading_img:

				loadingImg.enabled = true;
				CCRotateBy rotate = new CCRotateBy( 10 , 2 * (float)Math.PI);
				Singleton<CCActionManager>.Instance.AddAction(rotate, loadingImg, false);
				return true; 						
		}		
		// Only `Msg_show_loading_img` is handled; any other message returns false.
		return false;
	}

	
}
