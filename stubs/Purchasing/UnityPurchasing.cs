// Stand-in for Unity IAP's setup: UnityPurchasing.Initialize, ConfigurationBuilder, StandardPurchasingModule.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Setup here always succeeds. Instance ignores its module, and Initialize never calls
    /// OnInitializeFailed, whereas Unity IAP can report failures such as no products being
    /// available.
    /// </summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The store comes up with the builder's products; OnInitialized follows at the end of the frame.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn.Record($"Initialize({string.Join(", ", builder.products.Select(p => p.id))})");
            var store = new StoreStandIn.Store(listener, builder.products.Select(d => new Product(d)).ToArray());
            ServiceStandIns.Later(() => listener.OnInitialized(store, store));
        }
    }
}
