using System.Collections.Generic;

// The items of one category that are active (in use) at the moment.
public class ItemCategory
{
    private List<Item> _activeItems = new List<Item>();

    public List<Item> getActiveItems()
    {
        return _activeItems;
    }

    public void add(Item item)
    {
        _activeItems.Add(item);
    }

    public bool remove(Item item)
    {
        return _activeItems.Remove(item);
    }

    public int getCategoryCost()
    {
        int cost = 0;
        for (int i = 0; i < _activeItems.Count; i++)
        {
            cost += _activeItems[i].getBehavior().getCategoryCost();
        }
        return cost;
    }
}
