using System;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The dialog body choosing how to pay for a shop product: a button for each currency it
	/// takes, showing the price, greyed when the player cannot pay; a button closes the dialog
	/// and runs its callback.
	/// </summary>
	public class BaseSelectBuyMeansDialog : MonoBehaviour
	{
		[SerializeField]
		protected UIButton _buttonCrystal;
		[SerializeField]
		protected UILabel _labelCostCrystal;
		[SerializeField]
		protected UIButton _buttonRupy;
		[SerializeField]
		protected UILabel _labelCostRupy;
		[SerializeField]
		protected UIButton _buttonTicket;
		[SerializeField]
		protected UILabel _labelCostTicket;
		[SerializeField]
		protected UILabel _labelProductName;

		protected DialogBase _dialog;

		/// <summary>Shows the product's prices and binds each currency's button.</summary>
		protected void _Init(ShopCommonSaleInfo saleInfo, DialogBase dialog, Action onPushBuyCrystal, Action onPushBuyRupy, Action onPushBuyTicket = null)
		{
			_dialog = dialog;
			if (_labelProductName != null)
			{
				_labelProductName.text = saleInfo.name;
			}
			SetButton(_buttonCrystal, _labelCostCrystal, saleInfo.costCrystal, ShopCommonUtility.CanPay(saleInfo, ShopCommonUtility.SalesType.crystal), onPushBuyCrystal);
			SetButton(_buttonRupy, _labelCostRupy, saleInfo.costRupy, ShopCommonUtility.CanPay(saleInfo, ShopCommonUtility.SalesType.rupy), onPushBuyRupy);
			SetButton(_buttonTicket, _labelCostTicket, saleInfo.costTicket, ShopCommonUtility.CanPay(saleInfo, ShopCommonUtility.SalesType.ticket), onPushBuyTicket);
		}

		private void SetButton(UIButton button, UILabel costLabel, int? cost, bool canPay, Action onPush)
		{
			if (button == null)
			{
				return;
			}
			bool isOnSale = cost != null && onPush != null;
			button.gameObject.SetActive(isOnSale);
			if (!isOnSale)
			{
				return;
			}
			if (costLabel != null)
			{
				costLabel.text = cost.Value.ToString();
			}
			UIManager.SetObjectToGrey(button.gameObject, !canPay);
			EventDelegate.Set(button.onClick, () =>
			{
				if (_dialog != null)
				{
					_dialog.Close();
				}
				onPush();
			});
		}
	}
}
