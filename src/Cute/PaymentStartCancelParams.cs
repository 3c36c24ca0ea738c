/*
 * Request body with product details under payment and a message under error. PaymentCancelTask
 * fills product_id, price, currency_code and message.
 */
namespace Cute
{
    public class PaymentStartCancelParams : PostParams
    {
        public Payment payment = new Payment();
        public PaymentError error = new PaymentError();

        public class PaymentError
        {
            public string message = "";
        }

        public class Payment
        {
            /// <summary>
            /// Integer flags that stay zero until set.
            /// </summary>
            public int isalertagree;
            public int isalertactive;                                   // 年齢確認アラート表示済みフラグ
            public string product_id = "";
            public string price = "";
            public string currency_code = "";
        }
    }
}
