// The mode a scene is opened in: the battle-map modes (as TID_BATTLE_MAP_OPEN_MODE_*) and the world map.
public enum EScene
{
    Village,
    Scout,
    Attack,
    Replay,
    BigMap
}
