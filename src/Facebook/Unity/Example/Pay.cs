/*
 * Example menu page that takes a product string from a text field and calls FB.Canvas.Pay for one
 * unit with the "purchaseitem" action, routing the response to HandleResult.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            // Passing the field by ref keeps the typed text between GUI frames.
            this.LabelAndTextField("Product: ", ref this.payProduct);

            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            FB.Canvas.Pay(
                product: this.payProduct,
                action: "purchaseitem",
                quantity: 1,
                callback: this.HandleResult);
        }
    }
}
