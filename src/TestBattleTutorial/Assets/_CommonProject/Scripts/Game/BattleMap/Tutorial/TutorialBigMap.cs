/*
 * Runs the big-map part of the tutorial that follows the battle. init subscribes to scene and
 * cell-load events. When the player's sector loads, the tutorial node is rebuilt at
 * TutorialBattle's offset. When the map scene finishes loading, GUI panels are hidden and initVars
 * is scheduled after the model's delay. Update then steps through EVENT6 and EVENT7 using the same
 * change-driven start and finish pattern, ending with the old guy's text and an arrow at the home
 * button. finishTutorial, map loading and OnDestroy remove the tutorial node.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialBigMap : MonoBehaviour {
	TutorialDirector _tutDir;
	
	public enum Events
	{
		NONE,
		EVENT6,
      EVENT7
	}
	
   [Header("GUI delay")]
   public float _delayOldGuy;
   public float _delayText;
   
   [Header("GUI positions")]
   public Vector3 _offsetHomeArrow;
   public Vector3 _positionSecondSwipeHand;
   public Vector3 _positionThirdSwipeHand;
	
	/// <summary>
	/// initVars sets both. Update picks EVENT6 while _event6 is set, then EVENT7 while _event7 is
	/// set, otherwise NONE.
	/// </summary>
	bool _event6 = false;
   bool _event7 = false;
	
	Events _lastEvent;
	Events _currentEvent;

	BigMap _bigMap;
   List<GameObject> _objectsToEnable;
   GameObject _homeButton;

   float _modX;
   float _modY;

   bool _ignoreFirstMovement;

   int _invokeId;
	
	/// <summary>
	/// onMapSceneWasLoaded is removed before being added, so a repeated init does not subscribe it
	/// twice. The other handlers are added without that guard, and OnDestroy removes all four.
	/// </summary>
	public void init()
	{
      _tutDir = GetComponent<TutorialDirector>();
      
      SceneManager sceneMan = Singleton<SceneManager>.Instance;
      sceneMan.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
      sceneMan.OnMapSceneWasLoaded += onMapSceneWasLoaded;
      
      sceneMan.OnMapSceneStartLoading += onMapSceneStartLoading;
      sceneMan.OnBattleMapSceneStartLoading += HandleOnBattleMapSceneStartLoading;

      Singleton<BigMap>.Instance.getBigMapRefresh().OnCellLoaded += onCellLoaded;
	}

   /// <summary>
   /// Only a load that opens the village saves step 1 under TUTURIAL_STEPS and unsubscribes; any
   /// other load leaves the handler in place.
   /// </summary>
   void HandleOnBattleMapSceneStartLoading (IScene oldScene, IScene newScene)
   {
      if( newScene.getOpenMode() == EScene.Village )
      {
         SaveSys.setString("TUTURIAL_STEPS", 1.ToString(), SaveSys.Mode.LocalGoogleCloud);

         Singleton<SceneManager>.Instance.OnBattleMapSceneStartLoading -= HandleOnBattleMapSceneStartLoading;
      }
   }
   
   /// <summary>
   /// Acts only when the big map is open and this component is enabled, then unsubscribes. initVars
   /// is scheduled before the GUIManager check, so the events are still armed when there is no
   /// GUIManager, even though the panels are not hidden.
   /// </summary>
   void onMapSceneWasLoaded()
   {
      if(Singleton<BigMap>.Instance.bigMapOpen && enabled)  
      {
         Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
         TutorialEventModel model = BaseModel<TutorialEventModel>.FindByName("Big map old guy 1 thank you");

         SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), model.StartDelay, 
            new InvokeTimeFinish(initVars), model.StartDelay);

         if( Singleton<GUIManager>.Instance == null )
         {
         	_currentEvent = Events.NONE;
         	return;
         }
         _tutDir.hideGUIElements(1);

         _objectsToEnable = new List<GameObject>();
         // Each panel is hidden and queued for finishTutorial to reactivate. These Find calls are
         // not null-checked, so all four panels must be active in the scene.
         GameObject nodehud = GameObject.Find("PVEBigMapNodeSelectedGUI");
         nodehud.SetActive(false);
         _objectsToEnable.Add(nodehud);
         nodehud = GameObject.Find("PVEMovableItemSelectedGUI");
         nodehud.SetActive(false);
         _objectsToEnable.Add(nodehud);
         nodehud = GameObject.Find("PVEBigMapNodeEnterBattleGUI");
         nodehud.SetActive(false);
         _objectsToEnable.Add(nodehud);
         nodehud = GameObject.Find("PVEBigMapMyVillageNodeSelectedGUI");
         nodehud.SetActive(false);
         _objectsToEnable.Add(nodehud);
         _homeButton = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
         
      }
   }

   /// <summary>
   /// Acts only for the player's sector: the player's cell goes from big-map grid space to sector
   /// grid space and then to an index. Any node already at the target cell is removed, a fresh
   /// tutorial node is added and marked last visited, and the handler unsubscribes so this happens
   /// once.
   /// </summary>
   void onCellLoaded( int cellId )
   {
      BigMap bigMap = Singleton<BigMap>.Instance;
      
      Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
      Point playerCell = player.getPlayerInfo().getMapCell();
      Point playerCellSector = GridExtensions.gridSpaceToGridSpace( playerCell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE );
      int playerCellIndx = GridExtensions.cellToIndx( playerCellSector, Constants.BIG_MAP_SECTOR_GRID_SPACE );

      if( cellId == playerCellIndx )
      {
         Point destination = playerCell + new Point( TutorialBattle.TUT_BASE_OFFSET_FROM_MP_X, TutorialBattle.TUT_BASE_OFFSET_FROM_MP_Y );

         BigMapNodeInfo oldNode = Singleton<BigMap>.Instance.getGraph().getNodeInfo( destination );
         if( oldNode != null )
         {
            bigMap.getGraph().removeRepresentationOrDestroyNode( oldNode.ID, true );
         }
         BigMapNodeInfo nodeInfo = TutorialBattle.createTutorialNode( destination );
         bigMap.createAndAddBigMapNode( nodeInfo );
         bigMap.setLastVisitedNodeInfo( nodeInfo );
         bigMap.getBigMapRefresh().OnCellLoaded -= onCellLoaded;
      }
   }
	
	public void startBigMap()
	{
		enabled = true;
	}
	
	/// <summary>
	/// Scheduled from onMapSceneWasLoaded after the model's StartDelay; it arms both events and
	/// enables Update.
	/// </summary>
	public void initVars()
	{
		_bigMap = Singleton<BigMap>.Instance;
		
      _event6 = true;
      _event7 = true;
		this.enabled = true;
	}
	
	void Update () {
		if(!enabled) return;
      if(_event6)
         _currentEvent = Events.EVENT6;
      else if(_event7)
         _currentEvent = Events.EVENT7;
      else
         _currentEvent = Events.NONE;
		
		checkEvents();
		
		_lastEvent = _currentEvent;
	}
	
	public void checkEvents()
	{
		if(_lastEvent != _currentEvent)
		{
			switch(_lastEvent)
			{
				case Events.EVENT6:
					finishEvent6();
					break;
				case Events.EVENT7:
					finishEvent7();
					break;
			}
			switch(_currentEvent)
			{
				case Events.EVENT6:
					startEvent6();
					break;
				case Events.EVENT7:
					startEvent7();
					break;
				case Events.NONE:
					noEvent();
					break;
			}
		}
	}
	
   /// <summary>
   /// Clearing _event6 on entry makes the next frame pick EVENT7, and finishEvent6 then returns at
   /// its guard.
   /// </summary>
   public void startEvent6()
   {
      _event6 = false;
   }
   
   public void finishEvent6()
   {
      if(!_event6)
         return;
      _event6 = false;

      SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
      nextText();
   }
   
   /// <summary>
   /// Shows the home button, old guy and text box, and schedules nextText after 0.1 s. The arrow
   /// goes at the home button offset by half its scaled width to the right and its full scaled
   /// height up. The go-to-map step is then reported.
   /// </summary>
   public void startEvent7()
   {
      _homeButton = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
      _homeButton.SetActive(true);

      if(!_tutDir.getOldGuyRight().isVisible())
      {
         _tutDir.showOldGuyRightImage(true, 0.0f);
      }
      _tutDir.showTextBoxRight(true, 0.0f, false);
      _tutDir.showText( true, 0.1f );

      SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
      AdminID.getNextValidID(), (float)(0.1),
      new InvokeTimeFinish(nextText), (float)0.1);

      RectTransform rt = _homeButton.GetComponent<RectTransform>();
      Vector3 diff = Vector3.right * rt.sizeDelta.x * 0.5f * rt.lossyScale.x +
            Vector3.up * rt.sizeDelta.y * rt.lossyScale.y;
      Vector3 position = _homeButton.transform.position;
      _tutDir.setArrowPosition(position + diff);
      _tutDir.showArrow( true, 0.0f, false );
      
      CustomEventsSystem.sendEvent_tutorial_step02_goToMap();
   }
   
   public void finishEvent7()
   {
   }
   
   public void noEvent()
   {
      _tutDir.hideAll( false );
   }

   /// <summary>
   /// Picks the dialogue by flag. When the call scheduled by startEvent7 runs, _event6 is already
   /// false, so the village-preparation text is shown.
   /// </summary>
   public void nextText()
   {
      if(_event6)
         _tutDir.setText("Big map old guy 1 thank you", 0.0f);
      else if(_event7)
         _tutDir.setText("Big map old guy 2 prepare in village", 0.0f);
   }

   public Events getCurrentEvent() { return _currentEvent; }
   
   /// <summary>
   /// Requires _objectsToEnable to have been filled by onMapSceneWasLoaded. It disables Update,
   /// reactivates the queued panels in reverse order and removes the tutorial node at the offset
   /// cell.
   /// </summary>
   public void finishTutorial()
   {
      enabled = false;
      _tutDir.hideAll( false );
      for(int i = _objectsToEnable.Count - 1; i >= 0; --i)
         _objectsToEnable[i].SetActive(true);

      Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
      Point playerCell = player.getPlayerInfo().getMapCell();
      Point destination = playerCell + new Point( TutorialBattle.TUT_BASE_OFFSET_FROM_MP_X, TutorialBattle.TUT_BASE_OFFSET_FROM_MP_Y );

      BigMapNodeInfo oldNode = Singleton<BigMap>.Instance.getGraph().getNodeInfo( destination );
      if( oldNode != null )
      {
         Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode( oldNode.ID, true );
      }
   }

   /// <summary>
   /// The tutorial node is stored as last visited before it is removed from the graph; the handler
   /// unsubscribes itself, so it runs once.
   /// </summary>
   void onMapSceneStartLoading( IScene oldScene, IScene newScene )
   {
      Singleton<BigMap>.Instance.setLastVisitedNodeInfo( Singleton<BigMap>.Instance.getGraph().getNodeInfo( TutorialBattle.tutorialPlayerID ) );
      Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode( TutorialBattle.tutorialPlayerID, true );

      Singleton<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
   }

   /// <summary>
   /// Singletons may already be gone, hence the null checks before unsubscribing. Unless the game
   /// is reloading or quitting, it also removes the tutorial node and clears the last visited node.
   /// </summary>
   void OnDestroy()
   {
      SceneManager sceneMan = Singleton<SceneManager>.Instance;
      if( sceneMan != null )
      {
         sceneMan.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
         sceneMan.OnMapSceneStartLoading -= onMapSceneStartLoading;
         sceneMan.OnBattleMapSceneStartLoading -= HandleOnBattleMapSceneStartLoading;
      }
      BigMap bigMapInst = Singleton<BigMap>.Instance;
      if( bigMapInst != null && bigMapInst.getBigMapRefresh() != null )
      {
         bigMapInst.getBigMapRefresh().OnCellLoaded -= onCellLoaded;
      }

      if( GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting ) return;

      Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode( TutorialBattle.tutorialPlayerID, true );
      Singleton<BigMap>.Instance.setLastVisitedNodeInfo(null);
   }
}
