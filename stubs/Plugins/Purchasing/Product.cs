// Stand-in for Unity IAP's product types (Product, ProductMetadata, PurchaseEventArgs, PurchaseFailureReason),
// written for this project from its callers; the store is FakeStore.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        UserCancelled,
        Unknown
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    /// <summary>
    /// Only id, metadata and receipt exist here; Unity IAP's Product also has definition,
    /// transactionID and hasReceipt.
    /// </summary>
    public class Product
    {
        public Product(string id, ProductMetadata metadata)
        {
            this.id = id;
            this.metadata = metadata;
        }

        public string id { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}
