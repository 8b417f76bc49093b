/*
 * Runs a defensive building through a state machine that works with a sensor memory, a targeting
 * system, a weapon and two regulators, all built in initDefense from the model stats. In attack or
 * replay the machine starts by detecting units and subscribes to the battle's end to switch to
 * inactive; in other scenes it starts inactive. detectUnits, targetUnits and attackUnit each run
 * one subsystem, and the regulators gate how often vision and targeting run. When an upgrade
 * starts in scout, attack or replay, the subsystems are released and active is cleared, so
 * resetRegulators and finalize skip them.
 */
using UnityEngine;
using GarnoVik.MemStream;
using GarnoVik.Replay;

public class DefenseBuilding : Building, ITMemoryStream{
	
	protected Regulator targetSelectionRegulator;	
	protected Regulator visionUpdateRegulator;
	
	protected BuildingSensorMemory sensoryMem;
	protected BuildingTargetingSystem targSys;
	protected DefenseBuildingWeaponSystem weaponSys;
	protected DefenseBuildingStateMachine stateMachine;
	protected CombatRangeBehavior convatRangeBehavior;	
	/// <summary>
	/// Cleared only by startUpgrade; it tells resetRegulators and finalize whether the subsystems
	/// still exist.
	/// </summary>
	protected bool active = true;
	
