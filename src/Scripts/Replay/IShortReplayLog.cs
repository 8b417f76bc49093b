/*
 * Read-only summary of one battle replay: its ID and state, each side's identity, level, honor,
 * crowns and clan, then the outcome, resources and attack items. Crown results come in pairs
 * through out parameters, attacker first.
 */
using System.Collections.Generic;

namespace GarnoVik.Replay
{
	public interface IShortReplayLog
	{
		string getReplayID();
		ReplayLog.State getState();

		string getAttackerID();
		string getAttackerName();
		int getAttackerLevel();
		int getAttackerHonor();
		int getAttackerCrowns();
		ClanInfo getAtkClanInfo();

		string getDefenderID();
		string getDefenderName();
		int getDefenderLevel();
		int getDefenderHonor();
		int getDefenderCrowns();
		ClanInfo getDefClanInfo();

		bool isAttackReplay();
		bool isVictory();
		double getBattleTimeAgo();
		float getBattlePercentage();
		int getGold();
		int getFood();
		int getStones();
		IList<AttackItem> getAttackItems();
		void getCrownsAfterBattle(out int newAtkCrowns, out int newDefCrowns);
		void getCrownsBattleDiff(out int atkCrownsDiff, out int defCrownsDiff);
	}
}
