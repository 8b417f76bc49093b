// Stand-in for Unity IAP (UnityEngine.Purchasing): configuration, initialisation and a billing store that answers unpaid unless a test approves a purchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public HashSet<ProductDefinition> products
        {
            get { return definitions; }
        }

        /// <summary>
        /// The modules passed in are ignored in this stub, whereas Unity IAP's builder takes its
        /// store from the purchasing module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The listener is called back before Initialize returns in this stub, whereas Unity IAP
        /// initialises asynchronously and answers later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    // The store seen from the game: the catalogue is known, no payment is ever taken.
    // Only tests call ApproveNextPurchase; then that product's next purchase succeeds.
    public class StandInStore : IStoreController, IExtensionProvider
    {
        private static readonly List<string> approved = new List<string>();
        private readonly IStoreListener listener;
        private readonly ProductCollection catalogue;
        private Product pending;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            // The metadata is blank with a price of 0 in this stub, whereas Unity IAP fills each
            // product's title, description and price from the platform store.
            catalogue = new ProductCollection(definitions
                .Select(d => new Product(d, new ProductMetadata("", d.id, "", "", 0m), true))
                .ToArray());
        }

        public static void ApproveNextPurchase(string productId)
        {
            lock (approved)
            {
                approved.Add(productId);
            }
        }

        public ProductCollection products
        {
            get { return catalogue; }
        }

        /// <summary>
        /// No store is contacted in this stub. The purchase fails as PaymentDeclined unless
        /// ApproveNextPurchase was called for that product id, and every callback comes before
        /// InitiatePurchase returns. Unity IAP instead hands the purchase to the platform store and
        /// answers asynchronously.
        /// </summary>
        public void InitiatePurchase(string productId)
        {
            Product product = catalogue.WithID(productId);
            if (product == null)
            {
                ProductDefinition unknown = new ProductDefinition(productId, ProductType.Consumable);
                listener.OnPurchaseFailed(new Product(unknown, new ProductMetadata("", productId, "", "", 0m), false), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending != null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            bool paid;
            lock (approved)
            {
                paid = approved.Remove(productId);
            }
            if (!paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
            {
                pending = product;
            }
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (pending == product)
            {
                pending = null;
            }
        }
    }
}
