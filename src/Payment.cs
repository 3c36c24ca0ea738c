using UnityEngine;

public static class Payment 
{
	static private bool initialized = false;

	/// <summary>
	/// Only shows the loading indicator and toggles a flag; the callback and product key are not
	/// used here.
	/// </summary>
	public static void initialize( IPaymentCallback callback , string productKey ) 
	{
		PaymentImpl.GetInstance().paymentUI.StartLoading(false, false);
		if (!initialized) {
			initialized = true;
		}
	}
	public static void finalize() 
	{
		if (initialized) {
			initialized = false;
		}
	}

	public static void purchaseProduct( string productId, PaymentBase.RefundWarningType refundWarningType)
	{
		// The loading indicator opens only after the refund-warning dialog calls back.
		Wizard.RefundWarningDialog.Start(refundWarningType, delegate()
		{
			PaymentImpl.GetInstance().paymentUI.StartLoading(true, false);
		});
	}

	public static void getProductList(string[] productIds)
	{
		PaymentImpl.GetInstance().paymentUI.StartLoading(true, true);
	}

	public static void consumePurchase( string[] productId, string orderId )
	{
		PaymentImpl.GetInstance().paymentUI.StartLoading(true, false);
	}
}
