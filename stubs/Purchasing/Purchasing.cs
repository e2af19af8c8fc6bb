// Stands in for Unity IAP (UnityEngine.Purchasing): a billing stand-in with no store behind it. Initialize lists the
// builder's products (currency CNY, the price being the first number in the product id, e.g. "...diamond_30" at 30),
// and calls OnInitialized. Every purchase ends unpaid in OnPurchaseFailed(PaymentDeclined).
// Test-only switch: StandInStore.PayNextPurchase() makes the next InitiatePurchase paid, so that it ends in
// ProcessPurchase instead; the switch is used up by that one purchase and cleared when the engine resets. Only the
// tests' assembly can reach it: no host command reaches this namespace's types, their values, or a member that takes
// or gives one, by any member chain, public or not.
using System;
using System.Collections.Generic;
using System.Linq;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        internal ProductDefinition(string id) { this.id = storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
        internal ProductMetadata(decimal price, string currency) { localizedPrice = price; isoCurrencyCode = currency; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            string number = definition.id.Split('_').Skip(1).FirstOrDefault() ?? "";
            metadata = new ProductMetadata(decimal.TryParse(number, out var price) ? price : 0m, "CNY");
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products.Select(d => new Product(d)));
            listener.OnInitialized(store, store);
        }
    }

    // The store behind the stand-in: lists the products, declines payment unless a test paid the next purchase.
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool payNext;
        readonly IStoreListener listener;

        /// <summary>Test-only: the next purchase is paid and goes to ProcessPurchase.</summary>
        internal static void PayNextPurchase() => payNext = true;

        internal StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!payNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            payNext = false;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
        public void RestoreTransactions(Action<bool> callback) => callback(false);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => EngineLoop.OnReset += () => payNext = false;
    }
}
