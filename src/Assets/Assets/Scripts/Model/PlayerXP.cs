/*
 * Adds experience to a player, levelling up at most once per call even when the sum passes several
 * thresholds.
 */
using UnityEngine;

public class PlayerXP
{
	private Player player;
	public PlayerXP(Player p)
	{
		this.player = p;
	}

	public void incXP(int xp)
	{
		Player.PlayerInfo pInfo = player.getPlayerInfo ();
		int pLevel = pInfo.getPlayerLevel ();
		int pXP = pInfo.getPlayerXP ();

		int sumXP = pXP + xp;
		int levelMaxXp = PowerLevelExperienceModel.FindByName (pLevel.ToString(), 1).MaxExp;
		// Excess XP carries over, e.g. 90 of a 100 max plus 30 leaves 20 at the next level. The
		// level is set on PlayerInfo directly, so Player.OnPlayerLevelUp and its effect do not
		// fire here.
		if(sumXP >= levelMaxXp)
		{
			pInfo.setPlayerXP(sumXP - levelMaxXp);
			pInfo.setPlayerLevel(pLevel+1);
			Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(2, string.Empty,-1,pInfo.getPlayerLevel());
		}
		else
		{	
			pInfo.setPlayerXP(sumXP);
		}
	}
}
