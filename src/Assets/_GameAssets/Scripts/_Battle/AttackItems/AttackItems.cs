using System.Collections.Generic;

// The attacker's deploy bar of a battle: the items, which one is selected, and the mana that spells spend.
public class AttackItems
{
    public delegate void ItemSpawn(int selectedIndx, Point cell);
    public delegate void UpdateManaCounter(int mana);

    public event ItemSpawn OnItemSpawn;
    public event UpdateManaCounter OnUpdateManaCounter;

    private readonly List<AttackItem> _items = new List<AttackItem>();
    private int _selectedIndx = -1;
    private int _currentMana;
    private int _totalMana;

    public void addItem(AttackItem item)
    {
        item.setOwner(this);
        _items.Add(item);
    }

    public IList<AttackItem> getItems()
    {
        return _items;
    }

    public int getNumItems()
    {
        return _items.Count;
    }

    public void setSelectedIndx(int indx)
    {
        _selectedIndx = indx;
    }

    public int getSelectedIndx()
    {
        return _selectedIndx;
    }

    public AttackItem getItemSelected()
    {
        return _selectedIndx >= 0 && _selectedIndx < _items.Count ? _items[_selectedIndx] : null;
    }

    // A press on the button of item indx (also what a replay plays back).
    public void performAction(int indx)
    {
        setSelectedIndx(indx);
    }

    // The selected item has just been dropped at cell: count it, pay its mana and tell the recorder.
    public void spawnSelectedItem(Point cell)
    {
        AttackItem item = getItemSelected();
        if (item == null)
        {
            return;
        }
        SpellItem spell = item as SpellItem;
        if (spell != null)
        {
            setCurrentMana(_currentMana - spell.getManaCost());
        }
        item.spawn();
        if (OnItemSpawn != null)
        {
            OnItemSpawn(_selectedIndx, cell);
        }
    }

    public bool areUnitsLeft()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            TID type = _items[i].getAttackItemTID();
            if ((type == TID.TID_ATTACK_ITEM_UNIT || type == TID.TID_ATTACK_ITEM_SQUAD) && _items[i].getRemainingCount() > 0)
            {
                return true;
            }
        }
        return false;
    }

    public int getCurrentMana()
    {
        return _currentMana;
    }

    public void setCurrentMana(int mana)
    {
        _currentMana = mana < 0 ? 0 : mana;
        if (OnUpdateManaCounter != null)
        {
            OnUpdateManaCounter(_currentMana);
        }
    }

    // Mana stolen from the defender's buildings during the battle.
    public void addMana(int amount)
    {
        setCurrentMana(_currentMana + amount);
    }

    public int getTotalMana()
    {
        return _totalMana;
    }

    public void setTotalMana(int totalMana)
    {
        _totalMana = totalMana;
    }

    public void clear()
    {
        _items.Clear();
        _selectedIndx = -1;
        _currentMana = 0;
        _totalMana = 0;
    }
}
