// Stands in for Unity IAP 4.1.5 (UnityEngine.Purchasing): the product and store types the game names. The stand-in
// answers unpaid: nothing here completes a purchase, and no store ever calls a listener.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata()
        {
        }

        public string isoCurrencyCode { get; }

        public decimal localizedPrice { get; }
    }

    /// <summary>A product of the store. Never bought here: it has no receipt and no transaction.</summary>
    public class Product
    {
        /// <summary>Public here (internal in Unity IAP): the game builds its product list itself.</summary>
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public string receipt { get; }

        public string transactionID { get; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products ?? new Product[0];
        }

        public Product[] all { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
    }

    /// <summary>Only built: nothing initializes a store from it.</summary>
    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance ?? (_instance = new StandardPurchasingModule());
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }
}
