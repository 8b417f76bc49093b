/*
 * Decides whether a player may be attacked: false while GlobalTimePlanner reports the player's
 * shield timer unfinished, logging the remaining seconds and the battle-map player's name.
 */
using UnityEngine;

public static class FakeServerDebug
{
    public static bool canAttack(Player player)
    {
        bool canAttack = true;
        string targetPlayerName = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
        if (!SingletonEntity<GlobalTimePlanner>.Instance.isComplete(player.getPlayerInfo().getShieldCT()))
        {
            Debug.Log("Cannot Attack player: " + targetPlayerName + ". Remaining ShieldTime: " + SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(player.getPlayerInfo().getShieldCT()));
            canAttack = false;
        }
        return canAttack;
    }
}
