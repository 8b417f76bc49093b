/*
 * Shows a shop dialog that turns a list of shop entries into pooled row widgets inside a
 * horizontal UI list, and returns those widgets to their pools when it is hidden. updateData
 * stores the entries and the header, and it calls loadElements only while the dialog is hidden.
 * loadElements filters the entries and takes a widget for each one from the pool that matches its
 * type. It can sort the widgets into resource groups, then parents them to the list and decides
 * whether horizontal scrolling is needed. hide frees every widget in _datasShowing using the same
 * type switch as createGUIShopElement, so the two switches must stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using GarnoVik.Loading;


public class GUIShopDialog : GUIElement {

	public GUIShopBuildingElement	_prefabBuildingElemnt;

	public GUIShopResourceElement	_prefabResourceElemnt;

	public GUIShopBillingElement	_prefabBillingElemnt;
    
    public GUIShopShieldElement _prefabShieldElemnt;

    /// <summary>
    /// Header text of the last data set loaded while the dialog was hidden; getCurrentCategory
    /// returns it.
    /// </summary>
    private string _currentCategory;

    /// <summary>
    /// Entries last passed to setData. loadElements reads this field, so setData must run first.
    /// </summary>
    private List<IShopElementData> _datas;

    /// <summary>
    /// Widgets currently parented to the list, in display order; hide frees them and clears this
    /// list.
    /// </summary>
    private List<GUIShopElement> _datasShowing;

    private TextMeshProUGUI _text;

    private GameObject _backButton;

    private UIList _list;

    private UnityEngine.UI.ScrollRect _scroll;

    /// <summary>
    /// True when the player's current gold is below current food. It is set on each loadElements
    /// call and decides whether gold offers or food offers come first.
    /// </summary>
    private bool _lessGold;

    /// <summary>
    /// Finds child components by fixed hierarchy paths, so renaming those children in the prefab
    /// breaks these lookups. It then registers the dialog with the GUI manager.
    /// </summary>
    protected override void Awake() {
		base.Awake ();
        _text = transform.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>();
		_list = transform.Find("Dialog/Categories/List").GetComponent<UIList>();
        _scroll = transform.Find("Dialog/Categories").GetComponent<UnityEngine.UI.ScrollRect>();
        _backButton = transform.Find("Dialog/Header/Back").gameObject;
        _GUIManager.addGUIElement (this);
	}

    /// <summary>
    /// A null list is replaced by an empty one. Entries are reloaded only while the dialog is
    /// hidden. If it is already visible, the new entries and header are ignored and only the scroll
    /// is reset to the left; the back button state is applied in both cases.
    /// </summary>
    public void updateData(List<IShopElementData> datas, string headerText, bool showBackButton = true)
    {
        if (datas == null)
            datas = new List<IShopElementData>();

        if (!isVisible()) {
            _currentCategory = headerText;
            setData(datas);
            _text.text = headerText;
            loadElements();
        }
        else if (_list != null)
        {
            UnityEngine.UI.ScrollRect scroll = _list.GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scroll != null)
                scroll.horizontalNormalizedPosition = 0;
        }

        _backButton.SetActive(showBackButton);
    }

    /// <summary>
    /// Asks the GUI manager to open the shop with an empty category, then hides this dialog, which
    /// frees its pooled widgets.
    /// </summary>
    public void hideAndOpenShop()
    {
        _GUIManager.showShop(string.Empty);
        this.hide();
    }

	public override void hide()
	{
        // Nothing was loaded, or everything was already freed, so there are no widgets to return.
        if (_datasShowing == null || _datasShowing.Count <= 0)
        {
            base.hide();
            return;
        }

        // Each widget goes back to the pool that created it, chosen by the type of its data; a
        // type outside the four cases is not freed.
        for (int i = 0; i < _datasShowing.Count; i++)
        {
            switch(_datasShowing[i].getData().getType())
            {
                case ESHOP_TYPE_ELEMNT.BILLING:
                    PoolSystem.guiGUIShopBillingPrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.BUILDING:
                    PoolSystem.guiGUIShopBuildingPrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.RESOURCE:
                    PoolSystem.guiGUIShopResourcePrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.SHIELD:
                    PoolSystem.guiGUIShopShieldPrefabPool.free(_datasShowing[i].gameObject);
                    break;

            }
        }

        _datasShowing.Clear();

        // Resets the scroll to the left so the next opening starts at the first item.
        if (_list != null)
        {
            UnityEngine.UI.ScrollRect scroll = _list.GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scroll != null)
                scroll.horizontalNormalizedPosition = 0;
        }

		base.hide();
    }

    private void loadElements()
    {
        UIList list = transform.Find("Dialog/Categories/List").GetComponent<UIList>();
        _datasShowing = new List<GUIShopElement>();

        GUIShopElement guieShopElem;

        bool haveStones = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.STONES) > 0;

        List<GUIShopElement> goldList = null;
        List<GUIShopElement> foodList = null;
        List<GUIShopElement> stoneList = null;
        List<GUIShopElement> billingList = null;

        // Grouping applies only when the first entry is a billing offer or a resource offer; the
        // whole list is then treated as groupable. Otherwise entries keep their input order.
        bool canOrdered = _datas.Count > 0 && (_datas[0].getType() == ESHOP_TYPE_ELEMNT.BILLING || _datas[0].getType() == ESHOP_TYPE_ELEMNT.RESOURCE);

        if (canOrdered)
        {
            goldList = new List<GUIShopElement>();
            foodList = new List<GUIShopElement>();
            stoneList = new List<GUIShopElement>();
            billingList = new List<GUIShopElement>();
        }

        foreach (IShopElementData element in _datas)
        {
            // Stone resource offers are skipped when haveStones is false, meaning the player's
            // maximum stone capacity is zero.
            if (element is ShopResourceData && element.getResourceReward() == EResource.STONES)
            {
                if (!haveStones)
                    continue;
            }

			// Entries that report they should not be shown get no widget.
			if (!element.needShow ())
				continue;

            guieShopElem = createGUIShopElement(element);
			guieShopElem.name = element.getName();
            guieShopElem.updateData(element);

            // In grouped mode, each widget goes to the billing list if it is a billing offer, and
            // also to the list for its reward resource.
            if(!canOrdered)
                _datasShowing.Add(guieShopElem);
            else
            {
                if (guieShopElem.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
                    billingList.Add(guieShopElem);
                
                if (guieShopElem.getData().getResourceReward() == EResource.GOLD)
                    goldList.Add(guieShopElem);

                if (guieShopElem.getData().getResourceReward() == EResource.FOOD)
                    foodList.Add(guieShopElem);

                if (guieShopElem.getData().getResourceReward() == EResource.STONES)
                    stoneList.Add(guieShopElem);
            }
        }

        ResourceManager pm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        _lessGold = pm.getCurrentValue(EResource.GOLD) < pm.getCurrentValue(EResource.FOOD);

        // Each group is sorted by ascending reward, then the groups are chained. With gold below
        // food the order is billing, gold, food, stones; otherwise it is billing, food, gold,
        // stones. For example, gold 100 and food 500 put the gold offers right after billing.
        if (canOrdered)
        {
            goldList.Sort(checkOrderSmall);
            foodList.Sort(checkOrderSmall);
            stoneList.Sort(checkOrderSmall);
            billingList.Sort(checkOrderSmall);

            if (_lessGold)
            {
                foodList.AddRange(stoneList);
                goldList.AddRange(foodList);
                billingList.AddRange(goldList);
            }
            else
            {
                goldList.AddRange(stoneList);
                foodList.AddRange(goldList);
                billingList.AddRange(foodList);
            }

            _datasShowing = billingList;
        }

        for (int i = 0; i < _datasShowing.Count; i++)
        {
            // Resetting the scale after reparenting keeps each widget at unit size, whatever scale
            // it had before.
            _datasShowing[i].transform.SetParent(list.transform);
            _datasShowing[i].transform.localScale = Vector3.one;
        }

        // Lays out the children and resizes the list so its width reflects the new content before
        // the comparison below.
        list.Reposition(true);
        list.resize(0, 0);

        // Horizontal scrolling is turned off when the scroll area is wider than the list, meaning
        // all items fit.
        if (_scroll.GetComponent<RectTransform>().sizeDelta.x > list.GetComponent<RectTransform>().sizeDelta.x)
        {
            _scroll.horizontal = false;        
        }
        else
        {
            _scroll.horizontal = true;
		}

	}



	/// <summary>
	/// Ascending comparer on getReward: rewards 500 and 100 sort as 100 then 500. Equal rewards
	/// return 0, and List.Sort is unstable, so their relative order is not kept.
	/// </summary>
	int checkOrderSmall(GUIShopElement e1, GUIShopElement e2)
	{
        if (e1.getData().getReward() < e2.getData().getReward())
            return -1;

        return (e1.getData().getReward() > e2.getData().getReward()) ? 1 : 0;
	}

    /// <summary>
    /// Orders shield entries by ascending build time; when the first element is any other type, it
    /// reports the two as equal.
    /// </summary>
    int checkOrder(GUIShopElement e1, GUIShopElement e2)
    {
        if(e1.getData().getType() == ESHOP_TYPE_ELEMNT.SHIELD)
        {
            if (e1.getData().getTimeBuilt() < e2.getData().getTimeBuilt())
                return -1;
            else if(e1.getData().getTimeBuilt() > e2.getData().getTimeBuilt())
                return 1;

            return 0;
        }

        return 0;
    }

    public string getCurrentCategory()
    {
        return _currentCategory;
    }

    public void setData(List<IShopElementData> datas)
    {
        _datas = datas;
    }

    /// <summary>
    /// Takes a widget from the pool that matches the data's type; returns null for a type outside
    /// the four handled cases.
    /// </summary>
    private GUIShopElement createGUIShopElement(IShopElementData data)
    {
        switch(data.getType())
        {
            case ESHOP_TYPE_ELEMNT.BILLING:
                return PoolSystem.guiGUIShopBillingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.BUILDING:
                return PoolSystem.guiGUIShopBuildingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.RESOURCE:
                return PoolSystem.guiGUIShopResourcePrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.SHIELD:
                return PoolSystem.guiGUIShopShieldPrefabPool.newObject().GetComponent<GUIShopElement>();
        }

        return null;
    }

    /// <summary>
    /// Maps the data's type to the prefab assigned in the inspector, or returns null for any other
    /// type.
    /// </summary>
    public GUIShopElement getPrefab(IShopElementData data)
    {
        switch(data.getType())
        {
            case ESHOP_TYPE_ELEMNT.BILLING:
                return _prefabBillingElemnt;
            case ESHOP_TYPE_ELEMNT.BUILDING:
                return _prefabBuildingElemnt;
            case ESHOP_TYPE_ELEMNT.RESOURCE:
                return _prefabResourceElemnt;
            case ESHOP_TYPE_ELEMNT.SHIELD:
                return _prefabShieldElemnt;
        }

        return null;
    }

}
