// Stand-in for Unity IAP's Product, ProductDefinition, ProductMetadata, ProductCollection and PurchaseEventArgs.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Every product gets fixed store data: availableToPurchase is always true, and the title and
    /// description are the product id, whereas Unity IAP fills these from the store's catalog.
    /// </summary>
    public class ProductDefinition
    {
        public readonly string id;
        public readonly ProductType type;

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    // Every product gets the same stand-in price.
    public class ProductMetadata
    {
        public readonly string localizedPriceString = "$0.99";
        public readonly string isoCurrencyCode = "USD";
        public readonly decimal localizedPrice = 0.99m;
        public readonly string localizedTitle;
        public readonly string localizedDescription;

        internal ProductMetadata(string id)
        {
            localizedTitle = id;
            localizedDescription = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }
}
