/*
 * Declares success and failure callbacks for initializing, purchasing, getting the product list
 * and consuming, plus a purchase cancel callback and an iOS consume success callback with no
 * parameters.
 */
using System.Collections.Generic;

public interface IPaymentCallback
{
	void evInitializeSucceeded();

	void evInitializeFailed(string error);

	void evPurchaseSucceeded(PaymentPurchase purchase);

	void evPurchaseFailed(string error);

	void evPurchaseCancelled(string error);

	void evGetProductListSucceeded(List<PaymentSkuInfo> infos);

	void evGetProductListFailed(string error);

	void evConsumePurchaseSucceeded(PaymentPurchase purchase);

	void evConsumePurchaseSucceedediOS();

	void evConsumePurchaseFailed(string error);
}
