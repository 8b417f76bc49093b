/*
 * Holds the player's item slots and the items in use. Slots before _indexStartLocked are open (an
 * item or an empty placeholder) and the rest are locked; removing or activating puts a new empty
 * placeholder in the slot, and the open range is re-sorted so items come first. Activation moves
 * an item into its category's ItemCategory after canActivate checks the capacity that
 * updateActiveValues recomputes: population for units, summed building costs against a fixed cap
 * for buildings. Slot changes raise OnItemChange with the slot index, or -1 for active items, and
 * changes to active items raise OnActiveItemChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The player's item inventory: MAX_NUM_STORAGES slots, each holding an item, an empty item or, from
// indexStartLocked on, a locked one that gems unlock. Used items leave their slot for the active
// items of their category, which share the category's capacity.
public class ItemInventory
{
    public const int MAX_NUM_STORAGES = 20;
    public const int FIRST_UNLOCK_GEMS = 20;
    public const int UNLOCK_GEMS_STEP = 20;
    public const int INITIAL_OPEN_STORAGES = 5;
    public const int MAX_ACTIVE_BUILDINGS_COST = 10;

    public delegate void ItemChange(int index, Item item);
    public delegate void ActiveItemChange();

    public event ItemChange OnItemChange;
    public event ActiveItemChange OnActiveItemChange;

    private List<Item> _items;
    private int _indexStartLocked;
    /// <summary>
    /// One ItemCategory for every category value from UNITS up to, but not including, SIZE, all
    /// created in the constructor.
    /// </summary>
    private Dictionary<EItemCategory, ItemCategory> _activeItems;
    /// <summary>
    /// Indexed by category value; only updateActiveValues fills these, and only for UNITS and
    /// BUILDINGS.
    /// </summary>
    private int[] _curActive;
    private int[] _maxActive;

    public ItemInventory()
    {
        _items = new List<Item>(MAX_NUM_STORAGES);
        _activeItems = new Dictionary<EItemCategory, ItemCategory>();
        for (EItemCategory cat = EItemCategory.UNITS; cat != EItemCategory.SIZE; cat++)
        {
            _activeItems[cat] = new ItemCategory();
        }
        _curActive = new int[(int)EItemCategory.SIZE];
        _maxActive = new int[(int)EItemCategory.SIZE];
        _indexStartLocked = INITIAL_OPEN_STORAGES;
        for (int i = 0; i < MAX_NUM_STORAGES; i++)
        {
            _items.Add(i < _indexStartLocked ? createEmpty() : createLock());
        }
    }

    public static EItemCategory EItemCategoryFromString(string category)
    {
        // Upper-cases the name before parsing, so "units" maps to UNITS; a name that matches no
        // value makes Enum.Parse throw.
        return (EItemCategory)Enum.Parse(typeof(EItemCategory), category.ToUpper());
    }

    public int getMaxNumStorages()
    {
        return MAX_NUM_STORAGES;
    }

    public int getIndexStartLocked()
    {
        return _indexStartLocked;
    }

    public void setIndexStartLocked(int index)
    {
        // The index is clamped to 0..MAX_NUM_STORAGES. Slots past the new boundary become locked
        // only when they are empty, so held items stay, and locked slots before it become empty.
        _indexStartLocked = Mathf.Clamp(index, 0, MAX_NUM_STORAGES);
        for (int i = 0; i < MAX_NUM_STORAGES; i++)
        {
            if (i >= _indexStartLocked && _items[i].isEmpty())
            {
                _items[i] = createLock();
            }
            else if (i < _indexStartLocked && _items[i].isLock())
            {
                _items[i] = createEmpty();
            }
        }
    }

    // A copy of the slots, in order.
    public List<Item> getAllItems()
    {
        return new List<Item>(_items);
    }

    // The items held in the slots, without empty and locked ones.
    public List<Item> getItems()
    {
        return _items.FindAll(item => item.isItem());
    }

    public List<Item> getAllItemsByCategory(EItemCategory category)
    {
        return _items.FindAll(item => item.isItem() && EItemCategoryFromString(item.getCategory()) == category);
    }

    public Item getItemByPos(int pos)
    {
        return _items[pos];
    }

    public void setItemAtPos(int pos, Item item)
    {
        // Replaces the slot without sorting, unlike addNewItemToList and removeItem.
        _items[pos] = item;
        notifyItemChange(pos, item);
    }

    public bool isFull()
    {
        // Only empty slots count as room; locked slots don't.
        return _items.FindIndex(item => item.isEmpty()) < 0;
    }

    public void addNewItemToList(Item item, bool makeSort)
    {
        // The first empty slot; when the open range is sorted, this is the slot right after the
        // last item.
        int pos = _items.FindIndex(slot => slot.isEmpty());
        if (pos < 0)
        {
            Debug.LogError("ItemInventory::addNewItemToList inventory full, item lost: " + item.debugItemBasicInfo());
            return;
        }
        _items[pos] = item;
        if (makeSort)
        {
            sort();
            // Sorting can move the new item, so its index is looked up again for the notification.
            pos = _items.IndexOf(item);
        }
        notifyItemChange(pos, item);
    }

    public void removeItem(int index, bool makeSort)
    {
        Item removed = _items[index];
        _items[index] = createEmpty();
        if (makeSort)
        {
            sort();
        }
        // The notification carries the old index and the removed item, even when sorting moved
        // other slots.
        notifyItemChange(index, removed);
    }

    public void destroyItem(int index)
    {
        removeItem(index, true);
    }

    // Destroys an active item (its time ran out, or the player threw it away) or one in a slot.
    public void destroyItem(Item item)
    {
        foreach (ItemCategory category in _activeItems.Values)
        {
            if (category.remove(item))
            {
                // Thrown away before its time: its time planner goes and its effect ends (at its time, the behaviour has ended it).
                TimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(item.getID());
                if (planner != null && planner.remainingTotalTimeSec > 0)
                {
                    SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(planner);
                    item.getBehavior().finish();
                }
                item.setUsing(false);
                // Recomputed before notifying so listeners read the new counts.
                updateActiveValues();
                notifyActiveItemChange();
                // -1 marks a change to an active item rather than to a slot.
                notifyItemChange(-1, item);
                return;
            }
        }

        int index = _items.IndexOf(item);
        if (index >= 0)
        {
            removeItem(index, true);
        }
    }

    public int getFirstUnlockAmount()
    {
        // With 5 slots open at the start, the first unlock costs 20 gems; after two unlocks
        // (_indexStartLocked 7) the next costs 20 + 2 * 20 = 60.
        return FIRST_UNLOCK_GEMS + Mathf.Max(0, _indexStartLocked - INITIAL_OPEN_STORAGES) * UNLOCK_GEMS_STEP;
    }

    // Slots are unlocked in order: unlocking any locked slot opens the first locked one.
    public void unlockItem(int index)
    {
        // An index that is already open does nothing, and so does a call when no locked slot is
        // left.
        if (index < _indexStartLocked || _indexStartLocked >= MAX_NUM_STORAGES)
        {
            return;
        }
        // With _indexStartLocked at 5, unlocking slot 12 opens slot 5 and moves the boundary to 6.
        _items[_indexStartLocked] = createEmpty();
        _indexStartLocked++;
        notifyItemChange(_indexStartLocked - 1, _items[_indexStartLocked - 1]);
    }

    // Whether the item in the slot fits in what is left of its category's capacity.
    public bool canActivate(int index)
    {
        Item item = _items[index];
        // Empty slots, locked slots and chests (ContainsItem) can't be activated.
        if (!item.isItem() || item._model.ContainsItem)
        {
            return false;
        }
        // Refreshed first so the check uses the current population and building costs.
        updateActiveValues();
        int cat = (int)EItemCategoryFromString(item.getCategory());
        // A building item of cost 3 with 8 already in use gives 8 + 3 = 11, which is over 10, so
        // it is refused; a cost of 2 would fit exactly.
        return _curActive[cat] + item.getCategoryCost() <= _maxActive[cat];
    }

    public bool canUse(int index)
    {
        return _items[index].getBehavior().canUse();
    }

    public bool useItem(int index)
    {
        return _items[index].getBehavior().useItem();
    }

    // Moves the item of the slot to the active items.
    public void activateItem(int index)
    {
        Item item = _items[index];
        item.setUsing(true);
        // The slot is emptied and the open range sorted before the item joins the active items;
        // the notification still uses the old index.
        _items[index] = createEmpty();
        sort();
        addItemToActive(item);
        notifyItemChange(index, item);
    }

    public void addItemToActive(Item item)
    {
        _activeItems[EItemCategoryFromString(item.getCategory())].add(item);
        updateActiveValues();
        notifyActiveItemChange();
    }

    public IDictionary<EItemCategory, ItemCategory> getAllActiveItems()
    {
        return _activeItems;
    }

    // Units from items take housing space; buildings from items share MAX_ACTIVE_BUILDINGS_COST.
    public void updateActiveValues()
    {
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        // For units the counts come from the player's whole population, not only from active unit
        // items.
        _curActive[(int)EItemCategory.UNITS] = resources.getCurrentValue(EResource.POBLATION);
        _maxActive[(int)EItemCategory.UNITS] = resources.getMaxValue(EResource.POBLATION);
        _curActive[(int)EItemCategory.BUILDINGS] = _activeItems[EItemCategory.BUILDINGS].getCategoryCost();
        _maxActive[(int)EItemCategory.BUILDINGS] = MAX_ACTIVE_BUILDINGS_COST;
    }

    public int getCurActiveItem(EItemCategory category)
    {
        return _curActive[(int)category];
    }

    public int getMaxActiveItem(EItemCategory category)
    {
        return _maxActive[(int)category];
    }

    public void onGameClose()
    {
        // Drops every listener so no handler is called after the game closes.
        OnItemChange = null;
        OnActiveItemChange = null;
    }

    public void dispose()
    {
        onGameClose();
    }

    // Items first (chests before the rest, then by category, kind and level), then the empty slots;
    // locked slots keep their places at the end.
    private void sort()
    {
        // Only the open range is taken, so locked slots keep their places.
        List<Item> open = _items.GetRange(0, _indexStartLocked);
        open.Sort(compare);
        for (int i = 0; i < open.Count; i++)
        {
            _items[i] = open[i];
        }
    }

    private static int compare(Item a, Item b)
    {
        // Items come before non-items; two non-items compare as equal, so empty slots are not
        // ordered among themselves.
        if (a.isItem() != b.isItem())
        {
            return a.isItem() ? -1 : 1;
        }
        if (!a.isItem())
        {
            return 0;
        }
        if (a._model.ContainsItem != b._model.ContainsItem)
        {
            return a._model.ContainsItem ? -1 : 1;
        }
        // Ordinal compare of category names, then TID, then level as tie-breakers.
        int res = string.Compare(a.getCategory(), b.getCategory(), StringComparison.Ordinal);
        if (res == 0)
        {
            res = a.getTID().CompareTo(b.getTID());
        }
        if (res == 0)
        {
            res = a.getlevel().CompareTo(b.getlevel());
        }
        return res;
    }

    private static Item createEmpty()
    {
        // Each call builds a new placeholder from the empty model, with a behaviour that can't be
        // used.
        return new Item(0, 0, BaseModel<ItemModel>.getByTID(TID.TID_ITEM_EMPTY), new ItemBehaviorEmpty());
    }

    private static Item createLock()
    {
        return new Item(0, 0, BaseModel<ItemModel>.getByTID(TID.TID_ITEM_LOCK), new ItemBehaviorEmpty());
    }

    private void notifyItemChange(int index, Item item)
    {
        // Checked because no listener may be registered, and onGameClose clears them.
        if (OnItemChange != null)
        {
            OnItemChange(index, item);
        }
    }

    private void notifyActiveItemChange()
    {
        if (OnActiveItemChange != null)
        {
            OnActiveItemChange();
        }
    }
}
