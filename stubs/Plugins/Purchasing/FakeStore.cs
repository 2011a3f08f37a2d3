// Stand-in for Unity IAP's store, written for this project from its callers. Billing answers UNPAID: every
// purchase fails with PurchaseFailureReason.Unknown, one frame after it is asked, unless a test's own call has
// set NextPurchaseReceipt; then that one purchase succeeds and the product's receipt carries that text as its
// Payload (the server stand-in accepts it only if the test also marked it paid there). Each product answers the
// price the game handed to Initialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public static class FakeStore
    {
        public static string NextPurchaseReceipt;

        private static readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public static bool IsInitialized { get; private set; }

        /// <summary>The products with their prices in US dollars, as the game hands them over.</summary>
        public static void Initialize(IDictionary<string, decimal> prices)
        {
            foreach (KeyValuePair<string, decimal> price in prices)
            {
                products[price.Key] = new Product(price.Key, new ProductMetadata("$" + price.Value.ToString("0.00", CultureInfo.InvariantCulture), "USD", price.Value));
            }
            IsInitialized = true;
        }

        public static Product GetProduct(string productId)
        {
            Product product;
            return products.TryGetValue(productId, out product) ? product : null;
        }

        public static void Purchase(string productId, Action<PurchaseEventArgs> onPurchased, Action<Product, PurchaseFailureReason> onFailed)
        {
            Product product = GetProduct(productId);
            string payload = NextPurchaseReceipt;
            NextPurchaseReceipt = null;
            GameObject dialog = new GameObject("StorePurchase");
            Object.DontDestroyOnLoad(dialog);
            Answer answer = dialog.AddComponent<Answer>();
            answer.StartCoroutine(answer.Run(() =>
            {
                if (product == null)
                {
                    onFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (payload == null)
                {
                    onFailed(product, PurchaseFailureReason.Unknown);
                }
                else
                {
                    product.receipt = new JObject { ["Store"] = "FakeStore", ["TransactionID"] = Guid.NewGuid().ToString("N"), ["Payload"] = payload }.ToString();
                    onPurchased(new PurchaseEventArgs(product));
                }
            }));
        }

        private class Answer : MonoBehaviour
        {
            public IEnumerator Run(Action answer)
            {
                yield return null;
                Destroy(gameObject);
                answer();
            }
        }
    }
}
