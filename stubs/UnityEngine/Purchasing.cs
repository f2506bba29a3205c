// Stand-in for Unity's store SDK (UnityEngine.Purchasing): a store that holds the configured
// products and answers every purchase unpaid, unless a test's own call sets paymentsAccepted; its
// Apple extension restores the purchases that this store completed as paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, ProductUnavailable, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Only a test's own call sets this; the store then completes purchases as paid.</summary>
        public static bool paymentsAccepted;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            store.products.all.AddRange(builder.ids.Select(id => new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } }));
            // The listener hears OnInitialized at once, inside Initialize. Unity's store answers
            // later, asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly HashSet<Product> paid = new HashSet<Product>();
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) => this.listener = listener;
            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            public void InitiatePurchase(Product product)
            {
                if (paymentsAccepted)
                {
                    paid.Add(product);
                    // The PurchaseProcessingResult that comes back is ignored, so Pending has no
                    // effect. Unity keeps a pending transaction open until ConfirmPendingPurchase
                    // is called.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (var product in paid)
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                callback(true);
            }
        }
    }
}
