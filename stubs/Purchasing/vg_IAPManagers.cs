// Stand-in for the PelriTor IAP wrapper (PelriTor.IAP.vg_IAPManagers): the shop's bridge to Unity IAP, with its purchase events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace PelriTor.IAP
{
    public class IAPEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(Action<T> call)
        {
            listeners.Remove(call);
        }

        public void Invoke(T arg)
        {
            foreach (Action<T> call in listeners.ToArray())
            {
                call(arg);
            }
        }
    }

    public class OnProductPurchaseEvent : IAPEvent<vg_IAPManagers.IAPProduct>
    {
    }

    public class onInitializeFailEvent : IAPEvent<string>
    {
    }

    public class OnFailPurchaseProductEvent : UnityEvent<string, vg_IAPManagers.IAPProduct>
    {
    }

    public class onUnrecognizedPurchaseEvent : UnityEvent<string, string>
    {
    }

    public class vg_IAPManagers : MonoBehaviour, IStoreListener
    {
        [Serializable]
        public class IAPProduct
        {
            public string productID;
            public ProductType type;

            public IAPProduct(string productID, ProductType type)
            {
                this.productID = productID;
                this.type = type;
            }
        }

        private static vg_IAPManagers current;

        public List<IAPProduct> products = new List<IAPProduct>();
        public OnProductPurchaseEvent onPurchase = new OnProductPurchaseEvent();
        public OnFailPurchaseProductEvent onFailPurchase = new OnFailPurchaseProductEvent();
        public onUnrecognizedPurchaseEvent onUnrecognizedPurchase = new onUnrecognizedPurchaseEvent();
        public onInitializeFailEvent onInitializeFail = new onInitializeFailEvent();

        private IStoreController store;
        private bool initializing;
        private readonly Dictionary<string, Product> unlisted = new Dictionary<string, Product>();

        public static vg_IAPManagers GetInstance()
        {
            if (current == null)
            {
                current = FindObjectOfType<vg_IAPManagers>();
            }
            if (current == null)
            {
                current = new GameObject("vg_IAPManagers").AddComponent<vg_IAPManagers>();
            }
            return current;
        }

        void Awake()
        {
            if (current == null)
            {
                current = this;
            }
        }

        public void Init()
        {
            if (store == null && !initializing)
            {
                InitializePurchasing(false);
            }
        }

        public void InitializePurchasing(bool debug)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (IAPProduct p in products)
            {
                builder.AddProduct(p.productID, p.type);
            }
            if (debug)
            {
                Debug.Log("vg_IAPManagers: initializing purchasing with " + products.Count + " products");
            }
            initializing = true;
            UnityPurchasing.Initialize(this, builder);
        }

        public IStoreController getStore()
        {
            return store;
        }

        public Product getProductByID(string id)
        {
            Product product = store == null ? null : store.products.WithID(id);
            if (product == null && !unlisted.TryGetValue(id, out product))
            {
                product = new Product(new ProductDefinition(id, ProductType.Consumable), new ProductMetadata("", id, "", "", 0m), false);
                unlisted[id] = product;
            }
            return product;
        }

        public void BuyProduct(string id)
        {
            if (store == null)
            {
                onFailPurchase.Invoke(PurchaseFailureReason.PurchasingUnavailable.ToString(), new IAPProduct(id, ProductType.Consumable));
                return;
            }
            store.InitiatePurchase(id);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            initializing = false;
            store = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            initializing = false;
            onInitializeFail.Invoke(error.ToString());
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            IAPProduct listed = products.Find(p => p.productID == product.definition.id);
            if (listed == null)
            {
                onUnrecognizedPurchase.Invoke(product.definition.id, product.transactionID);
                return PurchaseProcessingResult.Complete;
            }
            onPurchase.Invoke(listed);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            onFailPurchase.Invoke(reason.ToString(), new IAPProduct(product.definition.id, product.definition.type));
        }
    }
}
