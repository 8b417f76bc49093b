// Resource kinds a player holds, GEMS first (the game indexes arrays of them from 0 and loops over the first eight);
// ResourceManager walks them from GEMS up to SIZE; NONE, past SIZE, is what an unreadable name parses to.
public enum EResource
{
    GEMS,
    GOLD,
    FOOD,
    MANA,
    IRON,
    STONES,
    EXPERIENCE,
    POBLATION,
    BUILDER,
    SIZE,
    NONE
}
