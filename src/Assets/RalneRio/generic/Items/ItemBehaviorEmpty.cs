// Behaviour of an item whose model names none (empty and locked inventory slots, chests): it cannot be used.
public class ItemBehaviorEmpty : IItemBehavior
{
}
