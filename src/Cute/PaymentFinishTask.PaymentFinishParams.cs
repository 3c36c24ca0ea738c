/*
 * Request body for the payment-finish call, nested inside PaymentFinishTask.
 */
namespace Cute
{
    public partial class PaymentFinishTask
    {
        public class PaymentFinishParams : PostParams
        {
            public Payment payment = new Payment();

            /// <summary>
            /// SetParameter fills only currency_code, price and order_id; the other fields keep
            /// these initial values.
            /// </summary>
            public class Payment
            {
                public int agegroup;
                public string signature = "";
                public string original_receipt = "";
                public string currency_code = "";
                public string country_code = "";
                public string price = "";
                public string order_id = "";
            }
        }
    }
}
