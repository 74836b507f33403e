// Stand-in for Unity IAP (UnityEngine.Purchasing) without a store behind it: the products of the
// catalogue are known but have no price from a store, and a purchase is declined (the listener's
// OnPurchaseFailed).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        /// <summary>
        /// Only Consumable, where Unity IAP also has NonConsumable and Subscription.
        /// </summary>
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable
    }

    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }

        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        /// <summary>No store has told the price.</summary>
        public string localizedPriceString => string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        internal readonly List<Product> Products = new List<Product>();

        public Product WithID(string id) => Products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        /// <summary>
        /// Never set in this stub, so it is always null; in Unity IAP it holds the product being
        /// bought.
        /// </summary>
        public Product purchasedProduct { get; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    /// <summary>
    /// Lacks ProcessPurchase and OnInitializeFailed, which Unity IAP's IStoreListener also
    /// declares.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection Products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Products.Add(new Product(new ProductDefinition(id, type)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls OnInitialized at once, inside this call, and never reports a failure; Unity IAP
        /// reports initialization later, asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
            => listener.OnInitialized(new StoreController(listener, builder.Products), new Extensions());

        private sealed class Extensions : IExtensionProvider
        {
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
