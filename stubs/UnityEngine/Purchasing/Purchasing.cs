// Stand-in for Unity IAP (UnityEngine.Purchasing): a local store that initialises on the next frame and answers purchases unpaid (UserCancelled) unless FakeStore.CompleteNextPurchase is set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action fetchSucceess, Action<InitializationFailureReason> fetchFailure);
    }

    public partial class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public override bool Equals(object obj) => obj is ProductDefinition d && d.id == id;
        public override int GetHashCode() => id?.GetHashCode() ?? 0;
    }

    public partial class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
        public ProductMetadata(string currencyCode, decimal price) { isoCurrencyCode = currencyCode; localizedPrice = price; }
    }

    public partial class Product
    {
        public ProductDefinition definition { get; }
        // Prices as Unity IAP's own fake store reports them.
        public ProductMetadata metadata { get; } = new ProductMetadata("USD", 0.01m);
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public string receipt { get; internal set; }
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public override string ToString() => definition.id;
    }

    public partial class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) => id != null && byId.TryGetValue(id, out var p) ? p : null;
    }

    public partial class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public partial class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public partial class ConfigurationBuilder
    {
        internal readonly HashSet<ProductDefinition> products = new HashSet<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static partial class UnityPurchasing
    {
        // Answers on the next frame, as the store's own initialisation is asynchronous.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var defs = new List<ProductDefinition>(builder.products);
            FakeStore.Later(() =>
            {
                if (defs.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var controller = new FakeStore.Controller(listener);
                controller.Add(defs);
                listener.OnInitialized(controller, controller);
            });
        }
    }

    // The stand-in's own test switch (not Unity's API): purchases fail as UserCancelled, the way a
    // player who does not pay ends them, unless a test sets CompleteNextPurchase before starting one.
    public static partial class FakeStore
    {
        public static bool CompleteNextPurchase;

        static readonly List<Action> queue = new List<Action>();
        static bool hooked;

        internal static void Later(Action a)
        {
            if (!hooked)
            {
                hooked = true;
                Host.Updated += RunQueued;
                Host.WorldReset += () => { queue.Clear(); CompleteNextPurchase = false; };
            }
            queue.Add(a);
        }

        static void RunQueued()
        {
            if (queue.Count == 0) return;
            var now = queue.ToArray();
            queue.Clear();
            foreach (var a in now)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Controller(IStoreListener listener) { this.listener = listener; }

            public void Add(IEnumerable<ProductDefinition> defs)
            {
                foreach (var d in defs)
                    if (!products.byId.ContainsKey(d.id)) products.byId[d.id] = new Product(d) { availableToPurchase = true };
            }

            /// <summary>
            /// A second purchase started before the first is answered is not rejected here, whereas
            /// Unity IAP fails it with ExistingPurchasePending.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                var pay = CompleteNextPurchase;
                CompleteNextPurchase = false;
                Later(() =>
                {
                    if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    else if (!pay)
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    else
                    {
                        product.transactionID = Guid.NewGuid().ToString();
                        product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                        // The returned PurchaseProcessingResult is ignored, unlike Unity IAP,
                        // which keeps a Pending purchase and delivers it again until
                        // ConfirmPendingPurchase is called.
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                });
            }

            public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action fetchSucceess, Action<InitializationFailureReason> fetchFailure)
            {
                var defs = new List<ProductDefinition>(additionalProducts);
                Later(() => { Add(defs); fetchSucceess?.Invoke(); });
            }
        }
    }
}
