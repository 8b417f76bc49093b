/*
 * Sets up and drives a scripted tutorial attack. init builds a fixed army, adds a tutorial target
 * node near the player's map cell, registers a map move toward it, clears the equipped spells,
 * sets mana and loads the attack scene. Once the battle scene exists, startBattle sets the event
 * flags, subscribes to end-of-battle, spawn and death events, and enables the component. Each
 * frame Update reads the attack-item selection and mana and picks a current event. checkEvents
 * then runs the finish method of the previous event and the start method of the new one, but only
 * when the two differ. Timed GlobalTimePlanner callbacks advance the dialogue and re-enable
 * clicks, and onEndBattle unsubscribes the handlers and hides the overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using IUnitProfiles = UnitProfiles;

public class TutorialBattle : MonoBehaviour {

	public enum Events
	{
		NONE,
		EVENT1,
		EVENT2,
		EVENT3,
		EVENT4,
		EVENT5,
	}

   /// <summary>
   /// Offset in map cells from the player's own cell to the tutorial target node: with 0 and 2, a
   /// player at cell (10, 5) attacks cell (10, 7). TutorialBigMap uses the same offsets to find and
   /// remove that node.
   /// </summary>
   public const int TUT_BASE_OFFSET_FROM_MP_X = 0; 
   public const int TUT_BASE_OFFSET_FROM_MP_Y = 2; 
   public const byte UNIT_HOLD_HAND_REMOVE_WHEN_SPAWN = 30;
   /// <summary>
   /// Static, so it is taken once and shared by createTutorialNode, the attack scene load and
   /// TutorialBigMap's node cleanup.
   /// </summary>
   public static string tutorialPlayerID = AdminID.getNextValidID().ToString();
	
	TutorialDirector _tutDir;
	
	[Header("battle info")]
	public TID _unitsTID = TID.TID_FOOTMAN;
	public int _numUnits = 30;
	public int _unitLevel = 1;
	public int _initialMana = 2;
	
   [Header("GUI Options")]
   int _handIndex;
   public Vector3 _arrowOffset;
   public float _startingHandDelay;
   public Vector3 _startingHandPosition01;
   public Vector3 _startingHandPosition02;
   public Vector3 _startingHandPosition03;
   public Vector3 _handOffset;
   [Header("GUI startTime")]
   public float _startBackgroundTime;
   public float _startOldGuyTime;
   public float _startTextBoxTime; 
   [Header("GUI finishTime")]
   public float _finishBackgroundTime;
   public float _finishOldGuyTime;
   public float _finishTextBoxTime;
   [Header("Arrow BarbarianIcon")]
   public Vector3 _arrowPosOnBarbarianIcon;
   public Vector3 _arrowMovOnBarbarianIcon;
   [Header("Arrow LightingSpell")]
   public Vector3 _arrowPosOnLightingSpell;
   public Vector3 _arrowMovOnLightingSpell;
   
   /// <summary>
   /// startBattle sets all of these; Update checks only _event1 and _event5 when choosing the
   /// current event, and finishEvent1 returns early once _event1 is cleared.
   /// </summary>
   bool _event1 = false;
   bool _event4 = false;
   bool _event5 = false;
   bool _event2 = false;
   bool _event3 = false;
	
	/// <summary>
	/// _lastEvent holds the previous frame's choice; comparing it with _currentEvent is what makes
	/// checkEvents fire only on a change.
	/// </summary>
	Events _lastEvent;
	Events _currentEvent;
	
   /// <summary>
   /// Driven by the spawn and death counts of attacking units, not by any unit's type.
   /// </summary>
   bool _anyBarbarianAlive = false;
   bool _barbarianSelected = false;
   bool _manaMoreThat1 = false;
   bool _lightingSelected = false;
   
   AttackItems _attackItems;
   bool _firstTime = false;
   bool _finishBattle = false;

   List<GameObject> _objectsToEnable;
   public bool _clickable = false;

   BattleManager attackManager;

   GameObject _barbarianIcon;

   /// <summary>
   /// ID of the latest timed callback registered by nextText or handCycle; finishEvent5 unregisters
   /// it.
   /// </summary>
   int _invokeId;

   /// <summary>
   /// Attacking units spawned and died since startBattle; together they set _anyBarbarianAlive.
   /// </summary>
   int unitDead = 0;
   int unitSpawn = 0;

	/// <summary>
	/// Must run before the battle scene exists, because it ends by loading that scene; startBattle
	/// is called afterwards. It works on the main player's attack, spell, mana and resource
	/// systems.
	/// </summary>
	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        
		AttackSys attackSys = player.getAttackSys();
		SpellEquipped spellEqu = player.getSpellEquipped();
		ManaSys manaSys = player.getAvaliableManaSys();
		ResourceManager resM = player.getResourceM();
    
		// create attack units
		UnitProfiles unitProfiles = new UnitProfiles();
		// The army's housing space also feeds the travel-duration term of the move time below.
		unitProfiles.addUnits(_unitsTID, _unitLevel, _numUnits);
       

       // create map move
       string attackerID = player.getPlayerInfo().getPlayerID();
       Point origin = player.getPlayerInfo().getMapCell();
       Point destination = player.getPlayerInfo().getMapCell() + new Point( TUT_BASE_OFFSET_FROM_MP_X, TUT_BASE_OFFSET_FROM_MP_Y );

       // The node is added to the big-map graph and marked last visited before the move that
       // targets it is created.
       BigMapNodeInfo nodeInfo = createTutorialNode( destination );
       Singleton<BigMap>.Instance.getGraph().addNodeInfo( nodeInfo );
       Singleton<BigMap>.Instance.setLastVisitedNodeInfo( nodeInfo );

       // Army move from the player's cell to the tutorial node, with tutorialPlayerID as the
       // defender. Its time is now plus the BIG_MAP_MOVE_WAIT_SEC global plus the travel duration
       // for this army.
       MovableItem moveItem = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(
                AdminID.getNextValidID(), TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
                attackerID, attackerID, tutorialPlayerID, origin, destination,
                BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.WaitThenReturn, SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + 
                BaseModel<GlobalsModel>.FindByName( "BIG_MAP_MOVE_WAIT_SEC", 1 ).FloatValue + 
                BigMapExtensions.getDuration( TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, origin, destination, unitProfiles.getHousingSpace() ), 
                unitProfiles, null, 
                true
        );

        BigMapUnitMoveInfo moveInfo = (BigMapUnitMoveInfo)moveItem.getMoveInfo();

		// set up attackSys properties
		attackSys.setBigMapMoveInfo(moveInfo);
       
       // Empties spell slots 0 through 3.
       for(int i = 0; i < 4; i++)
         spellEqu.equipSpell(TID.TID_NONE, i, true);
        
		manaSys.setSpellHouseIDAndLvl(0, 1);
       // Current and max mana are both _initialMana, so the bar starts full; startBattle repeats
       // this after the scene load.
       resM.setCurrentValue(EResource.MANA, _initialMana);
       resM.setMaxValue(EResource.MANA, _initialMana);
       
       Singleton<SceneManager>.Instance.loadScene( new BattleMapScene( tutorialPlayerID, EScene.Attack ) );
	}

   /// <summary>
   /// Target node at destCell, using tutorialPlayerID as its ID and the destroyed-PvE node model;
   /// init and TutorialBigMap both build it here.
   /// </summary>
   public static BigMapNodeInfo createTutorialNode( Point destCell )
   {
       return new BigMapNodeInfo()
       {
           ID = TutorialBattle.tutorialPlayerID,
           cell = destCell,
           playerName = "Unknow",
           area = string.Empty,
           model = BigMapNodeModel.getByTID( TID.TID_BIG_MAP_NODE_PVE_DESTROYED ),
       };
   }
	
	/// <summary>
	/// Called once the battle scene exists. It resets mana, caches the attack items and manager,
	/// sets every event flag and enables Update. Each call adds another subscription to the three
	/// events; onEndBattle removes one of each.
	/// </summary>
	public void startBattle()
	{
       Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue( EResource.MANA, _initialMana );
       Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setMaxValue( EResource.MANA, _initialMana );
       
       _attackItems = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
     
       _event1 = true;
       _event4 = true;
       _event5 = true;
       _event2 = true;
       _event3 = true;
       enabled = true;
       attackManager = Singleton<BattleMap>.Instance.getAttackManager();
       attackManager.getBattleController().OnEndBattle += onEndBattle;

       BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
       BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
	}

   /// <summary>
   /// Forcing NONE and setting _finishBattle stops Update from choosing any further events; the
   /// director is then told the battle ended.
   /// </summary>
   void onEndBattle()
   {
      _currentEvent = Events.NONE;
      _finishBattle = true;
      if(_tutDir != null)
         _tutDir.onFinishBattle();
      attackManager.getBattleController().OnEndBattle -= onEndBattle;
      BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
      BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
      _tutDir.hideAll( true );

   }

   /// <summary>
   /// Only attacking units count. The flag becomes true only once at least 30 have spawned: after
   /// 29 spawns it is still false, and on the 30th it turns true.
   /// </summary>
   void onUnitSpawnHandler( Unit u )
   {
         if( u.getTeamAction() != TeamAction.attack ) return;
         unitSpawn++;
         _anyBarbarianAlive = ( unitSpawn >= 30 );
   }

   /// <summary>
   /// False exactly when deaths equal spawns. With 30 spawned and 29 dead it is true; at 30 dead it
   /// becomes false.
   /// </summary>
   void onUnitDiedHandler(Unit u)
   {
         if(u.getTeamAction() != TeamAction.attack) return;
         unitDead++;
         _anyBarbarianAlive = !( unitDead == unitSpawn );
   }

	
	/// <summary>
	/// Runs only while enabled. It first refreshes the selection flags. Unless the battle has
	/// ended, it then picks EVENT1 while _event1 is set, otherwise EVENT5 when the footman is
	/// selected and _anyBarbarianAlive is false, otherwise NONE.
	/// </summary>
	void Update()
	{
      if( !enabled ) return;
      
      if(_attackItems != null)
      {
         // A unit selection sets the footman flag and clears the spell flag; a spell selection
         // does the reverse for the earth-quake spell. With nothing selected, both flags keep
         // their previous values.
         UnitItem unitItem = _attackItems.getItemSelected() as UnitItem;
         if(unitItem != null)
         {
            _barbarianSelected = unitItem.getTID() == TID.TID_FOOTMAN;
            _lightingSelected = false;
         }
         else
         {
            SpellItem spellItem = _attackItems.getItemSelected() as SpellItem;
            if(spellItem != null)
            {
               _lightingSelected = spellItem.getTID() == TID.TID_SPELL_EARTH_QUAKE;
               _barbarianSelected = false;
            }
         }
         _manaMoreThat1 = _attackItems.getCurrentMana() > 0;
      }

      if(!_finishBattle)
      {
         if(_event1)
            _currentEvent = Events.EVENT1;
         else if(_event5 && _barbarianSelected && !_anyBarbarianAlive)
         {
            _currentEvent = Events.EVENT5;
         }
         else
         {
            _currentEvent = Events.NONE;
         }
      }

		
		checkEvents();
		
		// Assigned after checkEvents, so the next frame compares against this frame's choice.
		_lastEvent = _currentEvent;
	}
	
	/// <summary>
	/// On a change it first calls the finish method of the event being left, then the start method
	/// of the new one. NONE has no finish step, and entering NONE calls noEvent.
	/// </summary>
	public void checkEvents()
	{
		if(_lastEvent != _currentEvent)
		{
			switch(_lastEvent)
			{
				case Events.EVENT1:
					finishEvent1();
					break;
				case Events.EVENT2:
					finishEvent2();
					break;
				case Events.EVENT3:
					finishEvent3();
					break;
				case Events.EVENT4:
					finishEvent4();
					break;
				case Events.EVENT5:
					finishEvent5();
					break;
			}
			switch(_currentEvent)
			{
				case Events.EVENT1:
					startEvent1();
					break;
				case Events.EVENT2:
					startEvent2();
					break;
				case Events.EVENT3:
					startEvent3();
					break;
				case Events.EVENT4:
					startEvent4();
					break;
				case Events.EVENT5:
					startEvent5();
					break;
				case Events.NONE:
					noEvent();
					break;
			}
		}
	}
	
   /// <summary>
   /// Opening dialogue: hides the counters, the pre-battle panel and the HUD, selects and then
   /// hides the footman button, and schedules the first text. GameObject.Find returns only active
   /// objects, which is why each lookup is null-checked. EndBattleButton is activated here and
   /// deactivated further down, so it ends hidden.
   /// </summary>
   public void startEvent1()
   {
      GameObject toActive =  GameObject.Find("EndBattleButton");
      if(toActive != null)
      {
         toActive.SetActive(true);
      }
      GameObject toDesActive =  GameObject.Find("GoldCounter");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("FoodCounter");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("ManaCounter");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("GoldCounterEnemy");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("FoodCounterEnemy");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("TreasureCounter01");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("TreasureCounter02");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("TreasureCounter03");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("StarCounter");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("PreBattle");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      toDesActive =  GameObject.Find("EndBattleButton");
      if(toDesActive != null)
      {
         toDesActive.SetActive(false);
      }
      // Unlike the lookups above, this path is not null-checked, so AttackGUIManager and its
      // HUD/Texts child must exist.
      GameObject hud = GameObject.Find("AttackGUIManager").transform.Find("HUD/Texts").gameObject;
      hud.SetActive(false);

      Singleton<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo().setCurSec( int.MaxValue );

      _objectsToEnable = new List<GameObject>();
      UnitsButtonsManager unitButtonManager = Singleton<AttackGUIManager>.Instance.getUnitButtonsManagers();
      SpawnButton barbarianSpawnButton = unitButtonManager.getSpawnButton( TID.TID_ATTACK_ITEM_UNIT, TID.TID_FOOTMAN );
      _barbarianIcon = barbarianSpawnButton.gameObject;
      // The footman button is clicked before it is hidden; finishEvent1Delayed later shows it and
      // clicks it again.
      unitButtonManager.clickInUnitButton( barbarianSpawnButton );
      _barbarianIcon.SetActive(false);
      hud = GameObject.Find("HUD");
      hud.SetActive(false);
      // HUD is the only object queued for finishEvent1Delayed to re-enable.
      _objectsToEnable.Add(hud);
      hud = GameObject.Find("AttackingHUD");
      if(hud != null)
      {
         hud.SetActive(false);
      }

      TutorialEventModel model = BaseModel<TutorialEventModel>.FindByName("Battle Caged old guy 1");
      
      // StartDelay is added to the fields in place, so they keep the sum: a start time of 0.5 with
      // a delay of 1.0 becomes 1.5.
      _startBackgroundTime += model.StartDelay;
      _startOldGuyTime += model.StartDelay;
      _startTextBoxTime += model.StartDelay;
      
      _tutDir.showBackground(true, _startBackgroundTime);
      _tutDir.showOldGuyRightImage(true, _startOldGuyTime);

       // enableClickable is scheduled 0.1 s before nextText, because nextText does nothing while
       // _clickable is false.
       SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (float)(_startTextBoxTime-0.1), new InvokeTimeFinish(enableClickable), (float)(_startTextBoxTime-0.1));
      SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
      AdminID.getNextValidID(), _startTextBoxTime,
      new InvokeTimeFinish(nextText), _startTextBoxTime);
      
      _attackItems.setSelectedIndx(-1);
   }
   
   /// <summary>
   /// Hides the text box and old guy, drops the background with a 0.3 s animation, and leaves the
   /// rest to finishEvent1Delayed after _finishBackgroundTime. It can be reached from checkEvents
   /// and from nextText. The guard stops a repeat only after the delayed step has cleared _event1.
   /// </summary>
   public void finishEvent1()
   {
      if(!_event1)
         return;
      _clickable = false;
      _tutDir.showTextBox( false, _finishTextBoxTime, false );
       _tutDir.showOldGuyRightImage( false, _finishOldGuyTime );
      float t = _tutDir.getBackground().getAnimationTime();
      _tutDir.getBackground().setAnimationTime(0.3f);
      _tutDir.showBackground(false, 0.0f);
      SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
         AdminID.getNextValidID(), _finishBackgroundTime, 
         new InvokeTimeFinish(finishEvent1Delayed), _finishBackgroundTime);

      GameObject hud = GameObject.Find("AttackingHUD");
      if(hud != null)
      {
         hud.SetActive(false);
      }
   }

   /// <summary>
   /// Clearing _event1 lets Update leave EVENT1 on the next frame. This step also re-enables the
   /// queued HUD and shows and clicks the footman button again.
   /// </summary>
   public void finishEvent1Delayed()
   {
      _tutDir.getBackground().setAnimationTime(0.3f);
      _tutDir.showTextBoxRight( false, 0.0f, true );
      
      foreach(GameObject go in _objectsToEnable)
         go.SetActive(true);
      _event1 = false;
      _clickable = true;
      GameObject hud = GameObject.Find("AttackingHUD");
      if(hud != null)
      {
         hud.SetActive(false);
      }
      _barbarianIcon.SetActive(true);
      UnitsButtonsManager unitButtonManager = Singleton<AttackGUIManager>.Instance.getUnitButtonsManagers();
      unitButtonManager.clickInUnitButton( _barbarianIcon.GetComponent<SpawnUnitButton>() );
   }
   
   /// <summary>
   /// Puts the screen arrow at the earth-quake button's top-left corner. It shifts left and up by
   /// half the rect's size scaled by lossyScale, then adds _arrowOffset and
   /// _arrowPosOnLightingSpell. For example, a width of 100 at scale 1 moves it 50 to the left.
   /// </summary>
   public void startEvent2()
   {
      UnitsButtonsManager unitButtonManager = Singleton<AttackGUIManager>.Instance.getUnitButtonsManagers();
      RectTransform lightningIcon = (RectTransform)unitButtonManager.getSpawnButton( TID.TID_ATTACK_ITEM_SPELL, TID.TID_SPELL_EARTH_QUAKE ).gameObject.transform;
      Vector3 position = _arrowOffset + lightningIcon.position;
      position += -Vector3.right * lightningIcon.sizeDelta.x * 0.5f * lightningIcon.lossyScale.x + Vector3.up * lightningIcon.sizeDelta.y * 0.5f * lightningIcon.lossyScale.y;
      // A zero movement vector leaves the director's current arrow movement unchanged.
      if(_arrowMovOnLightingSpell.x != 0.0f || _arrowMovOnLightingSpell.y != 0.0f)
      {
         _tutDir.setArrowScreenMovement( _arrowMovOnLightingSpell );
      }
      _tutDir.setArrowPosition( position + _arrowPosOnLightingSpell );
      _tutDir.showArrow( true, 0.0f, false );
   }
   
   public void finishEvent2()
   {
      _tutDir.showArrow( false, 0.0f, true );
   }
   
   /// <summary>
   /// Aims a world arrow midway between the first mini archer tower and the nearest non-disabled
   /// PvE defense building; squared distances are enough to compare. A tower at (4,2) and a
   /// building at (8,6) give (6,4). If no building qualifies, the arrow goes to half the tower's
   /// position. At least one tower must exist for index 0.
   /// </summary>
   public void startEvent3()
   {
      Vector2 miniTowerCenter = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_MINI_ARCHER_TOWER)[0].getCenter();
      var defenseBuildings = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_PVE_DEFENSE_ARMY);
      Vector2 nearBuildingCenter = Vector3.zero;
      float nearDist = float.MaxValue;
      float dist = 0.0f;
      for(int i = 0; i < defenseBuildings.Count; ++i)
         if(!defenseBuildings[i].isDisabled())
         {
            dist = ( miniTowerCenter - defenseBuildings[i].getCenter() ).sqrMagnitude;
            if(dist < nearDist)
            {
               nearDist = dist;
               nearBuildingCenter = defenseBuildings[i].getCenter();
            }
         }

      nearBuildingCenter += miniTowerCenter;
      nearBuildingCenter *= 0.5f;

      // The arrow is placed and shown only when it is not already visible; a visible arrow keeps
      // its current spot.
      if(!_tutDir.getArrowWorld().isVisible())
      {
         _tutDir.setArrowWorldPosition( nearBuildingCenter );
        _tutDir.showArrowWorld( true, 0.0f, false );
      }
   }
   
   public void finishEvent3()
   {
      _tutDir.showArrowWorld( false, 0.0f, true );
      _barbarianIcon.SetActive(true);
   }
   
   /// <summary>
   /// Clears the event 2 and 3 flags and points the arrow at the footman button's top-right corner,
   /// with the same half-size-times-lossyScale math as startEvent2 but shifted right.
   /// </summary>
   public void startEvent4()
   {
      _event2 = false;
      _event3 = false;
      GameObject hud = GameObject.Find("AttackingHUD");
      if(hud != null)
      {
         hud.SetActive(false);
      }

      RectTransform barbarianIcon = _barbarianIcon.transform as RectTransform;
      Vector3 position = _arrowOffset + barbarianIcon.position;
      position += Vector3.right * barbarianIcon.sizeDelta.x * 0.5f * barbarianIcon.lossyScale.x + Vector3.up * barbarianIcon.sizeDelta.y * 0.5f * barbarianIcon.lossyScale.y;
      _tutDir.showArrow( true, 0.0f, false );

      if(_arrowMovOnBarbarianIcon.x != 0.0f || _arrowMovOnBarbarianIcon.y != 0.0f)
      {
         _tutDir.setArrowScreenMovement( _arrowMovOnBarbarianIcon );
      }
      _tutDir.setArrowPosition( position );
   }
   
   public void finishEvent4()
   {
      _tutDir.showArrow( false, 0.0f, true );
   }

   /// <summary>
   /// _handIndex 1 matches the first position, which handCycle uses to pick the next one.
   /// </summary>
   public void startEvent5()
   {
      _handIndex = 1;
      _tutDir.setHandPosition( _startingHandPosition01 );
      _tutDir.startHandAnimation();
      _tutDir.showHand( true );
   }

   /// <summary>
   /// Cancels the timed callback held in _invokeId and reports the deploy step to
   /// CustomEventsSystem.
   /// </summary>
   public void finishEvent5()
   {
      _tutDir.showHand( false );
      SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
      CustomEventsSystem.sendEvent_tutorial_step01_deploy_units();
   }
   
   /// <summary>
   /// Runs whenever NONE becomes current and hides every tutorial element.
   /// </summary>
   public void noEvent()
   {
      _tutDir.hideAll( true );
   }

   /// <summary>
   /// Ignored while _clickable is false. While setText returns true, it shows the right text box
   /// and blocks clicks for twice that box's animation time. Once setText returns false, the text
   /// is over and finishEvent1 runs.
   /// </summary>
   public void nextText()
   {
      if(!_clickable) return;
      if(_event1)
      {
         if(_tutDir.setText("Battle Caged old guy 1", 0.15f))
         {
            _clickable = false;
            _tutDir.showTextBoxRight(true, 0.0f, false);
            _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (float)(_tutDir.getTextBoxRight().getAnimationTime()*2), new InvokeTimeFinish(enableClickable), _tutDir.getTextBoxRight().getAnimationTime()).id;
         }
         else
            finishEvent1();
      }
   }

   public Events getCurrentEvent() { return _currentEvent; }

   public void enableClickable() { _clickable = true; }

   /// <summary>
   /// Uses _handIndex to place the hand at position 1, 2 or 3, then advances it with wrap (3 goes
   /// back to 1). It restarts the animation and reschedules itself after _startingHandDelay. The
   /// new ID goes into _invokeId so finishEvent5 can stop the loop.
   /// </summary>
   void handCycle()
   {
      if( _handIndex == 1 )
      {
         _tutDir.setHandPosition( _startingHandPosition01 );
      }
      else if( _handIndex == 2 )
      {
         _tutDir.setHandPosition( _startingHandPosition02 );
      }
      else if( _handIndex == 3 )
      {
         _tutDir.setHandPosition( _startingHandPosition03 );
      }
      _handIndex = _handIndex + 1 > 3 ? 1 : _handIndex + 1;

      _tutDir.startHandAnimation();
      _tutDir.showHand( true );
      _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _startingHandDelay, new InvokeTimeFinish(handCycle), _startingHandDelay).id;
   }
   
}
