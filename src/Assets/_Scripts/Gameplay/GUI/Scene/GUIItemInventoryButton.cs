/*
 * Inventory button whose badge counts the items whose model ContainsItem. Awake resolves the badge
 * children and subscribes to the battle-map load event. Each load hooks the main player's
 * inventory change event and recounts, and every later inventory change recounts again. The base
 * class handles which scenes show the button.
 */
using UnityEngine;
using TMPro;

public class GUIItemInventoryButton : GUISceneActivation
{
    private GameObject _chestAmountContainer;
    
    private TextMeshProUGUI _chestAmount;
  
    protected override void Awake()
    {
        base.Awake();
        
        _chestAmountContainer = transform.Find("NotificationBadge").gameObject;
        _chestAmount = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();

        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onFinishLoad;
    }

    void onFinishLoad()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += onItemChange;
        checkChestAmount();
    }

    void onItemChange(int index, Item item)
    {
        checkChestAmount();
    }

    void checkChestAmount()
    {
        // If the badge object has been destroyed, the handler unsubscribes itself from the
        // inventory and stops.
        if (_chestAmountContainer == null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
            return;
        }

        ItemInventory inventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
        bool moreAvailable = false;
        Item item;
        int itemCount = 0;
        // The loop ends at the first entry that neither contains an item nor is an item, so
        // entries after it are not counted. For example, [chest, empty, chest] gives 1.
        for (int i = 0; i < inventory.getAllItems().Count && !moreAvailable; i++)
        {
            item = inventory.getAllItems()[i];
            if (item._model.ContainsItem)
            {
                itemCount++;
            }
            else if (!item.isItem())
            {
                moreAvailable = true;
            }
        }
        
        // With no such items the badge is hidden and its text cleared.
        if (itemCount > 0)
        {
            _chestAmountContainer.SetActive(true);
            _chestAmount.text = itemCount.ToString();
        }
        else
        {
            _chestAmountContainer.SetActive(false);
            _chestAmount.text = string.Empty;
        }
    }
    
    protected override void OnDestroy()
    {
        // Unsubscription is skipped during a reload or quit, including the base class's part.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        
        base.OnDestroy();
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onFinishLoad;
    }
}
