// One prize of a treasure chest as the chest dialogs show it: a hero item, a resource or a consumable.
public interface ITreasureChestElement
{
    TreasureChestSlotMachine.TreasureType getTreasureType();

    // The prize's model row: a HeroItemModel or a TreasureChestResourceModel.
    object getModel();

    HeroItem getHeroItem();

    string getName();

    string getResourceName();

    int getAmount();
}
