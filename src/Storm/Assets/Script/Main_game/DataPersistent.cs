/// <summary>
/// Maintains one instance of both players part of this particular application instance:
/// the main player and the other player.
/// </summary>
public class DataPersistent : Singleton<DataPersistent>
{
    public delegate void PlayerLoaded(Player p, bool mainP);

    public event PlayerLoaded OnPlayerWasLoaded;

    /// <summary>
    /// This field is used to mark the main player in the game. In the main base.
    /// </summary>
    private const int MAIN_PLAYER = 0;

    /// <summary>
    /// This field is used to mark another player in the game. In the home base.
    /// </summary>
    private const int OTHER_PLAYER = 1;

    /// <summary>
    /// Index into players. It starts at 0, so it means the main player until
    /// updatePlayerOfTheBattleMap is called.
    /// </summary>
    private int battleMapPlayer;
    private Player[] players = new Player[2];

    /// <summary>
    /// Sets the main or the other player, disposing the one it replaces.
    /// <param name="player">Reference to the Player instance.</param>
    /// </summary>
    public void setPlayer(Player player, bool isMainPlayer)
    {
        if(isMainPlayer)
        {
            if (players[MAIN_PLAYER] != null)
            {
                // The replaced player is disposed before its slot is overwritten.
                players[MAIN_PLAYER].dispose();
            }

            players[MAIN_PLAYER] = player;
        }
        else
        {
            if (players[OTHER_PLAYER] != null)
            {
                players[OTHER_PLAYER].dispose();
            }

            players[OTHER_PLAYER] = player;
        }

        // Listeners run after the slot is updated, so the getters already return the new player.
        // The event fires for null players too.
        if (OnPlayerWasLoaded != null)
        {
            OnPlayerWasLoaded(player, isMainPlayer);
        }
    }

    public Player getOtherPlayer()
    {
        return players[OTHER_PLAYER];
    }

    public Player getMainPlayer()
    {
        return players[MAIN_PLAYER];
    }

    public Player getPlayerOfTheBattleMap()
    {
        // Null if that slot has never been set.
        return players[battleMapPlayer];
    }

    public void updatePlayerOfTheBattleMap(bool isMainPlayerBase)
    {
		/* Discribe where the battle is taking palce, 0 is for the main player, 
		 * 1 for the another player (the rest) */
        battleMapPlayer = isMainPlayerBase ?  MAIN_PLAYER : OTHER_PLAYER;
    }
}
