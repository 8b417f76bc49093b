/*
 * Unit is a battle-map soldier that perceives, chooses targets, moves, attacks and dies, with each
 * concern handed to a helper system (brain, sensor memory, targeting, weapon, steering, animator,
 * spells) built in init. Each frame, update counts down the attack cooldown, ticks the state
 * machine, gates which helpers may refresh through regulators, lets the brain arbitrate goals and
 * fires the weapon when the attack animation reaches its action frame. Other behaviour is driven
 * by telegrams through handleMessage: damage, kills, removals, defense-army orders, rage, and
 * transforming into or leveling up to another unit model. A unit is pooled, so Awake runs once
 * while init and spawn must run, in that order, for every reuse, and finalize tears it down.
 * SaveState, RestoreState and AssertState walk the same fields in the same order for replay
 * checking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarnoVik.MemStream;
using GarnoVik.Replay;
using C5;

public class Unit : BattleMapGameEntity, ITMemoryStream
{
	/// <summary>
	/// Orientation count passed to the animator for every loaded clip, although loadAnimations
	/// loads only five orientations per clip (N, NE, E, SE, S).
	/// </summary>
	public const byte NUM_ORIENTATIONS = 8;

	/// <summary>
	/// Slots in telegramHandler: slot 0 keeps the pending transform telegram and slot 1 keeps the
	/// pending end-of-rage telegram, so each can be deleted or rescheduled later.
	/// </summary>
	private const byte TELEGRAM_TRANSFORM_TO_INDX = 0;
    private const byte TELEGRAM_RAGE_INDX = 1;

	/// <summary>
	/// Last facing set by face, setAnimAndOr or setOrientation; getDir and several animation calls
	/// read it back.
	/// </summary>
	public Utils.Orientation orientation;
	/// <summary>
	/// Current movement speed, taken from the model in init and replaced by the scaled speed while
	/// rage is active.
	/// </summary>
	public float speed;

	//Brain
	private GoalThink brain;
	private UnitSensorMemory sensoryMem;
	private PathPlanner pathPlanner;
	private UnitTargetingSystem targSys;
	protected UnitWeaponSystem weaponSys;
	public UnitAnimatorSystem animSys;

	/// <summary>
	/// Throttles for costly work: arbitration gates brain.arbitrate, target selection and vision
	/// gate targSys and sensoryMem updates. setRegulatorsReady and the detectability handler force
	/// them ready so a unit reacts at once after losing a target.
	/// </summary>
	private Regulator goalArbitrationRegulator;
	private Regulator targetSelectionRegulator;
	private Regulator visionUpdateRegulator;
    /// <summary>
    /// Created only when Msg_AssociateHouseBuilding arrives, so it stays null for other units;
    /// resetRegulators checks for null before resetting it.
    /// </summary>
    private Regulator targetOfDefenseArmyRegulator;

	private float testTime = 0.0f;
	/// <summary>
	/// Seconds left in the death animation; set from the die clip length in takeHitPoints and
	/// counted down in update until the unit turns disabled.
	/// </summary>
	private float deadSec = 0.0f;

	public SteeringBehavior2 steering;
	public UnitModel unitModel;

	private Building buildingAssociated;

	/// <summary>
	/// Animation names loaded by loadAnimations; index 0 ("walk") is the one shown right after
	/// loading, and "death" is skipped there.
	/// </summary>
	public static string[] unitAnims = {"walk", "attack", "die", "idle", "death"};

	private RangeController attackRange;
	private RangeController aggroRange;

	public CombatRangeBehavior convatRangeBehavior;
    /// <summary>
    /// True while this unit chases a target handed over by a defense army instead of one it saw
    /// itself; update clears it once the target enters this unit's own field of view.
    /// </summary>
    private bool usingDefenseArmyFieldOfView;

	/// <summary>
	/// Seconds to wait between shots, derived from the attack clip and attack speed in
	/// calculateColdDownTime and copied into attackColdDown after each shot.
	/// </summary>
	private float COLD_DOWN_TIME = 10f;

	private UnitStateMachine stateMachine;
	public bool isSelectedDebug = false;
    	
	private HeroEquipment heroEquipment;
	private int hitPointsTotal;
	public bool recycled = false;
	private UnitSpellSystem spellSys;
	public int targetedTimes = 0;
		
	public UnitStateMachine FSM { get { return stateMachine; } }
	/// <summary>
	/// Entities currently attacking this unit; init clears it and removal or kill messages take
	/// entries out.
	/// </summary>
	public IList<BattleMapGameEntity> unitAttackingMe = new List<BattleMapGameEntity>(8);
	
	// animations control
	private int actionFrame;

	/// <summary>
	/// Remaining cooldown; while above zero and attacking, update returns early so targeting and
	/// brain work pause until the next shot.
	/// </summary>
	private float attackColdDown;
	
	// to prevent updating others regulator before this unit has arrived at a building
	// and has do actions related to that building
	private bool arrivedAtBuilding = false; 	
	
	/// <summary>
	/// Percentage taken off incoming damage; rage sets it and resetRage puts it back to 0.
	/// </summary>
	private int damageReductionPC;
	// rage
	private IPriorityQueueHandle<Telegram>[] telegramHandler;

	/// <summary>
	/// Runs once per pooled object: finds the sprite children, registers them with the
	/// customization system under fixed keys used later by setCustomization, and builds the
	/// regulators and state machine that init reuses.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		Transform spriteTransform = transform.Search<Transform> ("Sprite");

        animSys = PoolSystem.unitAnimSysPool.newObject();
        animSys.setTransform(spriteTransform);
		
		GenericSpriteRendererCtrl 
			selectSprite = myTransform.Search<GenericSpriteRendererCtrl>("SelectionSprite"),
			tauntedSprite = myTransform.Search<GenericSpriteRendererCtrl>("TauntedSprite"),
			tauntSprite = myTransform.Search<GenericSpriteRendererCtrl>("TauntSprite"),
		    bodyAnimSprite = myTransform.Search<GenericSpriteRendererCtrl>("Sprite");
		
		customizationSys.addGenericSpriteRendererCtrl("selection", selectSprite);
		customizationSys.addGenericSpriteRendererCtrl("taunted", tauntedSprite);
		customizationSys.addGenericSpriteRendererCtrl("taunt", tauntSprite);
		customizationSys.addGenericSpriteRendererCtrl("sprite", bodyAnimSprite);
		
		goalArbitrationRegulator = new Regulator(0f);
		targetSelectionRegulator = new Regulator(4f);
		visionUpdateRegulator = new Regulator(4f);
		
		stateMachine = new UnitStateMachine(this);
	}

	/// <summary>
	/// Resets a pooled unit for a new battle: copies model stats, rebuilds the helper systems,
	/// loads animations, enters UnitNormalState and clears building links. Always returns true. The
	/// unit still has no cell or position until spawn is called.
	/// </summary>
	public bool init (BattleMap world, Team team, UnitModel unitModel, 
	                  CombatRangeBehavior convatRangeBehavior,
	                  IUnitSearchTerminationPolices unitSearchTerminationPolices,
	                  Weapon defaultWeapon,
	                  int hitPoints,
	                  int id)
	{
		init (id, world);

		unitAttackingMe.Clear ();
		targetedTimes = 0;
		speed = unitModel.Speed;
		// Width and height are passed twice, once for each pair of bounds that setBounds takes.
		setBounds(unitModel.Width, unitModel.Height, unitModel.Width, unitModel.Height);
		this.convatRangeBehavior = convatRangeBehavior;
		this.unitModel = unitModel;
		this.team = team;
		this.hitPoints = hitPoints;
		hitPointsTotal = hitPoints;
        usingDefenseArmyFieldOfView = false;
		state = Status.spawn;
		
		this.team = team;
		
		steering = new SteeringBehavior2 (this);
		steering.init(this);
		steering.scheduleUpdate ();
		
		pathPlanner = new PathPlanner (this, unitSearchTerminationPolices);
		sensoryMem = new UnitSensorMemory (this, convatRangeBehavior);
		// Sensor memory only schedules itself when a combat range behavior is given; without one
		// it never refreshes on its own.
		if(convatRangeBehavior != null)
			sensoryMem.scheduleUpdate ();
		brain = new GoalThink (this);
		
		targSys = new UnitTargetingSystem (this);
		targSys.scheduleUpdate ();	
		
		weaponSys = new UnitWeaponSystem(this, 0, 1, 0, defaultWeapon);
		
		spellSys = null;
		
		// A second animator is taken from the pool here and replaces the one set up in Awake, then
		// is bound to this unit and scheduled.
		Transform spriteTransform = transform.Search<Transform> ("Sprite");
        animSys = PoolSystem.unitAnimSysPool.newObject();
        animSys.setTransform(spriteTransform);
		animSys.init (this);
		animSys.scheduleUpdate ();
		initTriggers(team.action == TeamAction.defender, false);
		initAnimationsAndEvents();
		setAnimAndOr("walk", Utils.Orientation.Or_E);
		
		stateMachine.setCurrentState (UnitNormalState.Instance);
		setBuildingAssociated(null);
		
		setArrivedAtBuilding(false);
        
		usingDefenseArmyFieldOfView = false;
		
		// The end-of-battle hook and the telegram slots exist only in attack or replay scenes, so
		// code touching telegramHandler assumes an attacking unit there.
		if (Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
			if (battleMap.getAttackManager() != null)
	        {
                battleMap.getAttackManager().getBattleController().OnEndBattle += this.onEndBattleHandler;
            }
			
			if(getTeamAction() == TeamAction.attack)
				telegramHandler = new IPriorityQueueHandle<Telegram>[2];
        }
			
		// Cooldown depends on the attack clip, so it is computed after initAnimationsAndEvents has
		// loaded it and set actionFrame.
		calculateColdDownTime(unitModel.AttackSpeed);
		
		return true;	
	}

    /// <summary>
    /// Called when the battle controller ends the battle: units that are still live are put to
    /// sleep idling in place, and all units stop moving and stop refreshing sensors and targets.
    /// </summary>
    private void onEndBattleHandler()
    {
        if (state != Status.spawn && state != Status.disabled)
        {
            state = Status.sleep;
            setAnimAndOr("idle", orientation);
        }
        steering.moveToOff();
        sensoryMem.allowUpdate = targSys.allowUpdate = false;
    }

	public void setEquipment(HeroEquipment hEquipment)
	{
		heroEquipment = hEquipment;
	}
	
	public HeroEquipment getHeroEquipment()
	{
		return heroEquipment;
	}
	

	public override void setHPBar ()
	{
		base.setHPBar ();
	}


	private void initAnimationsAndEvents ()
	{	
		loadAnimations();
	}

	/// <summary>
	/// Returns the unit to an inert state before pooling: ends rage if its telegram is pending,
	/// leaves path planning, drops goals, frees its grid cells, stops each helper and marks it
	/// disabled.
	/// </summary>
	public override void finalize()
	{
		base.finalize();

		buildingAssociated = null;
		
		if(telegramHandler != null && telegramHandler[TELEGRAM_RAGE_INDX] != null)
			resetRage();

		battleMap.getPathManager().unRegister(pathPlanner);
		hpBar.finalize();

		brain.removeAllSubgoals();
		clearCell ();

		animSys.finalize ();
        sensoryMem.finalize();
		targSys.finalize();
		steering.finalize ();
		
		setDisabled ();
	}

	/// <summary>
	/// Per-frame driver. Order matters: the cooldown check can end the frame before the state
	/// machine; sleep, defense-army control, dead and spawn states stop sensing and return; only
	/// live units run the brain, open the sensor and targeting gates, arbitrate and shoot.
	/// </summary>
	public void update (float dt)
	{		
		// Example: with attackColdDown 0.3 and dt 0.5 the value drops to -0.2, coldDownReachedZero
		// restarts the attack clip and the frame continues; with dt 0.1 it drops to 0.2 and an
		// attacking unit returns here.
		if(attackColdDown > 0)
		{
			attackColdDown -= dt;
			if(attackColdDown <= 0)
				coldDownReachedZero();
			else
			{
				// need to put a return statement to avoid other actions other that shoot
				// like update targeting system
				if(state == Status.attack)
					return;
			}
		}
		
		stateMachine.update(dt);

		if (state == Status.sleep || state == Status.controlledByDefArmy || 
			state == Status.dead || state == Status.spawn) 
		{
			// A dead unit stays in the dead state for the die clip length, then becomes disabled;
			// isEnoughtTimeDead reports the same countdown.
			if (state == Status.dead) 
			{
				if (deadSec > 0) 
				{
					deadSec -= dt;
					if (deadSec <= 0)
					{
						state = Status.disabled;
					}
				}
			}

            sensoryMem.allowUpdate = targSys.allowUpdate = false;
			return;
		}

		bool isBrainActive = brain.isBrainActive ();

		if (isBrainActive) 
		{
			brain.process ();
		}

		bool isAttacking = this.isAttacking();

		// if attacking and targeting a building keep updating target's posisition
		// (recalculate path position  and so forth).
		sensoryMem.allowUpdate = (!isAttacking || (isAttacking && targSys.isTargetingABuilding())) && 
									sensoryMem.isActive() && visionUpdateRegulator.isReady();

		if(isJumping())
			targSys.allowUpdate = false;
		else
			targSys.allowUpdate = (targetSelectionRegulator.isReady() && (targSys.isTargetingABuilding() || !isAttacking) ||
			                      !targSys.isTargetPresent() && sensoryMem.getUnitsFieldOfViewCount() > 0);
				
		// not arbitrate for every unit every frame.
		bool arbitrationReady = isBrainActive && goalArbitrationRegulator.isReady();

		if (arbitrationReady && state != Status.jump) 
		{
			brain.arbitrate ();
		}
		
		// consume defense army unit's field of view if not enoght
		if(usingDefenseArmyFieldOfView && targetOfDefenseArmyRegulator.isReady() && 
			targSys.getTarget() != null && 
			sensoryMem.isUnitWithinFOV((Unit)targSys.getTarget()))
		{
			targSys.setActive(true);
			usingDefenseArmyFieldOfView = false;
		}
		
		// canShootNextFrame is armed by the attack clip's action-frame callback, so a shot fires
		// only at that frame, then the cooldown starts.
		if (isAttacking && weaponSys.getCurrentWeapon().canShootNextFrame())
        {
			// shoot
			weaponSys.takeAimAndShoot();
			
			attackColdDown = COLD_DOWN_TIME;
		}	
	}
	
	/// <summary>
	/// Example: an attack clip reaching its action frame in 0.4 s with attack speed 2 gives (1 -
	/// 0.4) / 2 = 0.3 s of cooldown. The E orientation clip is used for timing in all directions.
	/// </summary>
	private void calculateColdDownTime(float atkSpeed )
	{
		// anim attack duration
		float attackTime = animSys.getAnimDurationUntilFrame((short)actionFrame, "attack", Utils.Orientation.Or_E);
		
		// calculate cold down reload time
		COLD_DOWN_TIME = (1 - attackTime) / atkSpeed;
	}
	
	/// <summary>
	/// Offers the telegram to the base entity, then the brain, then the state machine; only if none
	/// handles it does the switch run. Every listed case returns true, unknown messages return
	/// false.
	/// </summary>
	public override bool handleMessage(Telegram msg)
	{
		if(base.handleMessage(msg))
			return true;
		
		if(getBrain().handleMessage(msg))
			return true;
		
		if(stateMachine.handleMessage(msg))
			return true;
		
		switch(msg.msg)
		{
			case MessageType.Msg_TakeHitPoints:		
				
				// Damage is applied only to a unit alive before the hit, so a second lethal hit in
				// the same frame does not repeat the death sequence.
				bool wasAlive = hitPoints > 0;
				if(wasAlive)
				{
					takeHitPoints((int)msg.extraInfo);
					
					if(isDead())
					{
                        battleMap.addEffectAndPlay(unitModel.DieEffect, 0, 0, 0, 0, 0);
						
						battleMap.getPathManager().unRegister(pathPlanner);
						
                        onUnitDied(this);
						
						// A sender of -1 has no entity to notify; otherwise the killer gets
						// Msg_YouKillMe with this unit's ID as sender.
						if(msg.sender != -1)
						{
							// send our killer and evil boy his msg good job! well almost he only get his code back.
							Singleton<MessageDispatcher>.Instance.DispatchMsg (0, getID(), 
							                              msg.sender, 
							                              MessageType.Msg_YouKillMe, 0);
						}
						
                        if(unitModel.DieDamage > 0)
    						AOE.createDieAOE (this);
                        
                        // notify all other units of my removal
                        battleMap.notifyAllUnitsOfUnitRemoval(this);
						setAnimAndOr("die", Utils.Orientation.Or_N, 1);
						
						steering.moveToOff();
						
						// Frees the grid cells and releases any tactical point held against the
						// target before forgetting it, so others can use that point.
						clearCell();
						
						BattleMapGameEntity t = targSys.getTarget();
						
						// tps will release my point if unit is moving (move to true)
						if(t != null)
							battleMap.getTPS().setPointStateOfTarget(this, t);
						
						targSys.clearTarget();
					}
				}
			
				return true;
		
			case MessageType.Msg_YouKillMe:
			// my treat let me buy you lunch!!! ok no ... but this is similar
			// A kill me, so remove me from my target so I can go to a new target or to
			// my default target
				
				BattleMapGameEntity entityWhoClaimsEnemyKill = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID (msg.sender);	
                bool isAnyBuilding = PathFinderExtensions.isAnyBuilding(entityWhoClaimsEnemyKill.getCommonModel().getTID());
                Building deadBuilding = null;
				if(isAnyBuilding)
				{
					// dirty
					deadBuilding = (Building)entityWhoClaimsEnemyKill;
                    team.notifyTeamOfBuildingRemoval(deadBuilding, this);
					team.getOpponent().notifyTeamOfBuildingRemoval(deadBuilding, this);
				}
				
				if(isAttacking())
				{
					// if we are here this unit is not dead yet, so it means he is different from unit
					// or units so we can safetly stop attacking
					stopAttack();
				}
				
				// update brain and marks data as outdated!
                bool serach = false;
				targSys.clearTarget();
				// When a spell of TID_SPELL_ATTACK_BUILDING is active and the dead entity was not
				// a building, the targeting system is run at once; finding a target skips the
				// regulator reset.
				if(!isAnyBuilding && spellSys != null && spellSys.isSpellPressent() && spellSys.getCurSpell().spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
				{
					targSys.update();
                    serach = targSys.getTarget() != null;
				}
				
				// For an attacking team losing a wall, the wall is recorded as destroyed and the
				// unit tries to move on to whatever the wall was shielding.
				if(isAnyBuilding && !serach && deadBuilding.isWall && getTeamAction() == TeamAction.attack)
				{
					battleMap.getWallDestroyedSys().addDestroyedWall((Wall)deadBuilding);
                    serach = tryToAttackEntityBeforeWall(deadBuilding);
				}

                if (!serach)
                {
                    setRegulatorsReady();
                }

				unitAttackingMe.Remove(entityWhoClaimsEnemyKill);
			
				return true;
            
			case MessageType.Msg_GunshotSound:
				
				return true;
                
            case MessageType.Msg_UnitRemoved:
            case MessageType.Msg_BuildingRemoved:
				// Handles both unit and building removal: the entity leaves the unreachable list
				// (and the team is told), and if it was this unit's target the same retarget steps
				// as Msg_YouKillMe run.
				BattleMapGameEntity e = (BattleMapGameEntity)msg.extraInfo;
				bool removed = sensoryMem.checkRemoveFromUnreachables(e);				
				// notify my Team that someone is unreachable 
				if(removed)
				{
                	Singleton<MessageDispatcher>.Instance.DispatchMsg (0, 0,
                	                              getID(), 
                	                              MessageType.Msg_UnReachableEntityListUpdated, 0);
				}
				
				BattleMapGameEntity currentTarget = targSys.getTarget();
                bool wallUnitWasTargeting = false;
				if(e == currentTarget)
				{
                    targSys.clearTarget();
                    
					if(isAttacking())
					{
						// if we are here this unit is not dead yet, so it means he is different from unit
						// or units so we can safetly stop attacking
						stopAttack();
					}

                    // update brain and marks data as outdated!
                    bool search = false;
                    bool removedIsBuilding = PathFinderExtensions.isAnyBuilding(e.getCommonModel().getTID());
                    if (!removedIsBuilding && spellSys != null && spellSys.isSpellPressent() 
                        && spellSys.getCurSpell().spellModel.TID == TID.TID_SPELL_ATTACK_BUILDING)
                    {
                        targSys.update();
                        search = (targSys.getTarget() != null);
                    }

                    if (removedIsBuilding && !search && getTeamAction() == TeamAction.attack)
                    {
						wallUnitWasTargeting = (e.getCommonModel().getTID() == TID.TID_BUILDING_WALL);
                        if (wallUnitWasTargeting)
                        {
                            search = tryToAttackEntityBeforeWall((Building)e);
                        }
                    }
                    
                    if (!search)
                    {
                        setRegulatorsReady();
                    }
				}
				unitAttackingMe.Remove(e);

                // A unit under defense-army control whose targeted wall disappeared is set alive
                // again so it can act on its own.
                if (wallUnitWasTargeting && isControlledByDefArmyState())
                {
                    setAlive();
                }
                return true;

			case MessageType.Msg_wallObstructingMyPath:
				targSys.setTarget((BattleMapGameEntity)msg.extraInfo, true);
				
				return true;

			case MessageType.Msg_WallDestroyedHasLowDensity:
				// if the target that I'm aiming is the prev wall destroyed then clear it
				if(targSys.isTargetPresent())
				{
					BattleMapGameEntity wallTarget = targSys.getTarget();
					if(wallTarget.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
					{
						if(isAttacking())
						{
							stopAttack();
							battleMap.getTPS().setPointStateOfTarget(this, wallTarget);
						}
						
						targSys.clearTarget();
					}
				}
				
				return true;

			case MessageType.Msg_EntityDetected:
				BattleMapGameEntity enemyDetected = (BattleMapGameEntity)msg.extraInfo;
				BattleMapGameEntity targetEnemy = targSys.getTarget();
				// If the detection made this unit drop a building for a unit, the team is told it
				// stopped attacking the old target.
				UnitTargetingSystem.DetectionResults detectionRes = targSys.entityDetected (enemyDetected);
                
				if(detectionRes == UnitTargetingSystem.DetectionResults.CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT)
				{
					team.notifyTeamILeftAttackingEntity(targetEnemy, this);
				}
				
				return true;
			
			case MessageType.Msg_EntityLeftAttacking:
				BattleMapGameEntity entity = (BattleMapGameEntity)msg.extraInfo;
			
				unitAttackingMe.Remove(entity);
				bool removedEntity = sensoryMem.checkRemoveFromUnreachables(entity);
				// notify my Team that someone is unreachable 
                if (removedEntity)
                {
                    Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0,
                                                  getID(),
                                                  MessageType.Msg_UnReachableEntityListUpdated, 0);
                }
			
				return true;
			
			case MessageType.Msg_AssociateWithAnyArmyCamp:
			
				// Picks an army camp with room for this unit's housing space; the result, which
				// may be whatever getBuildingCanHoldUnit returns, becomes the associated building.
				Building building = battleMap.getBuildingCanHoldUnit(TID.TID_BUILDING_ARMY_CAMP, unitModel.HousingSpace);

                setBuildingAssociated(building);

                return true;
			
			case MessageType.Msg_AssociateHouseBuilding:
                
				// Binds the unit to a house building and turns off its own target selection; a
				// unit already at the building is handed to defense-army control. Adds a goal
				// evaluator for moving there and creates the defense-army regulator.
				HouseBuilding houseBuilding = (HouseBuilding)msg.extraInfo;
				setBuildingAssociated(houseBuilding);
				targSys.setActive(false);
				
				if(houseBuilding.isAtBuilding(this))
				{
					setControlledByDefArmy();
				}
				
				brain.addGoalEvaluator(new MoveToHouseBuildingGoalEvaluator(0f));
                targetOfDefenseArmyRegulator = new Regulator(1f);
                return true;
				
			case MessageType.Msg_HouseBuildingMoved:
			
				if(isControlledByDefArmyState())
					setAlive();
				
				return true;
			
			case MessageType.Msg_DefenseArmyGiveMeTargetToAttack:
				
				// The given target's targetedTimes counter is raised so the defense army can
				// spread attackers. A sleeping unit is not woken; its sleep state is told to
				// resume as alive instead.
				Unit giveme = (Unit)(BattleMapGameEntity)msg.extraInfo;
				giveme.targetedTimes++;
				targSys.setTarget(giveme, false);
                targSys.setActive(false);
				
				if(isControlledByDefArmyState())
					setAlive();
				else if(isSleeping())
                {
                    UnitSleepState unitSleepState = stateMachine.getCurrentState() as UnitSleepState;
                    if (unitSleepState != null)
                        unitSleepState.setNewPrevState(Status.alive);
                }

                usingDefenseArmyFieldOfView = true;

				return true;
			
			case MessageType.Msg_SelectUnit:
				
				setCustomization("selection", true);
				return true;
			
			case MessageType.Msg_UnselectUnit:
				
				setCustomization("selection", false);
				return true;

			case MessageType.Msg_ActivateAbility:

				return true;

			case MessageType.Msg_Sleep:
				
				// extraInfo carries the sleep length as a float; the opposing team is told so
				// units targeting this one can drop it.
				stateMachine.changeState(new UnitSleepState((float)msg.extraInfo));
				team.getOpponent().notifyTeam(0, id, 
                              MessageType.Msg_IFallSleep, this);
				
				return true;
			
			case MessageType.Msg_IFallSleep:
				
				if(targSys.getTarget() == msg.extraInfo)
					targSys.clearTarget();
				
				return true;
                
            case MessageType.Msg_StartRage:

                startRage((RageSpell.RageProfile)msg.extraInfo);
                return true;
            
            case MessageType.Msg_EndRage:

                if(state != Status.disabled)
		            resetRage();

                return true;
		   
			case MessageType.Msg_MakeBuildingDetectable:
				BattleMapGameEntity buildingDetectable = (BattleMapGameEntity)msg.extraInfo;

				buildingHasBeenDetectable(buildingDetectable, true);

				return true;

			case MessageType.Msg_MakeBuildingUndetectable:
				BattleMapGameEntity buildingUndetectable = (BattleMapGameEntity)msg.extraInfo;

				buildingHasBeenDetectable(buildingUndetectable, false);

				return true;

			case MessageType.Msg_AddHitPoints:
			
				addHitPoints ((int)msg.extraInfo);
                animSys.addAction(AnimatorSystem.ActionFlags.Heal, 0.8f);
				return true;

			case MessageType.Msg_AffectedByABTrigger:
			case MessageType.Msg_AffectedByMoveToAreaTrigger:

				// The spell system is created on first use by a trigger message, so spellSys stays
				// null for units never touched by a spell.
				if(spellSys == null) 
					spellSys = new UnitSpellSystem(this);
				spellSys.addSpell((Spell)msg.extraInfo);
				return true;

			case MessageType.Msg_UnitArrivedAtArmyCamp:

				setArrivedAtBuilding(true);
                return true;
                
            case MessageType.Msg_IAttackYou:
                
                // if attacking is another defensive unit then do nothing!? 
                if (!isDead() && !isDisabled())
                {
                    Unit unitAttacking = (Unit)msg.extraInfo;
		            if (state != Status.attack && targSys.getTarget() == unitAttacking && targSys.isTargetAttackable())
		            {
			            attack();
                        brain.removeAllSubgoals();
                        brain.addGoalAttackTarget();
                    }
                }

                return true;
                
            case MessageType.Msg_TransformTo:
            {
                if (isDead() || isDisabled())
                    return true;
                
                // retrieve my new model
                IUnitTransform unitToTransfTo = (IUnitTransform)msg.extraInfo;
                UnitModel transformModel = BaseModel<UnitModel>.FindByName(unitToTransfTo.getUnitName(), 
                                                                           unitToTransfTo.getUnitLevel());
				
				// Transforming into the same model only extends the effect: the pending transform
				// telegram is deleted and sent again with the new duration.
				if(unitModel.TID == transformModel.TID)
				{
                    // update telegram
                    Telegram t = Singleton<MessageDispatcher>.Instance.DeleteMsg(telegramHandler[TELEGRAM_TRANSFORM_TO_INDX], true);
                    telegramHandler[TELEGRAM_TRANSFORM_TO_INDX] = 
						Singleton<MessageDispatcher>.Instance.DispatchMsg (unitToTransfTo.getTransfDuration() , 
					                                               t.sender, t.receiver, t.msg, t.extraInfo);
                    return true;
				}
				else{
				
                    // tell BattleMap that I should be removed but
                    // It should not mark my cells as free tando
                    // tell BattleMap that a spell is going to be removed with no dactivation 
                    clearCell();
    				// Otherwise this unit is disabled in place and a new unit with a fresh ID is
    				// spawned on the same cell, inheriting sensor and targeting activity and the
    				// current target.
    				state = Status.disabled;
                    
    
                    // spawn a new unit from the world so that battle maps don't think this unit was removed
    				int newId = AdminID.getNextValidID();
    				Unit unitTransformed = battleMap.preSpawnUnitForBattle (transformModel, newId);
    				unitTransformed.spawn (cell);
    				unitTransformed.getSensorMem().setActive(sensoryMem.isActive());
    				unitTransformed.getTargetSys().setActive(targSys.isActive());
    				unitTransformed.getTargetSys().setTarget(targSys.getTarget(), targSys.isTargetingABuilding());
                    
                    // get the proporsion my new unit should have 
                    float healthRatio = (float)hitPoints / (float)unitModel.Hitpoints;
                    // Health keeps its ratio. Example: 30 of 120 HP is 0.25; a model with 200 HP
                    // gets 50. Math.Max keeps at least 1 HP so the new unit is never spawned dead.
                    int newHitPoints = (int)System.Math.Max(1, unitTransformed.unitModel.Hitpoints * healthRatio);
                    unitTransformed.setHitPoints(newHitPoints);
                    
                    // change my animation status
                    unitTransformed.getAnimSys().setAnim(animSys.animName, orientation);
                    
                    // start sending my self messages to transform to my original self
                    IPriorityQueueHandle<Telegram> t = Singleton<MessageDispatcher>.Instance.DispatchMsg (
                                                        unitToTransfTo.getTransfDuration(), 
                                                        newId, newId, MessageType.Msg_ReverseTransform, unitModel);

                    // notify my enemy that I been transformed
                    getTeam().getOpponent().notifyTeam(0, id, 
                              MessageType.Msg_IveBeenTransformed, unitTransformed);
    
                    // I need to unRegisterftom path manager
                    unitTransformed.setTelegramHandler(t, TELEGRAM_TRANSFORM_TO_INDX);
                    battleMap.getPathManager().unRegister(pathPlanner);
				}
                
                return true;
            }
			case MessageType.Msg_LevelUp:
			{
                IUnitTransform unitToTransfTo = (IUnitTransform)msg.extraInfo;
				UnitModel transformModel = BaseModel<UnitModel>.FindByName(unitToTransfTo.getUnitName(), 
				                                                           unitToTransfTo.getUnitLevel());
				
				// Level-up only applies when the new model has the same TID. The old unit leaves
				// its cell, team and path manager, and a new unit with the same ID replaces it in
				// the old cell.
				if(unitModel.TID == transformModel.TID)
				{
					Point oldCell = cell; 
					clearCell();
					getTeam().removeUnit(this, -1);
					battleMap.getPathManager().unRegister(pathPlanner);
						
					AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys ();
					// The stored unit prototype for this TID and current level is given the new
					// level, changing the player's saved unit data as well as this battle.
					attackSys.getUnitProfiles().getUnitPrototype (unitModel.TID, unitModel.Level).
                              // originally level - if problem with save persistent data check here
                        level = transformModel.Level;

					// create a new Unit with next Level data 
                    Unit unitLevelUp = battleMap.createAndAddUnitToTeam(transformModel, oldCell, getTeam(), id);
					unitLevelUp.setBuildingAssociated(getBuildingAssociated());
				}
				
				return true;
			}

            case MessageType.Msg_IveBeenTransformed:

                int unitTransformedID = msg.sender;
                BattleMapGameEntity target = targSys.getTarget();
				// When a unit this one targets transforms, the target is swapped to the
				// replacement carried in extraInfo.
				if(target != null && target.getID() == unitTransformedID)
				{
					targSys.setTarget((BattleMapGameEntity)msg.extraInfo, false);
				}
				
				return true;
				
			case MessageType.Msg_ReverseTransform:

                if(isDead() || isDisabled())
                    return true;
                
                // retrieve my new model
                UnitModel unitModelOriginal = (UnitModel)msg.extraInfo;

                // tell BattleMap that I should be removed but
                // It should not mark my cells as free too
                // tell BattleMap that a spell is going to be removed with no dactivation 
                clearCell();
				state = Status.disabled;

                // spawn a new unit from the world so that battle maps don't think this unit was removed
				int idUnit = AdminID.getNextValidID();
				Unit unitOriginal = battleMap.preSpawnUnitForBattle (unitModelOriginal, idUnit);
				unitOriginal.spawn (cell);
				unitOriginal.getSensorMem().setActive(sensoryMem.isActive());
				unitOriginal.getTargetSys().setActive(targSys.isActive());
				unitOriginal.getTargetSys().setTarget(targSys.getTarget(), targSys.isTargetingABuilding());
                
                // get the proporsion my new unit should have 
                float healthRatioU = (float)hitPoints / (float)unitModel.Hitpoints;
                int newHitPointsU = (int)System.Math.Max(1, unitOriginal.unitModel.Hitpoints * healthRatioU);
                unitOriginal.setHitPoints(newHitPointsU);
                
                // notify my enemy that I been transformed
                getTeam().getOpponent().notifyTeam(0, id, 
                          MessageType.Msg_IveBeenTransformed, unitOriginal);

                // I need to unRegisterftom path manager
                battleMap.getPathManager().unRegister(pathPlanner);

                return true;
		}
		

		return false;
	}
	
	/// <summary>
	/// Replaces any pending end-of-rage telegram with a new one due after rage.time, then scales
	/// stats by the profile percentages. Example: damage 100 with damageDoneInc 30 becomes 130.
	/// </summary>
	private void startRage(RageSpell.RageProfile rage)
    {
        if(telegramHandler[TELEGRAM_RAGE_INDX] != null)
			Singleton<MessageDispatcher>.Instance.DeleteMsg(telegramHandler[TELEGRAM_RAGE_INDX], true);
		
		telegramHandler[TELEGRAM_RAGE_INDX] = 
			Singleton<MessageDispatcher>.Instance.DispatchMsg (rage.time, id, id, MessageType.Msg_EndRage, 0);
        
        // damage
        int  baseDamage = unitModel.Damage;
		float baseSpeedAtk = unitModel.AttackSpeed;
		float baseSpeedRun = unitModel.Speed;
        
        int newDamage = (int)(baseDamage + baseDamage * rage.damageDoneInc/100.0f);
		float newSpeedAtk = (baseSpeedAtk + baseSpeedAtk * rage.attackSpeed/100.0f);
		float newSpeedRun = (baseSpeedRun + baseSpeedRun * rage.speed/100.0f);
		int redDamage = rage.damageRecivedReduced;
	
		speed = newSpeedRun;
		animSys.setSpeed(1);
		// this should only be applied to major unit
		weaponSys.getCurrentWeapon().setDamage(newDamage);
		// The rage attack speed only feeds the cooldown; the stored model speed is untouched, so
		// resetRage can rebuild every value from unitModel.
		calculateColdDownTime(newSpeedAtk);
		damageReductionPC = redDamage;
        
        animSys.addAction(AnimatorSystem.ActionFlags.Rage);
    }
    
    /// <summary>
    /// Undoes startRage by reading base values from the model again and clears the rage slot; it
    /// does not delete a pending rage telegram.
    /// </summary>
    public void resetRage()
    {
        telegramHandler[TELEGRAM_RAGE_INDX] = null;
		speed = unitModel.Speed;
		animSys.setSpeed(1);
		weaponSys.getCurrentWeapon().setDamage(unitModel.Damage);
		calculateColdDownTime(unitModel.AttackSpeed);
		damageReductionPC = 0;

        animSys.finishAction(AnimatorSystem.ActionFlags.Rage);
    }


    public void setArrivedAtBuilding(bool arrived)
	{
		arrivedAtBuilding = arrived;
	}
	
	/// <summary>
	/// Asks sensor memory for the entity the destroyed wall stood in front of and, if one exists
	/// and is not disabled, targets it as a building. Returns whether a new target was set.
	/// </summary>
	private bool tryToAttackEntityBeforeWall(Building wallDestroyed)
	{
		Building entityBeforeWall = null;

		bool entityFound = sensoryMem.tryGetEntityBeforeWall(wallDestroyed, out entityBeforeWall);
     
		if(entityFound && entityBeforeWall != null && 
           !entityBeforeWall.isDisabled())
		{
			targSys.setTarget(entityBeforeWall, true);
            sensoryMem.clearTargetedWallMemory();
			return true;
		}
		
		return false;
	}
	
	public void setRegulatorsReady()
	{
		visionUpdateRegulator.setReady();
		targetSelectionRegulator.setReady();
	}
	
	/// <summary>
	/// Becoming detectable drops the building from the unreachable list and, for a non-attacking
	/// unit aiming at a building, clears the target so arbitration can pick the now-reachable one.
	/// Becoming undetectable clears the target if it is that building or if the current target is a
	/// wall with an entity behind it, then marks the building unreachable.
	/// </summary>
	private void buildingHasBeenDetectable(BattleMapGameEntity building, bool detectable)
	{
		if(detectable)
		{
            bool removed = sensoryMem.checkRemoveFromUnreachables(building);
            
            if (!isAttacking() && removed && targSys.isTargetPresent() && 
                targSys.isTargetingABuilding())
            {
				targSys.clearTarget();
				goalArbitrationRegulator.setReady();
            }
		}
		else{
			// if this unit is targeting this building
			
			bool isTargeting = targSys.isTargetPresent() && targSys.isTargetingABuilding();
            if (isTargeting)
            {
                if (targSys.getTarget() == building)
                {
                    targSys.clearTarget();
                    goalArbitrationRegulator.setReady();
                }
                else
                {
                    // we need to check if this building unmarked is the current wall we are destroying 
                    // so that we can attack the next wall
                    
                    Building entityBeforeWall = null;
                    bool entityFound = sensoryMem.tryGetEntityBeforeWall((Building)targSys.getTarget(), out entityBeforeWall);

                    if (entityFound)
                    {
                        sensoryMem.clearTargetedWallMemory();
                        targSys.clearTarget();
                        
                        goalArbitrationRegulator.setReady();
                    }
                }
            }
		    
            sensoryMem.setEntityUnReachable(building);
		}
	}
	

	public int getHealth ()
	{
		return hitPoints;
	}

	protected override void addHitPoints (int val)
	{
		base.addHitPoints (val);
	}

	/// <summary>
	/// Reduction is applied before the base class. Example: 50 damage with 20% reduction removes
	/// 10, so 40 is taken. The integer cast truncates, so small hits may lose nothing.
	/// </summary>
	protected override void takeHitPoints (int val)
	{
		val -= (int)(val * damageReductionPC/100.0f);
		
		base.takeHitPoints (val);

		if(hitPoints <= 0)
		{
			// just in case the animation system hasnt shoot yet on that
			// frame
			if(animSys.getCurFrameNumber() == actionFrame)
			{
				bool canShoot = weaponSys.getCurrentWeapon().canShootNextFrame();
				if(canShoot)
				{
					weaponSys.takeAimAndShoot();
				}
			}
			
			setDead();
			deadSec = animSys.getAnimDurationSec("die", Utils.Orientation.Or_E);
		}
		
	}
	
	public override void restoreHealthToMaximum ()
	{
		hitPoints = hitPointsTotal;
	}

	public bool isAtPosition (Vector2 pos)
	{
		// Squared distance under 0.01 means within 0.1 world units of pos.
		return Vector2Utils.distanceSq(getPos(), pos) < 0.01f;
	}

	public void fireWeapon(Vector2 pos)
	{
		weaponSys.shootAt(pos);
	}

	public void changeWeapon(int type)
	{
		weaponSys.changeWeapon(type);
	}

	/// <summary>
	/// Places a pooled, initialised unit on the map: the cell is adjusted by fixCellGivenSizeAndPos
	/// for the unit's footprint, position follows the cell, attacking units start with sensing and
	/// targeting off, and health is restored.
	/// </summary>
	public void spawn (Point cell)
	{
		this.cell = cell;

        onUnitPreSpawn(this);
		setAlive ();

		brain.removeAllSubgoals ();
		targSys.clearTarget ();

		animSys.setAllowUpdate (true);
		
		// start poisition on cell
		GridExtensions.fixCellGivenSizeAndPos(battleMap.map.navGrid, ref cell, cellsCollH, cellsCollW, TID.TID_ENV_FOREST_1);
		setCell (cell);
		updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);
			
		if (getTeamAction() == TeamAction.attack)
		{
			sensoryMem.setActive(false);
			targSys.setActive (false);
		}
        
		hpBar.reset ();  
		restoreHealthToMaximum ();

		animSys.updateSortingOrder();
		
		becomeStatic(false);

        onUnitPostSpawn(this);
	}

	public PathPlanner getPathPlanner () 
	{
		return pathPlanner;
	}

	public GoalThink getBrain ()
	{
		return brain;
	}

	public override TargetingSystem getTargetSys ()
	{
		return targSys;
	}

	public override WeaponSystem getWeaponSys ()
	{
		return weaponSys;
	}

	public override SensorMemory getSensorMem ()
	{
		return sensoryMem;
	}

	public SteeringBehavior2 getSteering () 
	{
		return steering;
	}

	public void setAnimAndOr(string newAnim, Utils.Orientation or, int mode = 0) 
	{
		orientation = or;
		animSys.setAnim (newAnim, or, mode);
	}

	public bool isEnoughtTimeDead ()
	{
		return deadSec <= 0.0f;
	}

	public Vector2 getTargetPosition ()
	{
		// The x value is chosen by team action and the current y is kept.
		if (team.action == TeamAction.attack) 
		{
			return new Vector2(43.175f, getPos().y);
		} else {
			return new Vector2(0.82500005f, getPos().y);
		}
	}

	/// <summary>
	/// Starts attacking the current target, which must be non-null. If a cooldown is still running,
	/// the attack clip is drawn once and frozen; coldDownReachedZero later restarts it from time 0.
	/// </summary>
	public void attack(bool sendMsg = false)
	{
        sensoryMem.clearUnitsReachables();
		// 27/03/2013 move up some lines to be sure unit face target before attack
		// opening door
        
		becomeStatic (true);
		face (getCenter(), targSys.getTarget().getCenter());
        setAnimAndOr("attack", orientation, 1);
		setAttacking ();

        // notify that I'm attacking you so if other unit sent me back to do something else
        // stop doing that and attack it
        if (sendMsg)
        {
        	// Lets the target know it is being attacked, so a target aiming at this unit turns to
        	// fight back (see Msg_IAttackYou).
        	Singleton<MessageDispatcher>.Instance.DispatchMsg (0, getID(), 
                                                  targSys.getTarget().getID(), MessageType.Msg_IAttackYou, this);
		}

		if(attackColdDown <= 0f)
			animSys.setAllowUpdate (true);
		else
		{
			animSys.update(0f);
			animSys.setAllowUpdate(false);
		}
	}

	public void stopAttack()
	{
		animSys.setAnim ("walk");
		setAlive ();
	}
	
	private void coldDownReachedZero ()
	{
		if (isAttacking())
        {
			animSys.setAllowUpdate(true);
            animSys.setStateTime(0f);
		}
	}

	/// <summary>
	/// Writes 2 or 3 into the navigation grid over the unit's footprint, depending on whether it is
	/// static.
	/// </summary>
	public void becomeStatic (bool isStatic)
	{
		// set blocked! - do I need to change my cells to blocked?
		GridExtensions.setValuesAtCells (battleMap.map.navGrid, cell.x, cell.y, 
                                         cellsCollW, cellsCollH, 
                                         isStatic ? 2 : 3);
	}

	/// <summary>
	/// Writes 0 over the footprint; a unit still in spawn has not been placed, so its cells are
	/// left alone.
	/// </summary>
	public void clearCell()
	{
		if (state != Status.spawn) 
		{
			// clear cell!
			GridExtensions.setValuesAtCells (battleMap.map.navGrid, cell.x, cell.y,
                                             cellsCollW, cellsCollH, 
                                             0);
		}
	}

	/// <summary>
	/// Loads clips for each animation name. Attack and die use one export name with a level suffix
	/// for all five orientations; others pick a suffix by direction, e.g. level 2 walking east
	/// loads ExportName + "_e_lvl2". A UnityException only skips that name. Always returns true.
	/// </summary>
	public  bool loadAnimations ()
	{
		string exportName;
		bool stateS;
		string path = unitModel.ExportNameBase;
		SpriteInfo info = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(path);

		for (int i = 0; i < unitAnims.Length; i++) 
		{
            try
            {
    			AnimationModel animModel = BaseModel<AnimationModel>.findByProperty("Name", 
    			                                                                    unitModel.Name+"_"+ unitAnims[i], 1);
    			string lvl = "_lvl" + unitModel.Level;
    
    			if (unitAnims[i].Equals("attack") || unitAnims[i].Equals("die")) 
    			{
    				animSys.loadAnimation (animModel.ExportName + lvl, unitAnims[i],
    				                       Utils.Orientation.Or_N, info, NUM_ORIENTATIONS); 
    				animSys.loadAnimation (animModel.ExportName + lvl, unitAnims[i],
    				                       Utils.Orientation.Or_NE, info, NUM_ORIENTATIONS);
    				animSys.loadAnimation (animModel.ExportName + lvl, unitAnims[i],
    				                       Utils.Orientation.Or_E, info, NUM_ORIENTATIONS);
    				animSys.loadAnimation (animModel.ExportName + lvl, unitAnims[i],
    				                       Utils.Orientation.Or_SE, info, NUM_ORIENTATIONS);
    				animSys.loadAnimation (animModel.ExportName + lvl, unitAnims[i],
    				                       Utils.Orientation.Or_S, info, NUM_ORIENTATIONS);
                   
    				if(unitAnims[i].Equals("attack"))
    				{
    					// The weapon's shootNextFrame is bound to the action frame in every attack
    					// orientation, arming canShootNextFrame for update.
    					System.Action shootNextFrame = getWeaponSys().getCurrentWeapon().shootNextFrame;
    					loadAnimationsEvents(unitAnims[i], Utils.Orientation.Or_N, 
    					                     animModel.ActionFrame, shootNextFrame);
    					loadAnimationsEvents(unitAnims[i], Utils.Orientation.Or_NE, 
    					                     animModel.ActionFrame, shootNextFrame);
    					loadAnimationsEvents(unitAnims[i], Utils.Orientation.Or_E, 
    					                    animModel.ActionFrame, shootNextFrame);
    					loadAnimationsEvents(unitAnims[i], Utils.Orientation.Or_SE, 
    					                     animModel.ActionFrame, shootNextFrame);
    					loadAnimationsEvents(unitAnims[i], Utils.Orientation.Or_S, 
    					                     animModel.ActionFrame, shootNextFrame);
    					actionFrame = animModel.ActionFrame;
    				}
    
    				continue;
    			} else if (unitAnims[i] == "death") {
    				continue;
    			}
    			
    			exportName = animModel.ExportName + "_n_lvl" + unitModel.Level;
    			animSys.loadAnimation (exportName, unitAnims[i],
    			                       Utils.Orientation.Or_N, info, NUM_ORIENTATIONS);
    			exportName = animModel.ExportName + "_n_lvl" + unitModel.Level;
    			animSys.loadAnimation (exportName, unitAnims[i],
    			                       Utils.Orientation.Or_NE, info, NUM_ORIENTATIONS);
    			exportName = animModel.ExportName + "_e_lvl" + unitModel.Level;
    			stateS = animSys.loadAnimation (exportName, unitAnims[i],
    			                       Utils.Orientation.Or_E, info, NUM_ORIENTATIONS);
    			exportName = animModel.ExportName + "_s_lvl" + unitModel.Level;
    			animSys.loadAnimation (exportName, unitAnims[i],
    			                       Utils.Orientation.Or_SE, info, NUM_ORIENTATIONS);
    			exportName = animModel.ExportName + "_s_lvl" + unitModel.Level;
    			animSys.loadAnimation (exportName, unitAnims[i],
    			                       Utils.Orientation.Or_S, info, NUM_ORIENTATIONS);
    			
    			// Shows the walk clip facing east right after it loads, provided the east clip
    			// loaded.
    			if(i == 0 && stateS)
    			{
    				animSys.setAnim(unitAnims[0], Utils.Orientation.Or_E);
    				animSys.update(0f);
    			}
    			
    	    }catch(UnityException e){
    			Debug.LogError(e);
    	    }
		}

		return true;
	}
	
	// to trigger shoots if needed
	private void loadAnimationsEvents(string animStr, IList<Utils.Orientation> orientations, int frame, System.Action action)
	{
		for(int i =0; i < orientations.Count; i++)
		{
			IList<System.Action> _actions = new List<System.Action>();
			_actions.Add(action);
			animSys.setActionFrames(animStr, orientations[i], frame, _actions);
		}
	}
	
	private void loadAnimationsEvents(string animStr, Utils.Orientation orientation, int frame, System.Action action)
	{
		IList<System.Action> _actions = new List<System.Action>();
		_actions.Add(action);
		animSys.setActionFrames(animStr, orientation, frame, _actions);
	}

	public void setBuildingAssociated(Building building) 
	{
		buildingAssociated = building;
	}

	public Building getBuildingAssociated()
	{
		return buildingAssociated;
	}

	public bool hasBuildingAssociated()
	{
		return buildingAssociated != null;
	}
	
	/// <summary>
	/// Casts the associated building to IUnitHolder; the cast fails at runtime if the building does
	/// not implement it.
	/// </summary>
	public IUnitHolder getUnitHolderAssociated()
	{
		return (IUnitHolder)buildingAssociated;
	}
	
	/// <summary>
	/// Position plus half the footprint in world units, minus half a tile.
	/// </summary>
	public override Vector2 getCenter()
	{
		return position + 
			TileUtils.convertCellInUnitDist(cellsCollH, cellsCollW)
				/ 2.0f - new Vector2(Constants.BATTLE_MAP_TILE_SIZE_X, Constants.BATTLE_MAP_TILE_SIZE_Y) / 2.0f;
	}
	
	public override Point getCenterCell()
	{
		// need to weighted this because this is okey but in the case of 
		// using this on a building it probably wrong!
		return cell;
	}
	
	public void setAttackRangeRef (RangeController attackRange) 
	{
		this.attackRange = attackRange;
	}
	
	public void setAggroRangeRef (RangeController aggroRange) 
	{
		this.aggroRange = aggroRange;
	}
	
	public RangeController getAttackRangeRef ()
	{
		return attackRange;
	}
	
	public RangeController getAggroRangeRef ()
	{
		return aggroRange;
	}
	
	public static string getNameUnitByUnitTid(TID unitTid)
	{
		// Any TID not listed falls back to "thug".
		switch(unitTid)
		{
			case TID.TID_FOOTMAN:
				return "thug";
				
			case TID.TID_ARCHER:
                    return "archer";
                    
            case TID.TID_TANK:
                    return "giant";
			
			default:
				return "thug";
		}
	}

	public void setTargetSystemRegulatorReady ()
	{
		targetSelectionRegulator.setReady ();
	}

	public UnitAnimatorSystem getAnimSys ()
	{
		return animSys;
	}

	public UnitSpellSystem getSpellSys ()
	{
		return spellSys;
	}

	public void setSpeed (float newSpeed)
	{
		speed = newSpeed;
	}

	public Vector2 getDir()
	{
		// Maps the facing to a grid direction vector; any orientation not listed gives
		// Vector2.zero.
		switch(orientation)
		{
			case Utils.Orientation.Or_NE:
				return Vector2.up;
			case Utils.Orientation.Or_SE:
				return Vector2.right;
			case Utils.Orientation.Or_NW:
				return -Vector2.up;
			case Utils.Orientation.Or_SW:
				return -Vector2.right;
			case Utils.Orientation.Or_N:
				return new Vector2(.5f, .5f);
			case Utils.Orientation.Or_S:
				return new Vector2(-.5f, -.5f);
			case Utils.Orientation.Or_W:
				return new Vector2(-.5f, .5f);
			case Utils.Orientation.Or_E:
				return new Vector2(.5f, -.5f);
				
		}
		
		return Vector2.zero;   
	}

	/// <summary>
	/// The two if-chains run one after the other; at most one of them sets the facing, and only E,
	/// W, N or S are ever chosen. A zero difference leaves the facing unchanged. Example: dxy (1,
	/// -1) sets Or_E.
	/// </summary>
	public void face(Vector2 startPos, Vector2 nextPos)
	{
		Vector2 dxy = nextPos - startPos;
		if(dxy.x > 0 && dxy.y < 0)
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(dxy.x > 0 && dxy.y == 0)
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(dxy.x == 0 && dxy.y < 0)
		{
			orientation = Utils.Orientation.Or_S;
		}
		
		if(dxy.x < 0 && dxy.y > 0) 
		{
			orientation = Utils.Orientation.Or_W;
		}
		else if(dxy.x > 0 && dxy.y > 0) 
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(dxy.x < 0 && dxy.y < 0) 
		{
			orientation = Utils.Orientation.Or_W;
		}
		else if(dxy.x == 0 && dxy.y > 0)
		{
			orientation = Utils.Orientation.Or_N;
		}
		else if(dxy.x < 0 && dxy.y == 0)
		{
			orientation = Utils.Orientation.Or_W;
		}		
	}
	/// <summary>
	/// Same mapping as face, but a zero difference returns Or_E instead of leaving anything
	/// unchanged.
	/// </summary>
	public static Utils.Orientation getOrientation(Vector2 startPos, Vector2 nextPos)
	{
        Vector2 dxy = nextPos - startPos;
		if(dxy.x > 0 && dxy.y < 0)
		{
			return Utils.Orientation.Or_E;
		}
		else if(dxy.x > 0 && dxy.y == 0)
		{
			return Utils.Orientation.Or_E;
		}
		else if(dxy.x == 0 && dxy.y < 0)
		{
			return Utils.Orientation.Or_S;
		}
		
		if(dxy.x < 0 && dxy.y > 0) 
		{
			return Utils.Orientation.Or_W;
		}
		else if(dxy.x > 0 && dxy.y > 0) 
		{
			return Utils.Orientation.Or_E;
		}
		else if(dxy.x < 0 && dxy.y < 0) 
		{
			return Utils.Orientation.Or_W;
		}
		else if(dxy.x == 0 && dxy.y > 0)
		{
			return Utils.Orientation.Or_N;
		}
		else if(dxy.x < 0 && dxy.y == 0)
		{
			return Utils.Orientation.Or_W;
		}
		
		return Utils.Orientation.Or_E;
	}

	/// <summary>
	/// Same mapping as face(Vector2, Vector2), given the difference as separate components.
	/// </summary>
	public void face(float diffx, float diffy)
	{
		if(diffx > 0 && diffy < 0)
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(diffx > 0 && diffy == 0)
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(diffx == 0 && diffy < 0)
		{
			orientation = Utils.Orientation.Or_S;
		}
		
		if(diffx < 0 && diffy > 0) 
		{
			orientation = Utils.Orientation.Or_W;
		}
		else if(diffx > 0 && diffy > 0) 
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if(diffx < 0 && diffy < 0) 
		{
			orientation = Utils.Orientation.Or_W;
		}
		else if(diffx == 0 && diffy > 0)
		{
			orientation = Utils.Orientation.Or_N;
		}
		else if(diffx < 0 && diffy == 0)
		{
			orientation = Utils.Orientation.Or_W;
		}		
	}

	
	public static string orient2str(Utils.Orientation or)
	{
		return or.ToString();
	}
	
	public virtual void setOrientation(Utils.Orientation or)
	{
		orientation = or;
	}

    
    public bool isAtBuilding()
    {
        return arrivedAtBuilding;
    }

	public override ICommonModel getCommonModel()
	{
		return unitModel;
	}
	
	public override ICommonEffectModel getCommonEffectModel()	
	{
		return unitModel;
	}
	
	/// <summary>
	/// Needs an allocated telegramHandler; called on a freshly transformed unit to hand over the
	/// reverse-transform telegram.
	/// </summary>
	public void setTelegramHandler(IPriorityQueueHandle<Telegram> th, byte indx)
	{
		telegramHandler[indx] = th;
	}
	
	public override void resetRegulators()
	{
		base.resetRegulators();
		
		goalArbitrationRegulator.reset();
        targetSelectionRegulator.reset();
        visionUpdateRegulator.reset();
		if(targetOfDefenseArmyRegulator != null)
			targetOfDefenseArmyRegulator.reset();
	}
	
	// memory stream serialization
	public void SaveState (TMemoryStream memStream)
	{
		// The id is written only for attacking units, so RestoreState and AssertState check the
		// same condition to stay aligned with the stream.
		if(getTeamAction() == TeamAction.attack)
			memStream.WriteInt(id);

		memStream.WriteString(state.ToString());
		memStream.WriteFloat(position.x);
		memStream.WriteFloat(position.y);
		memStream.WriteInt(hitPoints);
		memStream.WriteFloat(deadSec);

		steering.SaveState (memStream);
	}
	
	public void RestoreState (TMemoryStream memStream)
	{
		if(getTeamAction() == TeamAction.attack)
			memStream.ReadInt();

		// State is stored by enum name and parsed back, so renaming a Status member breaks older
		// saved streams.
		state = (Status)Enum.Parse(typeof(Status), memStream.ReadString());
		float posX = memStream.ReadFloat();
		float posY = memStream.ReadFloat();
		position = new Vector2(posX, posY);
		hitPoints = memStream.ReadInt();
		deadSec = memStream.ReadFloat();

		steering.RestoreState (memStream);
	}
	
	/// <summary>
	/// Compares the live values with the stream in save order, labelling each so replay mismatches
	/// name the field.
	/// </summary>
	public void AssertState (TMemoryStream memStream)
	{
		if(getTeamAction() == TeamAction.attack)
			memStream.LogAssertValue(id, "Unit::id");

		memStream.LogAssertValue(state.ToString(), "Unit::state");
		memStream.LogAssertValue(position.x, "Unit::Postition.x");
		memStream.LogAssertValue(position.y, "Unit::Postition.y");
		memStream.LogAssertValue(hitPoints, "Unit::hitPoints");
		memStream.LogAssertValue(deadSec, "Unit::deadSec");

		steering.AssertState (memStream);
	}
}
