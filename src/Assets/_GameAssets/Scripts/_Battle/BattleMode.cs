/*
 * Shared base for the battle modes. Its constructor resets unit production, clears big-map moves
 * that do not involve the main player, turns off move notifications and builds the battle
 * controller with a PVE stars behaviour. Subclasses hook prepareForBattle and
 * loadUnitInBattleCount to events. The controller's post-end event calls the overridable
 * endBattle, and onGameClose turns notifications back on and asks the server for all moves.
 */
using TPSystem;
using UnityEngine;

public abstract class BattleMode
{
	protected BattleManager attackM;
	protected BattleController battleCtrl;
	
	/// <summary>
	/// In the tutorial the battle time is raised to int.MaxValue whatever the subclass passed.
	/// </summary>
	public BattleMode(BattleManager attackM, int preBattleSec, int battleSec)
	{		
		this.attackM = attackM;
		
		Singleton<UnitProductionManager>.Instance.reset();
		Singleton<BigMap>.Instance.getMoveController().clearMovesButInvolvesMainPlayer();
		
		GarnoVik.Game.Client.turnBigMapMovesNotificationsOn(false);
		
		if(Singleton<GameInfo>.Instance.playingTutorial)
		{
			battleSec = int.MaxValue;
		}
				
		BattleInfo battleInfo = new BattleInfo(3, preBattleSec, battleSec);
		
		IStarsBehaviour starsBehaviour = new PVEStarsBehaviour(battleInfo);

		battleCtrl = new BattleController(battleInfo, starsBehaviour);
		battleCtrl.OnPostEndBattle += endBattle;
	}
	
	public virtual void onGameClose()
	{
		battleCtrl.OnPostEndBattle -= endBattle;
		
		GarnoVik.Game.Client.turnBigMapMovesNotificationsOn(true);
		GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.AllMoves);
	}
	
	public virtual void update(float dt)
	{
		
	}
	
	public BattleController getBattleCntrl() { return battleCtrl; }
	
	/// <summary>
	/// Initialises the map's TPS before building the attack items from the map, then gives those
	/// items to the controller.
	/// </summary>
	protected void prepareForBattle() 
	{ 
		attackM.getBattleMap().initTPS();
		
		PrepareForBattle prepBttl = new PrepareForBattle(attackM.getBattleMap ());
		
		battleCtrl.setAttackItems(prepBttl.getAttackItems());
	}

	protected virtual void endBattle()
	{}
	
	/// <summary>
	/// Sums the start counts of unit and squad items, skipping spells, for example 10 units plus
	/// one squad of 4 gives 14.
	/// </summary>
	protected void loadUnitInBattleCount()
	{
		int count = 0;
		
		System.Collections.Generic.IList<AttackItem> aItemList = attackM.getAttackItems().getItems();
		for(int i=0; i < aItemList.Count; i++)
		{
			TID aItemTID = aItemList[i].getAttackItemTID();
			if(aItemTID == TID.TID_ATTACK_ITEM_UNIT || aItemTID == TID.TID_ATTACK_ITEM_SQUAD)
			{
				count+= aItemList[i].getStartCount();
			}
		}
		
		attackM.getBattleController().setUnitsInBattleCount(0, count);
	}
}
