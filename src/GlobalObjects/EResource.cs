// Resource kinds a player holds; ResourceManager walks them from GEMS up to SIZE; NONE is also what an unreadable name parses to.
public enum EResource
{
    NONE,
    GEMS,
    GOLD,
    FOOD,
    MANA,
    IRON,
    STONES,
    EXPERIENCE,
    POBLATION,
    BUILDER,
    SIZE
}
