// Stand-in store behind Unity IAP: every purchase is declined and every restore fails, unless a test pays the next purchase.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Store answers the listener through ServiceStandIns.Later rather than at once, and logs each
    /// call in Calls. A purchase made after PayNextPurchase gets an id of the form standin-N and
    /// goes to ProcessPurchase. Any other purchase fails with PaymentDeclined.
    /// </summary>
    public static class StoreStandIn
    {
        public static readonly List<string> Calls = new List<string>();
        private static bool payNext;
        private static int transactions;

        // Stand-in only, for tests: the next InitiatePurchase of a product succeeds (ProcessPurchase).
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        internal static void ResetStandIn()
        {
            Calls.Clear();
            payNext = false;
            transactions = 0;
        }

        internal static void Record(string entry) => ServiceStandIns.Record(Calls, "Store." + entry);

        internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; }

            internal Store(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            // As Unity IAP: a null product is refused with a warning and no callback.
            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogWarning("Trying to purchase null Product");
                    return;
                }
                Record($"InitiatePurchase({product.definition.id})");
                if (payNext)
                {
                    payNext = false;
                    product.transactionID = "standin-" + ++transactions;
                    ServiceStandIns.Later(() =>
                    {
                        var result = listener.ProcessPurchase(new PurchaseEventArgs(product));
                        Record($"ProcessPurchase({product.definition.id}) -> {result}");
                    });
                }
                else
                {
                    ServiceStandIns.Later(() =>
                    {
                        Record($"OnPurchaseFailed({product.definition.id}, PaymentDeclined)");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    });
                }
            }

            /// <summary>
            /// A restore always reports false and never replays earlier purchases.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Record("RestoreTransactions() -> false");
                ServiceStandIns.Later(() => callback(false));
            }
        }
    }
}
