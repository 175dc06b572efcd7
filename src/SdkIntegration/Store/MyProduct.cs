/*
 * Holds one purchased product's id, unit price, quantity, currency code, transaction id and
 * receipt, all set at once by the constructor.
 */
namespace SdkIntegration.Store
{
    public struct MyProduct
    {
        public string id;
        public double unitPrice;
        public int quantity;
        public string currencyCode;
        public string transactionId;
        public string receipt;

        /// <summary>
        /// Each parameter goes to its same-named field; a default MyProduct instead leaves the
        /// strings null and the numbers zero.
        /// </summary>
        public MyProduct(string id, double unitPrice, int quantity, string currencyCode, string transactionId, string receipt)
        {
            this.id = id;
            this.unitPrice = unitPrice;
            this.quantity = quantity;
            this.currencyCode = currencyCode;
            this.transactionId = transactionId;
            this.receipt = receipt;
        }
    }
}
