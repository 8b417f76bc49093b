// Game class (world map): the main player's fire teleport to the volcano area; a quest trigger opens it (TeleportVolcanoOneTR).
public class Teleport
{
    public delegate void StateChanged(bool active);
    public event StateChanged OnStateChanged;

    // The command name the game server knows the teleport by (sent over the socket).
    public const string TELEPORT_CMD = "Teleport";

    private Player player;
    private bool active;

    public Teleport(Player player)
    {
        this.player = player;
    }

    public bool isActive()
    {
        return active;
    }

    public void setActive(bool active)
    {
        if (this.active == active)
        {
            return;
        }
        this.active = active;
        if (OnStateChanged != null)
        {
            OnStateChanged(active);
        }
    }

    // Asks the server to move the base, then reloads the world map around it (clouds transition).
    public void teleport()
    {
        if (!active || !player.isMainPlayer())
        {
            return;
        }
        GarnoVik.Game.Client.emitCmd(TELEPORT_CMD);
        Singleton<SceneManager>.Instance.loadBigMapScene();
    }
}
