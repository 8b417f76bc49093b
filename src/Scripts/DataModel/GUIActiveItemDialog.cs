/*
 * Runs the dialog that lists the player's active inventory items by category, with a
 * current/maximum counter for each category, plus the row component for each listed item. The
 * dialog finds one counter label and one list per category by building child paths from the
 * lower-cased category names. It fills the lists from the inventory's active items when shown and
 * clears them when hidden. Each row comes from a pool and shows the item's model, cost, category
 * sprite and, for non-unit items, a remaining-time countdown; it can also flip between the item
 * view and its description. Destroying an item goes through a confirmation dialog: the remembered
 * item is removed from the inventory, a DestroyItem command with its ID is sent, and its row is
 * removed before the counters refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class GUIActiveItemDialog : GUIElement
{
    /// <summary>
    /// Keyed by every category from UNITS up to, but not including, SIZE; filled in initElements.
    /// </summary>
    public Dictionary<EItemCategory, TextMeshProUGUI> _activeAmounts;
    public Dictionary<EItemCategory, UIList> _listActiveElement;

    /// <summary>
    /// Item waiting for confirmation in the destroy flow; set by clickInDestroyItem and read by
    /// acceptDestroy.
    /// </summary>
    private Item _lastItem;
    private EItemCategory _lastCat;

    protected override void Awake()
    {
        base.Awake();
        _activeAmounts = new Dictionary<EItemCategory, TextMeshProUGUI>();
        _listActiveElement = new Dictionary<EItemCategory, UIList>();
        initElements();

        // Registration comes after the lookups, so both dictionaries are already filled.
        _GUIManager.setActiveItemDialog(this);
    }

    public void initElements()
    {
        StringBuilder sb = new StringBuilder();
        // Steps through enum values from UNITS until the SIZE sentinel; for UNITS the counter path
        // is "Dialog/Content/TopPanel/units/amount".
        for (EItemCategory enumTmp = EItemCategory.UNITS; enumTmp != EItemCategory.SIZE; enumTmp++)
        {
            sb.Append("Dialog/Content/TopPanel/")
            .Append(enumTmp.ToString().ToLower())
            .Append("/amount");
            _activeAmounts[enumTmp] = transform.Find(sb.ToString()).GetComponent<TextMeshProUGUI>();
            // Resetting the builder keeps the next path from starting with the previous one.
            sb.Length = 0;

            sb.Append("Dialog/Content/BotPanel/")
            .Append(enumTmp.ToString().ToLower())
            .Append("/Category/Scroll/List");
            _listActiveElement[enumTmp] = transform.Find(sb.ToString()).GetComponent<UIList>();
            sb.Length = 0;
        }
    }

    public void generateItemsList()
    {
        List<Item> itemsList;

        // Only categories returned by getAllActiveItems get rows; a key that initElements did not
        // add would make the dictionary lookup throw KeyNotFoundException.
        foreach (KeyValuePair<EItemCategory, ItemCategory> itemsCat in Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllActiveItems())
        {
            itemsList = itemsCat.Value.getActiveItems();

            for (int i = 0; i < itemsList.Count; i++)
            {
                generateItemElement(itemsList[i], _listActiveElement[itemsCat.Key].transform);
            }
            // Reposition and resize run once per category, after all of its rows are in.
            _listActiveElement[itemsCat.Key].Reposition(false);
            _listActiveElement[itemsCat.Key].resize();
        }
    }
    GUIActiveItemElement generateItemElement(Item item, Transform parent)
    {
        // Rows come from a pool, and init is passed this dialog so the row can forward its info
        // and remove clicks.
        GUIActiveItemElement itemElement = PoolSystem.guiInventoryActiveItemPrefabPool.newObject().GetComponent<GUIActiveItemElement>();
        itemElement.transform.SetParent(parent);
        itemElement.transform.localScale = Vector3.one;
        itemElement.init(this);
        itemElement.updateData(item);

        return itemElement;
    }

    public void updateItemList()
    {

    }

    public void clickInBack()
    {
        hide();
    }

    public void clickInDestroyItem(Item item)
    {
        _lastItem = item;
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.oneButton = false;
        info.headerText = TID.TID_DELETE_ITEM_HEADER;
        info.mainText = TID.TID_DELETE_ITEM;
        info.acceptMethod = acceptDestroy;

        Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    public void addListeners()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().
            getItemInventory().OnItemChange += onItemChange;
    }

    public void removeListeners()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().
             getItemInventory().OnItemChange -= onItemChange;
    }

    void acceptDestroy()
    {
        Debug.Log("acept to destory "+_lastItem.getName());
        Singleton<DataPersistent>.Instance.getMainPlayer()
            .getItemInventory().destroyItem(_lastItem);
        // The local inventory is updated first, then the server command is sent with the ID as a
        // string argument.
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.DestroyItem, _lastItem.getID().ToString());

        // The category is parsed from the model's category string so that only that list is
        // touched.
        EItemCategory itemCat = ItemInventory.EItemCategoryFromString(_lastItem.getModel().ItemCategory);
        refreshListCat(itemCat);
    }

    void refreshListCat(EItemCategory itemCat)        
    {
        _lastCat = itemCat;
        GUIActiveItemElement itemElement = null;

        // Stops at the row whose item is the same reference as _lastItem.
        foreach (Transform child in _listActiveElement[itemCat].transform)
        {
           itemElement = child.GetComponent<GUIActiveItemElement>();
           if (itemElement.getItem() == _lastItem)
               break;
        }

        // itemElement stays null only when the category list has no children.
        if (itemElement != null)
        {
            // Destroy takes effect at the end of the frame, so detaching first takes the row out
            // of the list at once and Reposition below lays out only the remaining rows.
            itemElement.transform.SetParent(null);
            Destroy(itemElement.gameObject);
        }

        _listActiveElement[_lastCat].Reposition(false);
        _listActiveElement[_lastCat].resize();

        updateActiveCounters();
    }

    /// <summary>
    /// The index and item are ignored; any inventory change refreshes all counters.
    /// </summary>
    void onItemChange(int index, Item item)
    {
        updateActiveCounters();
    }

    void clearList()
    {
        for (EItemCategory enumTmp = EItemCategory.UNITS; enumTmp != EItemCategory.SIZE; enumTmp++)
        {
            foreach (Transform child in _listActiveElement[enumTmp].transform)
            {
                // Destroy is deferred to the end of the frame, so destroying children inside this
                // loop does not disturb the iteration.
                Destroy(child.gameObject);
            }
        }
    }

    void updateActiveCounters()
    {
        // The inventory recomputes its active values before they are read, so the counters reflect
        // the latest change.
        Singleton<DataPersistent>.Instance.getMainPlayer()
            .getItemInventory().updateActiveValues();
        int cur = 0;
        int max = 0;
        for (EItemCategory enumTmp = EItemCategory.UNITS; enumTmp != EItemCategory.SIZE; enumTmp++)
        {
            cur = Singleton<DataPersistent>.Instance.getMainPlayer()
                .getItemInventory().getCurActiveItem(enumTmp);
            max = Singleton<DataPersistent>.Instance.getMainPlayer()
                .getItemInventory().getMaxActiveItem(enumTmp);

            // Shown as current/maximum; for example, 2 active items with a limit of 5 reads "2/5".
            _activeAmounts[enumTmp].text= cur+"/"+max;
        }
    }


    public override void show(bool addToPopUpOpen = true)
    {
        // Rows are built on every show and cleared by hide, so each opening reflects the current
        // inventory.
        generateItemsList();
        updateActiveCounters();
        base.show();
    }

    public override void hide()
    {
        clearList();
        base.hide();
    }

    void OnDisable()
    {
        // Disabling the object also tells the GUI manager to hide the dialog and drops the
        // inventory subscription.
        _GUIManager.hideDialog();
        removeListeners();
    }

    void OnDestroy()
    {
        // During a reload or an application quit, it returns without touching DataPersistent.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        removeListeners();
    }

    public void clickInInfo(ItemModel itemModel)
    {
        // The info dialog receives the item's spawn model, not the item model itself.
        ICommonModel commonModel = itemModel.getModelItemSpawn();
        _GUIManager.openDialog("GUIInfoDataDialog", commonModel);
    }
}

public class GUIActiveItemElement : MonoBehaviour
{
    /// <summary>
    /// Owning dialog that receives this row's info and remove clicks.
    /// </summary>
    GUIActiveItemDialog _parent;
    GUIItemItemNormal _normalObject;
    Item _item;
    TextMeshProUGUI _categoryCost = null;
    UnityEngine.UI.Image _imageCategory = null;

    GameObject _timeObject;
    TextMeshProUGUI _remainingTime = null;
    TimePlanner _timePlan;

    /// <summary>
    /// Guards the child lookups, so a pooled row that is reused only updates _parent.
    /// </summary>
    bool _initialized = false;
    Transform _itemTransform;
    Transform _infoTransform;
    TextMeshProUGUI _infoText;

    public bool _showingInfo = false;
    public bool _doingAnim = false;
    public float _animTime = 0.3f;

    public void init(GUIActiveItemDialog dialog)
    {
        _parent = dialog;
        if (_initialized)
            return;

        _normalObject = transform.Find("Item/ItemElementNormal").GetComponent<GUIItemItemNormal>();
        _normalObject.init(null, 0);

        _itemTransform = transform.Find("Item");
        _infoTransform = transform.Find("ItemInfo");
        _infoText = _infoTransform.Find("Text").GetComponent<TextMeshProUGUI>();
        // Starts on the item view; the description panel stays hidden until a flip.
        _infoTransform.gameObject.SetActive(false);
        _imageCategory = transform.Find("CategoryImage").GetComponent<UnityEngine.UI.Image>();
        _categoryCost = transform.Find("CategoryCost").GetComponent<TextMeshProUGUI>();

        _timeObject = transform.Find("RemainingTime").gameObject;
        _remainingTime = transform.Find("RemainingTime/Remaining").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public void updateData(Item item)
    {
        TimePlanner _tmpTP = item.getBehavior().getTimePlanner();

        // Compares the upper-cased category with the UNITS name. Unit items hide the countdown;
        // every other category shows it and looks up the shared time planner by the item planner's
        // id.
        if (item.getCategory().ToUpper().CompareTo(EItemCategory.UNITS.ToString()) != 0)
        {
            _timeObject.SetActive(true);
            _timePlan = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(_tmpTP.id);
        }
        else
        {
            _timeObject.SetActive(false);
        }


        _item = item;
        _normalObject.updateData(item.getModel());

        // The description is resolved through TextModel with its labels replaced.
        string infoText = TextModel.findByNameAndReplaceLbs(_item.getModel().ItemDescription);
        _infoText.text = infoText;
        _categoryCost.text = item.getBehavior().getCategoryCost().ToString();
        _imageCategory.sprite = item.getCategorySprite();
    }

    public void clickInInfo()
    {
        _parent.clickInInfo(_item.getModel());
    }

    /// <summary>
    /// Flip sequence: the visible panel's X scale shrinks to 0 over _animTime, then secondAnimation
    /// swaps panels and grows the other from 0 to 1, then finishAnims toggles _showingInfo. Each
    /// step is scheduled by a new time planner after _animTime, so a full flip takes twice
    /// _animTime, 0.6 s by default.
    /// </summary>
    public void firstAnimation()
    {
        // Set here and cleared only in finishAnims.
        _doingAnim = true;
        if (!_showingInfo)
        {
            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCScaleTo(_animTime, 0, 1), _itemTransform);
        }
        else
        {
            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCScaleTo(_animTime, 0, 1), _infoTransform);
        }

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow
                                               (AdminID.getNextValidID(),
                                                _animTime,
                                                secondAnimation);
    }

    public void secondAnimation()
    {
        if (!_showingInfo)
        {
            _itemTransform.gameObject.SetActive(false);
            // The incoming panel starts at zero width, so it grows out of the collapsed one.
            _infoTransform.transform.localScale = new Vector3(0f, 1.0f, 1.0f);
            _infoTransform.gameObject.SetActive(true);

            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCScaleTo(_animTime, 1, 1), _infoTransform);
        }
        else
        {
            _infoTransform.gameObject.SetActive(false);
            _itemTransform.transform.localScale = new Vector3(0f, 1.0f, 1.0f);
            _itemTransform.gameObject.SetActive(true);

            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCScaleTo(_animTime, 1, 1), _itemTransform);
        }

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow
                                              (AdminID.getNextValidID(),
                                                _animTime,
                                                finishAnims);
    }

    void finishAnims()
    {
        _doingAnim = false;
        // The flag changes only after both halves finish, so secondAnimation still branches on the
        // old value.
        _showingInfo = !_showingInfo;
    }

    public void clickInRemoveItem()
    {
        _parent.clickInDestroyItem(_item);
    }

    void OnEnable()
    {
        // The countdown starts only if _timePlan is already set when the object is enabled.
        if (_timePlan != null)
            StartCoroutine(updateCorutine());
    }

    IEnumerator updateCorutine()
    {
        while (true)
        {
            // Refreshes once a second until the object is disabled, which stops its coroutines.
            _remainingTime.text = TimeUtils.getTimeString(_timePlan.remainingTotalTimeSec, false, 2);
            yield return new WaitForSeconds(1);
        }
    }

    public Item getItem()
    {
        return _item;
    }
}
