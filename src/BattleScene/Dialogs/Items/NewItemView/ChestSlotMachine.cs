// The roulette shown when a chest item is opened: a strip of NUM_ELEMENTS item models that stops,
// after SPIN_TIME seconds, on the item the chest holds. The items beside it are near misses.
// The chest item's id seeds the strip, so the same chest always shows the same strip.
public class ChestSlotMachine
{
    public const int NUM_ELEMENTS = 40;
    public const int END_POS = NUM_ELEMENTS - 5;
    public const float SPIN_TIME = 5f;

    private ItemModel[] _elements;
    private ItemModel _selected;

    public ChestSlotMachine(int itemID, TID chestTID, int level, ItemModel containsItemModel, ItemInventory itemInventory)
    {
        ChestModel chest = BaseModel<ChestModel>.getByTID(chestTID, level);
        ChestProb prob = new ChestProb(new System.Random(itemID));

        _selected = containsItemModel != null ? containsItemModel : prob.getBestItemModel(chest, ChestProb.ProbType.Choosen);

        _elements = new ItemModel[NUM_ELEMENTS];
        for (int i = 0; i < NUM_ELEMENTS; i++)
        {
            if (i == END_POS)
            {
                _elements[i] = _selected;
            }
            else if (i == END_POS - 1 || i == END_POS + 1)
            {
                _elements[i] = prob.getBestItemModel(chest, ChestProb.ProbType.CloseCall);
            }
            else
            {
                _elements[i] = prob.getBestItemModel(chest, ChestProb.ProbType.Others);
            }
        }
    }

    public ItemModel[] getElements()
    {
        return _elements;
    }

    public ItemModel getElementSelected()
    {
        return _selected;
    }

    public int getEndPos()
    {
        return END_POS;
    }

    public float getTime()
    {
        return SPIN_TIME;
    }
}
