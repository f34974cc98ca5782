// Stands in for Unity IAP (UnityEngine.Purchasing) and the store behind it. The store knows every product it
// is configured with (price $0.99) and answers on the next frame, as a store does; it never takes payment:
// each purchase fails. Only test code may make it pay, through UnityPurchasing.TestHookPurchasePays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    // store-specific product ids: id, store names
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var s in stores) ids[s] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored in this stub, unlike Unity IAP, where the module
        /// decides which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// <summary>
        /// The store-specific IDs are dropped here, so a product always goes by its own id, unlike
        /// Unity IAP, which uses the id listed for the active store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        /// <summary>TEST HOOK, for test code only: answers whether the store takes payment for a product.
        /// Null (always outside tests): every purchase fails unpaid.</summary>
        public static Func<Product, bool> TestHookPurchasePays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var d in builder.products)
                store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = "$0.99" }, availableToPurchase = true });
            Store.Later(() => listener.OnInitialized(store, store));
        }

        sealed class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public ProductCollection products { get; } = new ProductCollection();

            /// <summary>
            /// Every extension asked for is default(T), null for these interfaces, in this stub,
            /// unlike Unity IAP, which hands out the extension its store provides.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => default;

            public void InitiatePurchase(Product product)
            {
                var pays = TestHookPurchasePays != null && TestHookPurchasePays(product);
                EngineHost.Print("[Billing] purchase " + product.definition.id + ": " + (pays ? "paid" : "not paid"));
                // The result ProcessPurchase returns is ignored here; in Unity IAP a Pending
                // answer keeps the purchase open and it is delivered again until it is confirmed.
                if (pays) Later(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
                else Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            // the store's answers arrive on the next frame, through a hidden object kept across scenes
            static Answers answers;

            internal static void Later(Action answer)
            {
                if (answers == null)
                {
                    var go = new GameObject("IAP store");
                    Object.DontDestroyOnLoad(go);
                    answers = go.AddComponent<Answers>();
                }
                answers.due.Add(answer);
            }
        }

        sealed class Answers : MonoBehaviour
        {
            internal readonly List<Action> due = new List<Action>();

            void Update()
            {
                var now = due.ToArray();
                due.Clear();
                foreach (var a in now) a();
            }
        }
    }
}
