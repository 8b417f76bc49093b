/*
 * Owns one battle. From the scene manager's flags it picks the attack, scout or replay mode, takes
 * that mode's controller, forwards per-frame updates to it and shuts the mode and controller down
 * on game close.
 */
using UnityEngine;
using TPSystem;
using PelriTor.Framework.TriggerSys;

public class BattleManager
{	
	private BattleController battleCtrl;
	private BattleMap battleMap;
	private BattleMode battleMode;
	
	public BattleManager(BattleMap battleMap)
	{				
		this.battleMap = battleMap;
		initBattleMode();
	}
	
	/// <summary>
	/// Later checks win, so replay overrides scout, which overrides attack. At least one of the
	/// flags must be set, because battleMode is used right after.
	/// </summary>
	public void initBattleMode()
	{
		bool attack = Singleton<SceneManager>.Instance.isAttack();
		bool scout = Singleton<SceneManager>.Instance.isScout();
		bool replay = Singleton<SceneManager>.Instance.isReplay();
		
		if(attack)
			battleMode = new BattleAttackMode(this);
		
		if(scout)
			battleMode = new BattleScoutMode(this);
		
		if(replay)
			battleMode = new BattleReplayMode(this);
		
		battleCtrl = battleMode.getBattleCntrl();
	}
	
	public BattleController getBattleController() { return battleCtrl; }

	public void update(float dt)
	{	
		battleCtrl.update(dt);
	}
	
	/// <summary>
	/// The mode is closed before the controller is cleared.
	/// </summary>
	public void onGameClose()
	{	
		battleMode.onGameClose();
		battleCtrl.clear();
	}
	
	public AttackItems getAttackItems()
	{
		return battleCtrl.getAttackItems();
	}
	
	public BattleMode getBattleMode() { return battleMode; }
	public BattleMap getBattleMap() { return battleMap; }
}
