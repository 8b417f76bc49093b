/*
 * Plays back a recorded battle. It builds attack items when buildings load, and once the battle
 * scene loads it sets the battle length from the replay log and loads the unit count. onGameClose
 * removes both subscriptions.
 */
using UnityEngine;
using GarnoVik.Replay;
using PelriTor.Framework.TriggerSys;

public class BattleReplayMode: BattleMode
{
	private ReplaySys replaySys;
	private MediaReplay mediaReplay;
	
	/// <summary>
	/// The pre-battle time is 5 seconds. The battle time of -1 is replaced by setTotalSec once the
	/// scene loads.
	/// </summary>
	public BattleReplayMode(BattleManager atkM): base(atkM, 5, -1)
	{
	    Singleton<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
	
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded+= onBattleMapSceneWasLoaded;		
	}
	
	private void onBattleMapSceneWasLoaded()
	{
		replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
		
		mediaReplay = replaySys.getMediaReplay();		
		
		ReplayLog replayLog = mediaReplay.getReplayLog();
		
		double battleStartTime = replayLog.getBattleStartTime();
		double battleCompleteTime = replayLog.getBattleCompleteTime();
		
		// Length is the recorded duration rounded up plus 3 seconds. For example, a start at 100.2
		// and completion at 160.7 gives Ceil(60.5) + 3 = 64.
		int timeNedeed = Mathf.CeilToInt((float)(battleCompleteTime - battleStartTime)) + 3;
	
		battleCtrl.getBattleInfo().setTotalSec(timeNedeed);
		
		loadUnitInBattleCount();
	}
	
	public override void onGameClose()
	{
		base.onGameClose();
	    Singleton<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
	
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}	
}
