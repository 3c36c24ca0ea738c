using UnityEngine;

public class PaymentBase :MonoBehaviour
{
	//購入警告関連
	public enum RefundWarningType
	{
	    NONE,
	    WARNING,
	    PENALTY
	};

	protected bool IsAlertAgree = false;

	/// <summary>
	/// Marks the user as having agreed to the alert before restarting, so the start request carries
	/// the agreement.
	/// </summary>
	protected void CallPaymentStartFromAlert(string ProductId)
	{
		IsAlertAgree = true;
		purchaceStart(ProductId, true);
	}

	//購入フロー
    // purchaceStart
    // 概要：ユーザが課金ダイアログでPurchase承認を押した際に呼ぶ処理
    // 引数：購入するアイテムのProductID

	public virtual void purchaceStart(string ProductId, bool isFromAlert= false)
	{
		// do nothing
	}
}
