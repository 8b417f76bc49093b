/*
 * Connects the vg_IAPManagers purchasing singleton to the shop. Start creates purchase-success,
 * purchase-failure, unrecognized-purchase and init-failure events, each with one listener on this
 * component. It assigns them to the singleton, replacing any events it held. Successful and failed
 * purchases are forwarded to _shop.purchaseFinish with true or false, and the product getters read
 * straight from the same singleton.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using PelriTor;
using PelriTor.IAP;
using UnityEngine.Events;

public class IAPHandler : MonoBehaviour
{
    /// <summary>
    /// Must be set before any purchase callback arrives, because both purchase handlers call it
    /// directly.
    /// </summary>
    public GUIShop _shop;
	

    // Use this for initialization
    void Start ()
    {
        OnProductPurchaseEvent onPurchaseEvent = new OnProductPurchaseEvent();
        onPurchaseEvent.AddListener(onPurchase);

        Singleton<vg_IAPManagers>.instance.onPurchase = onPurchaseEvent;  

        OnFailPurchaseProductEvent failPurchased = new OnFailPurchaseProductEvent();
        failPurchased.AddListener(onFailPurchase);

        Singleton<vg_IAPManagers>.instance.onFailPurchase = failPurchased;

        onUnrecognizedPurchaseEvent unrecognizedPurchasedEvent = new onUnrecognizedPurchaseEvent();
        unrecognizedPurchasedEvent.AddListener(onUnrecognizedPurchase);
                                                              
        Singleton<vg_IAPManagers>.instance.onUnrecognizedPurchase = unrecognizedPurchasedEvent;

        onInitializeFailEvent onInitializedFailed = new onInitializeFailEvent();
        onInitializedFailed.AddListener(onInitializeFail);

        Singleton<vg_IAPManagers>.instance.onInitializeFail = onInitializedFailed;
    }

    public Product[] getAllProducts()
    {
        return Singleton<vg_IAPManagers>.GetInstance().getStore().products.all;
    }

    public Product getProductByID(string id)
    {
        return Singleton<vg_IAPManagers>.GetInstance().getProductByID(id);        
    }

    
    public void onPurchase(vg_IAPManagers.IAPProduct product)
    {
        this._shop.purchaseFinish(true, product);

    }

    public void onFailPurchase(string msg, vg_IAPManagers.IAPProduct product)
    {
        // The failure message is not passed on; the shop receives only the flag and the product.
        this._shop.purchaseFinish(false, product);
    }

    public void onUnrecognizedPurchase(string msg, string msg2)
    {
    }

    public void onInitializeFail(string msg)
    {
    }



}
