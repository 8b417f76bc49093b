// Treasure chest prizes; only their kinds are used by the game.
public class TreasureChestSlotMachine
{
    public enum TreasureType
    {
        Item,
        Resource,
        Consumable,
    }
}
