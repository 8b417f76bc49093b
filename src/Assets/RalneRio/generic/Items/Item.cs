/*
 * Wraps an ItemModel row: most getters read the model, and the behaviour, built elsewhere, is
 * bound to this item in the constructor through init. setUsing keeps the item's use flag and the
 * behaviour's in step. The chest that a chest item opens is looked up in ChestModel by this item's
 * TID and level.
 */
using UnityEngine;

// An item of the player's inventory: its model row (ItemModel), what using it does (IItemBehavior)
// and, for a chest, the item model it holds. Empty and locked inventory slots are items too.
public class Item
{
    public ItemModel _model;

    private int _id;
    private int _fromCaravanID;
    private IItemBehavior _behavior;
    private ItemModel _containsItemModel;
    private bool _using;

    public Item(int id, int fromCaravanID, ItemModel model, IItemBehavior behavior)
    {
        _id = id;
        _fromCaravanID = fromCaravanID;
        _model = model;
        _behavior = behavior;
        // The behaviour must be non-null here, and the model too, since every getter reads it.
        _behavior.init(this, model);
    }

    public int getID()
    {
        return _id;
    }

    public ItemModel getModel()
    {
        return _model;
    }

    public TID getTID()
    {
        return _model.TID;
    }

    public int getlevel()
    {
        return _model.Level;
    }

    public string getName()
    {
        return _model.getName();
    }

    public string getDescription()
    {
        return _model.getDescription();
    }

    public IItemBehavior getBehavior()
    {
        return _behavior;
    }

    public string getCategory()
    {
        return _model.ItemCategory;
    }

    public int getCategoryCost()
    {
        return _model.CategoryCost;
    }

    public Sprite getCategorySprite()
    {
        // Loads the sprite from Resources on every call. The path is "gui/Dialogs/Items/" followed
        // by CardTypeImage, and a missing sprite gives null.
        return Resources.Load<Sprite>("gui/Dialogs/Items/" + _model.CardTypeImage);
    }

    public bool isEmpty()
    {
        return _model.TID == TID.TID_ITEM_EMPTY;
    }

    public bool isLock()
    {
        return _model.TID == TID.TID_ITEM_LOCK;
    }

    public bool isItem()
    {
        return !isEmpty() && !isLock();
    }

    public bool isInUse()
    {
        return _using;
    }

    public void setUsing(bool isUsing)
    {
        _using = isUsing;
        _behavior.setUse(isUsing);
    }

    // The chest (ChestModel) this chest item opens: the one whose ItemAssociated is this item.
    public TID getChestTID()
    {
        ChestModel chest = ChestModel.findByProperty("ItemAssociated", _model.TID, _model.Level);
        // With no matching chest it returns TID_ITEM_EMPTY, the same TID an empty slot has.
        return chest != null ? chest.TID : TID.TID_ITEM_EMPTY;
    }

    public ItemModel getContainsItemModel()
    {
        // Null until setContainsItemModel is called.
        return _containsItemModel;
    }

    public void setContainsItemModel(ItemModel model)
    {
        _containsItemModel = model;
    }

    public string debugItemBasicInfo()
    {
        return "id:" + _id + " tid:" + _model.TID + " level:" + _model.Level + " caravan:" + _fromCaravanID + " using:" + _using;
    }
}