	public override bool init (BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
	{
		bool r = base.init (world, buildingInfo, team, cell, level, id);
		
		if (Singleton<SceneManager>.Instance.isScout() || Singleton<SceneManager>.Instance.isAttackOrReplay())
			getListenersInterface().addStartUpgradeListener(startUpgrade);
		
		initDefense();
		
		return r;
	}
	
	void onEndBattleHandler()
	{
		stateMachine.setCurrentState(InactiveState.Instance);
	}	
	
	void OnBuildingAttackFinishHandler()
	{
		animSys.setAnim("attack_cool_down", 0);
	}

	/// <summary>
	/// Finalizes the sensors and targeting, then drops the end-battle handler and the team's
	/// reference before releasing every subsystem.
	/// </summary>
	protected virtual void startUpgrade()
	{
		active = false;
		
		sensoryMem.finalize();
		targSys.finalize();
		
		if (battleMap.getAttackManager() != null)
			battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;

		team.removeDefenseBuilding(this);
		
		targetSelectionRegulator = null;	
		visionUpdateRegulator = null;
		
		sensoryMem = null;
		targSys = null;
		weaponSys = null;		
		stateMachine = null;
		convatRangeBehavior = null;
	}

	public virtual void initDefense()
	{
		int attackRange = buildingModel.AttackRange;
		int minAttackRange = buildingModel.MinAttackRange;
		float attackSpeed = buildingModel.AttackSpeed;
		int damage = buildingModel.Damage;
		
		
		// The attack range is passed for both range arguments, followed by the minimum range.
		convatRangeBehavior = new ArcherCombatRange(battleMap, "", attackRange, attackRange, minAttackRange);
		sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
		targSys = new BuildingTargetingSystem(this);
		targetSelectionRegulator = new Regulator(0.0f);
		visionUpdateRegulator = new Regulator(0.0f);
        // The weapon's interval is 1 / AttackSpeed; an attack speed of 2 gives 0.5. Zero gives
        // float infinity.
        DefenseBuildingWeapon w = new DefenseBuildingWeapon(this, damage, 1.0f / attackSpeed, false);
		weaponSys = new DefenseBuildingWeaponSystem(this, 0.0, 1.0, 0.0, w);
		
		stateMachine = new DefenseBuildingStateMachine(this);
		
		if (Singleton<SceneManager>.Instance.isAttackOrReplay())
		{
			stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
			
			battleMap.getAttackManager().getBattleController().OnEndBattle += onEndBattleHandler;
		}
		else
		{
			stateMachine.setCurrentState(InactiveState.Instance);
		}
	}
	
	/// <summary>
	/// Only the state machine is updated here; base.update is not called.
	/// </summary>
	public override void update (float dt)
	{
		stateMachine.update(dt);
	}
	
	public int getAttackRange()
	{
        return buildingModel.AttackRange;
	}
	
	public override TargetingSystem getTargetSys()
	{
		return targSys;
	}
	
	public override WeaponSystem getWeaponSys()
	{
		return weaponSys;
	}
	
	public override SensorMemory getSensorMem()
	{
		return sensoryMem;
	}
	
	public void detectUnits()
	{
		if (visionUpdateRegulator.isReady())
			sensoryMem.updateVision();
	}
	
	public void targetUnits()
	{
		if (targetSelectionRegulator.isReady())
			targSys.update();
	}
	
	public override void resetRegulators ()
	{
		base.resetRegulators ();
		
		if(active)
		{
			targetSelectionRegulator.reset();
			visionUpdateRegulator.reset();
		}
	}

	
	public void attackUnit()
	{
		weaponSys.takeAimAndShoot();
	}
	
	public DefenseBuildingStateMachine FSM
	{
		get { return stateMachine; }
	}
	
	public override void render ()
	{
		base.render ();
		// The attack-range display is hidden on every render.
		getController().getAttackRangeRef().show(false);
		
		if (weaponSys != null)
			weaponSys.render();
	}
	
	public override bool handleMessage (Telegram msg)
	{
		if(base.handleMessage(msg))
				return true;		
		
		switch(msg.msg)
		{
		// When the current target is killed or removed, the regulators are forced ready so the
		// next vision and targeting pass happens at once.
		case MessageType.Msg_YouKillMe:
			targSys.clearTarget ();
			visionUpdateRegulator.setReady();
			targetSelectionRegulator.setReady();
			
			return true;
		case MessageType.Msg_UnitRemoved:
			BattleMapGameEntity remove = (BattleMapGameEntity)msg.extraInfo;
			if(remove == targSys.getTarget()){
				  	
				targSys.clearTarget();
				visionUpdateRegulator.setReady();
				targetSelectionRegulator.setReady();
			}
			
			return true;
		case MessageType.Msg_Sleep:
			{
				// Sleep freezes every defense except the two army-defense building types, for the
				// duration carried in extraInfo.
				if(
                buildingModel.TID != TID.TID_BUILDING_DEFENSE_ARMY &&
                buildingModel.TID != TID.TID_BUILDING_PVE_DEFENSE_ARMY
                   )
					stateMachine.changeState(new FreezeDefenseBuildingState((float)msg.extraInfo));
			}
			return true;
		case MessageType.Msg_IveBeenTransformed:
		{
			BattleMapGameEntity entity = (BattleMapGameEntity)msg.extraInfo;
			BattleMapGameEntity mytarg = targSys.getTarget();
			int senderID = msg.sender;
			
			// A transformed unit is followed only if it was this building's target, matched by the
			// sender id.
			if(mytarg != null && mytarg.getID() == senderID)
				targSys.setTarget(entity, false);
		}
			return true;
			
		default:
			return false;
		}
	}
	
	public override void finalize()
	{
		base.finalize ();
		
		if(active)
		{
			sensoryMem.finalize();
			targSys.finalize();
			
			if (battleMap.getAttackManager() != null && battleMap.getAttackManager().getBattleController() != null)
				battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
		}
	}

	public override void destroy ()
	{
		base.destroy ();
		getListenersInterface().removeStartUpgradeListener(startUpgrade);
	}

	/// <summary>
	/// Writes the name and then the state, in the same order that AssertState checks them during
	/// replay.
	/// </summary>
	public void SaveState( TMemoryStream memStream )
	{
		memStream.WriteString(buildingModel.Name);
		memStream.WriteString(stateMachine.getCurrentState().ToString());
	}
	
	public void RestoreState( TMemoryStream memStream )
	{
	}
	
	public void AssertState( TMemoryStream memStream )
	{
		memStream.LogAssertValue(buildingModel.Name, "DefenseBuilding::name", MediaReplay.sb);
		memStream.LogAssertValue(stateMachine.getCurrentState().ToString(), "DefenseBuilding::state", MediaReplay.sb);
	}
}
