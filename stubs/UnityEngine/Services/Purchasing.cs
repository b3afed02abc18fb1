// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): a store that answers unpaid and a validator that accepts no receipt, written from PPPP's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    // The store here never fails to initialize; the game's OnInitializeFailed names the type.
    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// The price and currency are the same fixed strings for every product; in Unity IAP they
        /// come from the store's product listing.
        /// </summary>
        public string localizedPriceString { get { return "0.99"; } }
        public string isoCurrencyCode { get { return "USD"; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal Product[] all;

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test-only switch: when true, InitiatePurchase hands the listener a (never valid) receipt instead of declining.
        public static bool TestPaid;

        static UnityPurchasing()
        {
            Engine.Resetting += () => TestPaid = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            store.products = new ProductCollection
            {
                all = builder.products.ConvertAll(d => new Product { definition = d, metadata = new ProductMetadata(), availableToPurchase = true }).ToArray()
            };
            // OnInitialized is called before Initialize returns; in Unity IAP, initialization
            // finishes later, in the background.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            private int transactions;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                // Unless TestPaid is set, every purchase is declined at once, where a real store
                // would show its purchase dialog.
                if (!TestPaid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "standin-" + ++transactions;
                product.receipt = "{\"Payload\":\"{}\"}";
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() { return this is T t ? t : default(T); }

            public void RestoreTransactions(Action<bool> callback) { callback(false); }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string packageName { get; private set; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // The tangles hold no key, so no receipt can be checked.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            // Unity's validator parses and checks the receipt and returns its purchases; this one
            // throws on every input.
            throw new IAPSecurityException("No store key to validate the receipt with");
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
