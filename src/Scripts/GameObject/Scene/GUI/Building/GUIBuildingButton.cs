/*
 * Drives one action button on a building panel. init wires the click to the parent buttons manager
 * and finds the price labels. updateData then stores the selected entity and refreshes the button
 * according to its configured type. Cost buttons show amounts colored by affordability. Finish-now
 * buttons show a gem cost refreshed every second, and collect buttons poll whether they can be
 * pressed. Cost refreshes remember which update ran and subscribe to the player's resources, so a
 * resource change re-runs that same update. hideButton or destruction drops the subscription.
 */
using UnityEngine;
using TMPro;
using System;

public class GUIBuildingButton : MonoBehaviour
{
    public GUIBuildingButtonsManager.TYPE_BUTTON _type;

    BattleMapGameEntity _bmEntity;
    GUIBuildingButtonsManager _buttonManager;
    UnityEngine.UI.Button _button;
    UpdateAmount _methodToUpdateAmount;
    TextMeshProUGUI _text;
    TextMeshProUGUI _text2;    

    bool _alreadyAddListener;
    LastUpdateData _lastUpdateData;
    EResource _lastRes;

    int _invokeId;

    public void init()
    {
        _buttonManager = GetComponentInParent<GUIBuildingButtonsManager>();
        _button = GetComponent<UnityEngine.UI.Button>();
        // Clicks are forwarded together with this button, so the manager can read its type and
        // entity.
        _button.onClick.AddListener(() => { _buttonManager.clickButton(this); });
        _text = transform.Find("ButtonPriceBG").Find("ButtonPriceText").GetComponent<TextMeshProUGUI>();
        // The second price label is optional; only upgrade costs with a second resource use it.
        Transform _secondResourceCost = transform.Find("ButtonPriceBG").Find("ButtonPriceText2");
        if(_secondResourceCost != null)
        {
            _text2 = _secondResourceCost.GetComponent<TextMeshProUGUI>();
        }
        
    }

    public void hideButton()
    {
        removeResourceListener(_lastRes);
    }

    public void updateData(BattleMapGameEntity entity)
    {
        _bmEntity = entity;
        updateDataByButtons(entity);
    }

    public BattleMapGameEntity getBMEntity()
    {
        return _bmEntity;
    }

    public GUIBuildingButtonsManager.TYPE_BUTTON getTypeButton()
    {
        return _type;
    }

    void updateDataByButtons(BattleMapGameEntity entity)
    {
        switch(_type)
        {
            case GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE:
                updateDataUpgradeButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.REMOVE:
                updateDataRemoveButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW:
                updateDataFinishNowButton(entity);
                break;
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_FOOD:
            case GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_GOLD:
                updateDataCollectButton(entity);
                // Collect buttons show no price; their interactivity is polled instead.
                transform.Find("ButtonPriceBG").gameObject.SetActive(false);
                break;
            default:
                transform.Find("ButtonPriceBG").gameObject.SetActive(false);
                break;
        }
    }

    void updateDataUpgradeButton(BattleMapGameEntity entity)
    {
        UnityEngine.UI.Image iconUpgrade = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<UnityEngine.UI.Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        EResource resType = entity.getCommonModel().getResourceCost();
        int amount = entity.getCommonModel().getUpgradeCost();
        iconUpgrade.sprite = getResourceSprite(resType);        

        // The label turns red when the player cannot afford the amount and white otherwise.
        if (!Requirements.Instance.haveEnoughResource(resType, amount))
        {
            _text.color = Color.red;
        }
        else
        {
            _text.color = Color.white;
        }

        _text.text = amount.ToString();
        // Stored so that onChangeInResource repeats this upgrade refresh whenever the watched
        // resource changes.
        _lastUpdateData = updateDataUpgradeButton;

        // Only the first call registers a listener until removeResourceListener resets the flag,
        // so repeated refreshes don't stack subscriptions.
        addResourceListener(resType);

        amount = entity.getCommonModel().getUpgradeCost2();        
        // A second cost of zero or less hides the second label.
        if(amount > 0)
        {
            if (!_text2.gameObject.activeSelf)
            {
                _text2.gameObject.SetActive(true);
            }
            iconUpgrade = transform.Find("ButtonPriceBG/ButtonPriceText2/Symbol").GetComponent<UnityEngine.UI.Image>();
            resType = entity.getCommonModel().getResourceCost2();
            amount = entity.getCommonModel().getUpgradeCost2();
            iconUpgrade.sprite = getResourceSprite(resType);

            if (!Requirements.Instance.haveEnoughResource(resType, amount))
            {
                _text2.color = Color.red;
            }
            else
            {
                _text2.color = Color.white;
            }
            _text2.text = amount.ToString();

            // The first resource has already set the flag, so this call registers nothing further;
            // only _lastRes is watched.
            addResourceListener(resType);
        }
        else if(_text2.gameObject.activeSelf)
        {
            _text2.gameObject.SetActive(false);
        }
        
    }

