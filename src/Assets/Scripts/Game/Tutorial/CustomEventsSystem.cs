/*
 * Each public method fixes one event name and, where the event carries values, builds them into
 * space-separated name=value pairs. It then hands both to send, which joins them into a single log
 * line.
 */
using UnityEngine;

// Analytics events of the game. There is no analytics service: each event is written to the log.
public static class CustomEventsSystem
{
	public static void sendEvent_tutorial_step01_deploy_units()
	{
		send("tutorial_step01_deploy_units");
	}

	public static void sendEvent_tutorial_step02_goToMap()
	{
		send("tutorial_step02_goToMap");
	}

	public static void sendEvent_tutorial_step03_goVillage()
	{
		send("tutorial_step03_goVillage");
	}

	public static void sendEvent_tutorial_step04_trainArmy()
	{
		send("tutorial_step04_trainArmy");
	}

	public static void sendEvent_tutorial_step05_buildTower()
	{
		send("tutorial_step05_buildTower");
	}

	public static void sendEvent_tutorial_step06_playerName()
	{
		send("tutorial_step06_playerName");
	}

	public static void sendEvent_player_reach_level(int level)
	{
		send("player_reach_level", "level=" + level);
	}

	public static void sendEvent_join_clan_first_time()
	{
		send("join_clan_first_time");
	}

	public static void sendEvent_honor_gems_collected(int honorIndx)
	{
		send("honor_gems_collected", "honor=" + honorIndx);
	}

	public static void sendEvent_end_battle(int percDestroyed, string battleMode, int playerLevel, int sentUnits, int usedMana, int goldLooted, int foodLooted)
	{
		send("end_battle", "destroyed=" + percDestroyed + " mode=" + battleMode + " level=" + playerLevel + " units=" + sentUnits
			+ " mana=" + usedMana + " gold=" + goldLooted + " food=" + foodLooted);
	}

	private static void send(string eventName, string parameters = "")
	{
		// The parameters are added after a space only when they are non-empty, so a step event
		// logs as "[event] tutorial_step01_deploy_units" and sendEvent_player_reach_level(5) logs
		// as "[event] player_reach_level level=5".
		Debug.Log("[event] " + eventName + (parameters.Length > 0 ? " " + parameters : string.Empty));
	}
}
