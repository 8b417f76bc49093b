/*
 * Builds the battle's deploy bar from the attack manager's AttackItems. init destroys the old
 * buttons, creates one spell or unit button per item in list order and selects the first. A
 * button's index equals its item's index. clickInUnitButton passes that index to performAction,
 * and onItemSpawn uses it to find the button to refresh. refresh shows a unit count or a mana cost
 * and enables a button only while its item can spawn. The item events are subscribed in init and
 * unsubscribed on re-init and on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

// The deploy bar of a battle: one SpawnButton per attack item; a press selects the item that the next tap drops.
public class UnitsButtonsManager : MonoBehaviour
{
    public SpawnUnitButton _unitButtonPrefab;
    public SpawnSpellButton _spellButtonPrefab;

    private readonly List<SpawnButton> _buttons = new List<SpawnButton>();
    private AttackItems _attackItems;

    private void Awake()
    {
        Singleton<AttackGUIManager>.Instance.setUnitButtonsManagers(this);
    }

    private void Start()
    {
        init(Singleton<BattleMap>.Instance.getAttackManager().getAttackItems());
    }

    public void init(AttackItems attackItems)
    {
        // Unsubscribing first means calling init again neither leaves handlers on the old
        // AttackItems nor adds duplicates on the same one.
        unRegister();
        for (int i = 0; i < _buttons.Count; i++)
        {
            Destroy(_buttons[i].gameObject);
        }
        _buttons.Clear();

        _attackItems = attackItems;
        // With null items the bar stays empty, without subscriptions, and _attackItems is null.
        if (_attackItems == null)
        {
            return;
        }
        IList<AttackItem> items = _attackItems.getItems();
        for (int i = 0; i < items.Count; i++)
        {
            AttackItem item = items[i];
            // A SpellItem gets the spell prefab and every other item the unit prefab.
            SpawnButton prefab = item is SpellItem ? (SpawnButton)_spellButtonPrefab : _unitButtonPrefab;
            SpawnButton button = Instantiate(prefab.gameObject).GetComponent<SpawnButton>();
            button.transform.SetParent(transform);
            // SetParent keeps the world scale by default, so the local scale is reset to one to
            // match the bar.
            button.transform.localScale = Vector3.one;
            button.init(this, i, item);
            button.setSprite(item.getCommonModel().getUISprite());
            // Squad items show no level.
            if (item.getAttackItemTID() != TID.TID_ATTACK_ITEM_SQUAD)
            {
                button.setLevel(item.getLevel());
            }
            button.setSelected(false);
            _buttons.Add(button);
            // Each button gets its count or cost and its enabled state before any event arrives.
            refresh(button);
        }
        _attackItems.OnItemSpawn += onItemSpawn;
        _attackItems.OnUpdateManaCounter += onManaChanged;
        if (_buttons.Count > 0)
        {
            // Selecting the first button also calls performAction(0) and doAction, so the first
            // item is ready to drop straight away.
            clickInUnitButton(_buttons[0]);
        }
    }

    public void clickInUnitButton(SpawnButton button)
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            // Exactly one button ends up selected: the one passed in.
            _buttons[i].setSelected(_buttons[i] == button);
        }
        _attackItems.performAction(button.getIndex());
        button.doAction();
    }

    public SpawnButton getSpawnButton(TID attackItemTID, TID tid)
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            AttackItem item = _buttons[i].getAttackItem();
            // Both the attack-item TID and the item's own TID must match. The first such button is
            // returned, or null if none matches.
            if (item.getAttackItemTID() == attackItemTID && item.getTID() == tid)
            {
                return _buttons[i];
            }
        }
        return null;
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    private void onItemSpawn(int selectedIndx, Point cell)
    {
        // Indexes outside the bar, such as -1, are ignored.
        if (selectedIndx >= 0 && selectedIndx < _buttons.Count)
        {
            refresh(_buttons[selectedIndx]);
        }
    }

    // Spells are paid with mana: any change may enable or disable them.
    private void onManaChanged(int mana)
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            if (_buttons[i].getAttackItem() is SpellItem)
            {
                refresh(_buttons[i]);
            }
        }
    }

    private void refresh(SpawnButton button)
    {
        AttackItem item = button.getAttackItem();
        SpawnUnitButton unitButton = button as SpawnUnitButton;
        SpellItem spell = item as SpellItem;
        if (unitButton != null)
        {
            // Unit buttons show their unit count, spell buttons their mana cost. Either way,
            // canSpawn then decides whether the button is enabled.
            unitButton.changeInNumUnits(item);
        }
        else if (spell != null)
        {
            button.setText(spell.getManaCost().ToString());
        }
        if (item.canSpawn())
        {
            button.enableButton();
        }
        else
        {
            button.disableButton();
        }
    }

    private void unRegister()
    {
        if (_attackItems != null)
        {
            _attackItems.OnItemSpawn -= onItemSpawn;
            _attackItems.OnUpdateManaCounter -= onManaChanged;
        }
    }

    private void OnDestroy()
    {
        unRegister();
    }
}
