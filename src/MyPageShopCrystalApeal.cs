/*
 * Shows how soon a crystal shop offer ends. The Initialize coroutine starts the payment singleton,
 * subscribes to its product-list success and failure events, and polls the shared _state field
 * until one handler changes it from INIT. It then unsubscribes. On success it scans products still
 * under their purchase limit and shows the shortest remaining time that falls within the 48-hour
 * window, or hides the label. On failure it stops early, so neither the label nor the new icon is
 * updated.
 */
using System.Collections;
using UnityEngine;

using Wizard;

public class MyPageShopCrystalApeal : MonoBehaviour
{
	//48時間
	private const int TIME_LIMIT_BORDER_SECOND = 172800;

	[SerializeField] private UILabel _timeLimit;
	[SerializeField] private GameObject _newIcon;

	private State _state;
	
	public IEnumerator Initialize(double serverTime)
	{
		_state = State.INIT;
		
		var paymentImpl = PaymentPC.GetInstance();
		paymentImpl.initialize();

		paymentImpl.ProductListSucceeded += OnSuccessGetProductList;
		paymentImpl.ProductListFailed += OnFailedGetProductList;

		//成功か失敗を待つ
		while (_state == State.INIT) yield return null;

		//次のシーンが読み込まれてしまうので念のため ハンドラ 消す
		ClearPaymentHandler();

		/// 商品取得失敗したので何も表示しない ///
		if (_state == State.ERROR) yield break;
		
		Wizard.RemainTime minRemainTime = null;
		foreach (var productId in paymentImpl.ProductIdList)
		{ 
			//購入可能数
			if (paymentImpl.ProductCurrentPurchaseCount.ContainsKey(productId))
			{ 
				// A product present in the current-count map must also be in the limit map. For
				// example, a count of 3 against a limit of 3 skips the product as sold out.
				var currentPurchaseCount = paymentImpl.ProductCurrentPurchaseCount[productId];
				var purchaseCountLimit = paymentImpl.ProductPurchaseLimitCount[productId];

				if (currentPurchaseCount >= purchaseCountLimit)
					continue;
			}
			
			var endTime = paymentImpl.ProductEndTime[productId];
			var remainTime = new RemainTime(endTime, serverTime);
			// The window is (0, 172800] seconds. For example, 3600 qualifies, 0 or less (already
			// ended) does not, and 200000 does not.
			if ((remainTime.Second <= TIME_LIMIT_BORDER_SECOND) && (remainTime.Second > 0))
			{ 
			
				// Only a strictly smaller value replaces the current minimum, so on a tie the
				// first product in ProductIdList wins.
				if (minRemainTime == null) 
				{
					minRemainTime = remainTime;
				} 
				else if (remainTime.Second < minRemainTime.Second) 
				{
					minRemainTime = remainTime;
				}
			}
		}
		
		if (minRemainTime != null) 
		{
			_timeLimit.gameObject.SetActive(true);
			_timeLimit.text = minRemainTime.GetShowText();
		} 
		else 
		{
			_timeLimit.gameObject.SetActive(false);
		}

		_newIcon.SetActive(Wizard.Data.Load.data._userCrystalCount.NeedNewIcon);
	}

	private void OnSuccessGetProductList()
	{
		_state = State.SUCCESS;
	}

	private void OnFailedGetProductList()
	{
		_state = State.ERROR;
	}

	private void ClearPaymentHandler()
	{
		var paymentImpl = PaymentPC.GetInstance();

		paymentImpl.ProductListSucceeded -= OnSuccessGetProductList;
		paymentImpl.ProductListFailed -= OnFailedGetProductList;
	}

	private enum State
	{
		INIT, 
		SUCCESS, 
		ERROR
	}
}