    void updateDataRemoveButton(BattleMapGameEntity entity)
    {
        UnityEngine.UI.Image iconRemove = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<UnityEngine.UI.Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        EResource resType = entity.getCommonModel().getResourceCost();
        int amount = entity.getCommonModel().getCost();
        iconRemove.sprite = getResourceSprite(resType);

        if (!Requirements.Instance.haveEnoughResource(resType, amount))
        {
            _text.color = Color.red;
        }
        else
        {
            _text.color = Color.white;
        }

        _text.text = amount.ToString();
        _lastUpdateData = updateDataRemoveButton;

        addResourceListener(resType);
    }

    void updateDataFinishNowButton(BattleMapGameEntity entity)
    {
        UnityEngine.UI.Image fnIcon = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<UnityEngine.UI.Image>();

        // Only entities that are upgrading, removing or creating get a live cost; otherwise the
        // button is left unchanged.
        if (entity.getController().isUpgrading() || entity.getController().isRemoving() ||
            entity.getController().isCreating())
        {
            _methodToUpdateAmount = entity.getController().getCostToFinishNow;
            fnIcon.sprite = getResourceSprite(EResource.GEMS);
            _text.color = Color.white;

            // Shows the cost immediately, then refreshes it once per second by invoking the method
            // by name.
            updateButtonAmountForFinishNow();
            InvokeRepeating("updateButtonAmountForFinishNow", 1, 1);
        }
    }

    void updateDataFinishAllButton(BattleMapGameEntity entity)
    {
    }

    void updateDataCollectButton(BattleMapGameEntity entity)
    {
        // Polls ten times per second, starting at once.
        InvokeRepeating("updateButtonForCollect", 0, 0.1f);
    }

    void updateDataReviveButton(BattleMapGameEntity entity)
    {
        UnityEngine.UI.Image iconRevive = transform.Find("ButtonPriceBG/ButtonPriceText/Symbol").GetComponent<UnityEngine.UI.Image>();
        transform.Find("ButtonPriceBG").gameObject.SetActive(true);
        UnitModel uModel = ((DefenseArmy)entity).getUnitModel();
        // The model's resource name is upper-cased to match an enum member, so gems becomes
        // EResource.GEMS. A name with no matching member makes Enum.Parse throw.
        EResource resType = (EResource)Enum.Parse(typeof(EResource), uModel.TrainingResource.ToUpper());
        int amount = uModel.TrainingCost;
        iconRevive.sprite = getResourceSprite(resType);

        if (!Requirements.Instance.haveEnoughResource(resType, amount))
        {
            _text.color = Color.red;
        }
        else
        {
            _text.color = Color.white;
        }

        _text.text = amount.ToString();
        _lastUpdateData = updateDataReviveButton;

        addResourceListener(resType);
    }

    private Sprite getResourceSprite(EResource res)
    {
        return ResourceModel.getResourceIcon(res);
    }

    void updateButtonForCollect()
    {
        // Collecting is allowed once at least one unit of the resource has accumulated; otherwise
        // the button image is greyed out and made non-interactive.
        if (((BuildingResource)_bmEntity).getCollector().getAmount() >= 1)
        {
            _button.interactable = true;
            _button.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        }
        else
        {
            _button.GetComponent<UnityEngine.UI.Image>().color = Color.grey;
            _button.interactable = false;
        }
    }

    void updateButtonAmountForFinishNow()
    {
        _text.text = _methodToUpdateAmount().ToString();
    }

    void updateButtonAmountForFinishAll()
    {
    }

    void addResourceListener(EResource res)
    {
        if (!_alreadyAddListener)
        {            
            _alreadyAddListener = true;            
            _lastRes = res;
            DataPersistent.Instance.getMainPlayer().getResourceM().addListener(res, onChangeInResource);
        }
    }

    void removeResourceListener(EResource res)
    {
        // Guards against the persistent data, the player or its resource manager being gone. The
        // flag is reset either way, so the next update can subscribe again.
        if (DataPersistent.Instance != null && DataPersistent.Instance.getMainPlayer() != null && DataPersistent.Instance.getMainPlayer().getResourceM() != null)
        {
            DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(res, onChangeInResource);
        }

        _alreadyAddListener = false;
    }

    /// <summary>
    /// The arguments are ignored; the last cost refresh is re-run for the stored entity.
    /// </summary>
    void onChangeInResource(int current, int max)
    {
        _lastUpdateData(_bmEntity);
    }

    void OnDestroy()
    {
        // Skipped while reloading or quitting; otherwise the resource subscription is dropped.
        if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        removeResourceListener(_lastRes);
    }

    private delegate void LastUpdateData(BattleMapGameEntity entity);
    private delegate int UpdateAmount(); 
}
