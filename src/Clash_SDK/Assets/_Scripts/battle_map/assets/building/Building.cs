/*
 * A building on the battle map. init places it on the grid, sizes its bounds, loads its animations
 * or a static sprite, and counts it in static tallies shared by all non-wall buildings. Damage and
 * visibility changes arrive as messages through handleMessage. That method updates the tallies,
 * frees the grid cells, replies to the attacker and tells the opposing team. Static queries use
 * the tallies to report how many non-wall buildings remain and whether only undetectable ones are
 * left. clearStaticVars sets the tallies back to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;
 

public class Building : BattleMapGameEntity {
 
	/// <summary>
	/// These counters are static, so every Building instance shares them, and walls are excluded
	/// from all three.
	/// </summary>
	private static short NUM_TOTAL_BUILDINGS_BUT_WALLS;
	private static short NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	private static short NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS;

	public BuildingModel buildingModel ;
	
	protected Point _offsetFromPivotCell ;
	public  bool isWall;
	
	protected bool detectable;
	protected BuildingAnimatorSystem animSys ;


	protected bool _isFromItem;

	protected TimePlanner _timePlanner;
	
	
	public void setTimePlanner(TimePlanner planner){
		_timePlanner = planner;
		_isFromItem = true;
	}

	public TimePlanner getTimePlanner(){
		return _timePlanner;
	}
	
	private static readonly string[] buildingAnims = new string[]{"idle", "attack", "attack_cool_down"};


	public bool isFromItem(){
		return _isFromItem;
	}

	public void setIsFromItem(bool fromItem){
		_isFromItem = fromItem;
	}
	
	public override void onGUI() {
		
		if(isDead())
			return;
		 
		Vector3 scr = Camera.main.WorldToScreenPoint(getPos());
		Vector2 scr2D = (Vector2)scr;
		scr2D.y += 15;
		
	}
 
 

	override protected void Awake() {
		base.Awake();

		Transform spriteTransform = transform.Search<Transform>("Sprite");
		animSys = new BuildingAnimatorSystem(spriteTransform);
		animSys.setTransform(spriteTransform);
		
		detectable = true;

		GenericSpriteRendererCtrl targetCross = myTransform.Search<GenericSpriteRendererCtrl>("TargetCrossSprite");
		customizationSys.addGenericSpriteRendererCtrl("targetCross", targetCross);
	}
	
	public virtual bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
		 
		init (id, world);
		
		setBounds(buildingModel.BuildingW,buildingModel.BuildingH,buildingModel.Width,buildingModel.Height);
		// Only non-wall buildings add to the total, so walls never affect getRemainingButWalls or
		// onlyRemainUndetectablesButWalls.
		isWall = (buildingModel.TID == TID.TID_BUILDING_WALL) ;
		if(!isWall)
			NUM_TOTAL_BUILDINGS_BUT_WALLS++;
		
		this.team = team;
		this.buildingModel = buildingModel;
		
		initTriggers(team.action == TeamAction.defender, true);
		
		setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		updateCenter();
		// The radius is the larger footprint side times the tile width times 3. Example: a model 3
		// wide and 4 high gives 4 * BATTLE_MAP_TILE_SIZE_X * 3.
		boundingRadius = Mathf.Max(buildingModel.Width, buildingModel.Height) * Constants.BATTLE_MAP_TILE_SIZE_X * 3;
		
		animSys.init(this);
		animSys.scheduleUpdate();
		loadAnimations();

		calculateOffsetPivotToCell();
		state = Building.Status.alive;
		 

		GenericSpriteRendererCtrl undetectable = myTransform.Search<GenericSpriteRendererCtrl>("UndetectableSprite");
		customizationSys.addGenericSpriteRendererCtrl("undetectable", undetectable);
		

		return true;
	}
	
	public virtual void update(float dt){}
	
	public void calculateOffsetPivotToCell() {
		// This offset runs from the pivot cell to the smaller blocking area and centres that area
		// using integer division. Example: Width 4 with BuildingW 2 gives 4/2 - 2/2 = 1, and Width
		// 3 with BuildingW 2 gives 1 - 1 = 0.
		int newW = buildingModel.Width / 2 - buildingModel.BuildingW / 2;
		int newH = buildingModel.Height / 2 - buildingModel.BuildingH / 2;
		_offsetFromPivotCell = new Point(newW, newH);
		
	}

	
	public Point getBlockingPivotCell() {
		return cell + _offsetFromPivotCell;
	}

	public override Vector2 getCenter() {
		return center;
	}
	
	public override Point getCenterCell() {
		return centerCell;
	}
	
	public Point getOffsetFromPivotCell() {
		return _offsetFromPivotCell;
	}

	// A unit reaches a building by its blocking cells, not by the whole footprint.
	public bool isBuildingAttackable(CombatRangeBehavior range, Unit attacker) {
		Point block = getBlockingPivotCell();
		return range.isTargetAttackable(attacker.cell.x, attacker.cell.y, attacker.cellsCollW, attacker.cellsCollH, block.x, block.y, cellsCollW, cellsCollH);
	}
	

	public override void render() {
		base.render();
		
		//render building attack area
		if (Singleton<DebugConstants>.Instance.drawBuildingsAttackRange) {
			
			// Debug overlay that walks a 100 by 100 grid of cells, starting AttackRange cells up
			// and left of the pivot. It draws red where this defense's range reaches a 1x1 target
			// and blue elsewhere. Only a DefenseBuilding draws anything.
			Point from = new Point(-buildingModel.AttackRange, -buildingModel.AttackRange);
			for (int y = 0; y < 100; y++) {
				for (int x = 0; x < 100; x++) {
					Point to = from + new Point(x, y) + cell;

                    if (this is DefenseBuilding) {
                        DefenseBuilding b1 = (DefenseBuilding)this;
						
						if (b1 != null) {
							if (b1.getSensorMem().getCombatRangeBehavior().isTargetAttackable(getBlockingPivotCell(),cellsCollW,cellsCollH, to,1,1)) {
								
								DebugUtils.drawCircle(to.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red, 3, 0);
							} else {
								DebugUtils.drawCircle(to.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.blue, 3, 0);
							}
						}
					}
				}
			}
		}
	}
	
 
 
 
	
	
 
	override protected void takeHitPoints(int val) {
		// onBuildingTakeHitPoints runs after every hit. When hitPoints falls to zero or below, it
		// is clamped to 0, the destroy effect plays, the state becomes destroyed and
		// onBuildingDestroyed is raised.
		base.takeHitPoints(val);
		onBuildingTakeHitPoints(this);
		if (hitPoints <= 0) {
			battleMap.addEffectAndPlay(buildingModel.DestroyEffect);
			hitPoints = 0;
			state = Status.destroyed; 
			onBuildingDestroyed(this);
		}
		
	}
 
	
 
	
	override public bool handleMessage(Telegram msg) {
		if(base.handleMessage(msg))
			return true;
		
		switch (msg.msg) {
			case MessageType.Msg_TakeHitPoints:
				
				// Hits on a building already at zero hit points still count as handled but change
				// nothing. So the destroyed tally, the unblocking and the Msg_YouKillMe reply
				// happen once per building.
				bool canBeKilled = hitPoints > 0;
				
				if (canBeKilled) {
					takeHitPoints((int)msg.extraInfo);
					
					if (isDestroyed()) {
						if(!isWall) {
							NUM_BUILDINGS_DESTROYED_BUT_WALLS ++ ;
							// A destroyed undetectable building leaves the undetectable count, so
							// it is not subtracted twice in onlyRemainUndetectablesButWalls.
							if(!detectable)
								NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS --;
						}
						battleMap.unblockAndDecrementCount(this);
						Singleton<MessageDispatcher>.Instance.DispatchMsg(0, getID(), msg.sender, MessageType.Msg_YouKillMe, 0);
						myTransform.Search<BuildingGraphic>("Sprite").setDestroyedGraphic();
						setDisabled();
					}
				}
				return true;
			case MessageType.Msg_BuildingUpgradeTimeFinished:
				getController().setUpgrading(false);
				
				return true;
			
			case MessageType.Msg_MakeBuildingDetectable:
				
				// The detectable checks make repeated messages of the same kind do nothing, which
				// keeps the non-wall undetectable counter in step with the flag. Only a real
				// change notifies the opponent team and toggles the "undetectable" sprite.
				if(!detectable){
					if(!isWall)
						NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS--;
					team.getOpponent().notifyTeam(0, 0, MessageType.Msg_MakeBuildingDetectable, this);
					setCustomization("undetectable", false);
					detectable = true;
				}
				
				
				return true;
				
			case MessageType.Msg_MakeBuildingUndetectable:
				
				if(detectable){
					if(!isWall)
						NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS++;
					team.getOpponent().notifyTeam(0, 0, MessageType.Msg_MakeBuildingUndetectable, this);
					setCustomization("undetectable", true);
					detectable = false;
				}
				
				
				return true;
				
		}
		
		return false;
	}
	
	public override void finalize(){
		base.finalize();
		hpBar.finalize();
		
		animSys.finalize();
	}
	 
	
	
	public bool isDetectable(){
		return (detectable);
	}
	
	
	//--------anim related
	
 
	
	
 

	public bool loadAnimations() {

		// Looks up ExportName plus "_idle", "_attack" and "_attack_cool_down" in this sprite
		// sheet. Each clip found is loaded, and a found idle clip starts at once. If none are
		// found, the child Sprite renderer gets the still frame named ExportName.
		string spFileName = "buildings_and_misc";
		SpriteInfo spinfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(spFileName);
		
		string buildingName = buildingModel.ExportName; //get building entity name
		
		 

		bool result = true;
		string buildingName_anim = null;
 

		
 
		SpriteInfo.AnimationInfo ainfo;
		bool noAnim = false;
		
		Transform tt = transform.Find("Sprite").transform;
		
		for (int i = 0; i < buildingAnims.Length; ++i) {
			
			buildingName_anim = buildingName + "_" + buildingAnims[i];
			
			
			if (spinfo.animationsDic.TryGetValue(buildingName_anim, out ainfo)) {
				
				result = loadAnimation(buildingName_anim, buildingAnims[i],spinfo);
				
				if (i == 0 && result) {
					animSys.setAnim(buildingAnims[0], 0);
					animSys.update(0);
				}
				// This flag is set once any clip exists, so the static sprite below is used only
				// when none of the three names is in the sheet.
				noAnim = true;
			}
 
		}
		
		//If no animations were loaded, setup a static image
		if (!noAnim) {
			// load the quad properties for the building sprite
			Sprite spr = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(buildingName, spinfo.fileName);

			SpriteRenderer sr = tt.GetComponent<SpriteRenderer>();
			sr.sprite = spr;
		}
		return result;
		
	}
	
	public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo) {

 

		// Every clip gets the same timing: 0.5 seconds per frame, 60 loops, and
		// restoreOriginalFrame -1 passed to the animator.
		float delayPerUnit = .5f;
		short loops = 60;
		short restoreOriginalFrame = -1;
		 
		// A UnityException from the animator is logged and not rethrown, so one bad clip does not
		// stop the others from loading.
		try {
			
			if (animSys.loadAnimation(buildingName_anim,buildingAnim,spInfo, delayPerUnit,loops,restoreOriginalFrame)) {
			}
			
		} catch (UnityException e) {
			Debug.LogError(e);
			
		}
		return true;
	}
 
	protected void loadAnimationsEvents(string animStr, int frame, Action action){
		IList<Action> actions = new List<Action>();
		actions.Add(action);
		
		animSys.setActionFrames(animStr, frame, actions);
	}
	
	public BuildingAnimatorSystem getBuildingAnimSys(){
		return animSys;
	}


	public static bool onlyRemainUndetectablesButWalls(){
		
		// True when every non-wall building is destroyed or undetectable. Example: 10 total, 7
		// destroyed and 3 undetectable gives 0.
		return NUM_TOTAL_BUILDINGS_BUT_WALLS - NUM_BUILDINGS_DESTROYED_BUT_WALLS - NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS == 0; 
	}
	public static int getRemainingButWalls(){
		return NUM_TOTAL_BUILDINGS_BUT_WALLS - NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	}
	
	public static short getDestroyedButWalls() {
		return NUM_BUILDINGS_DESTROYED_BUT_WALLS;
	}
	
	public static void clearStaticVars(){
		// The counters outlive any single building, and this is the only place that sets all three
		// back to zero.
		NUM_BUILDINGS_DESTROYED_BUT_WALLS = NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS = NUM_TOTAL_BUILDINGS_BUT_WALLS = 0;
	}
	
	public override void entityLevelUp() {
		// Swaps in the next level's model for the same TID. The same model object also serves as
		// the common model and the effect model.
		buildingModel = buildingModel.getBMNextLevel(buildingModel.TID);
	}
	
	public override ICommonModel getCommonModel() {
		return buildingModel;
	}
	
	public override ICommonEffectModel getCommonEffectModel() {
		return buildingModel;
	}
}
