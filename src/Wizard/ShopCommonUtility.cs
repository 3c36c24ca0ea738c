using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What the shop's pages share: prices and the player's means to pay them, the purchase
	/// confirm, success and shortage dialogs, and the names and images of rewards and currencies.
	/// </summary>
	public static class ShopCommonUtility
	{
		/// <summary>The currency a product is bought with; sent to the server as its int value.</summary>
		public enum SalesType
		{
			free = 0,
			crystal = 1,
			rupy = 2,
			ticket = 3
		}

		/// <summary>Which image of an exchange currency: its thumbnail or its small currency icon.</summary>
		public enum TexType
		{
			thumbnail,
			currency
		}

		private const string CRYSTAL_NAME_KEY = "Common_0201";
		private const string RUPY_NAME_KEY = "Common_0202";
		private const string RED_ETHER_NAME_KEY = "Common_0205";
		private const string SPOT_CARD_POINT_NAME_KEY = "Common_0206";
		private const string TICKET_NAME_KEY = "Common_0207";
		private const string PRODUCT_NAME_ELLIPSIS = "…";
		private const int PRODUCT_NAME_MAX_LENGTH = 20;
		private const string TICKET_ICON_FORMAT = "item_{0}";
		private const string TICKET_ICON_RIGHT_DOWN_FORMAT = "item_{0}_s";

		private static readonly Color BUTTON_LABEL_ENABLE_COLOR = Color.white;
		private static readonly Color BUTTON_LABEL_DISABLE_COLOR = new Color(0.6f, 0.6f, 0.6f, 1f);

		/// <summary>The item master's entry of an exchange currency (kind and id), or null.</summary>
		public static ZenvalorItemData GetItemDataByType(int type, long id)
		{
			ZenvalorItemData byType = null;
			foreach (KeyValuePair<int, ZenvalorItemData> pair in Data.Master.ZenvalorItemDic)
			{
				if (pair.Value.type != type)
				{
					continue;
				}
				if (pair.Value.item_id == id)
				{
					return pair.Value;
				}
				if (byType == null)
				{
					byType = pair.Value;
				}
			}
			return byType;
		}

		/// <summary>How many of a currency (kind and id) the player holds.</summary>
		public static int GetItemAmount(int type, long id)
		{
			return PlayerStaticData.GetHaveUserGoods((UserGoods.Type)type, id);
		}

		/// <summary>The image name of an exchange currency; empty when the master has none.</summary>
		public static string GetExchangeTexName(int type, long id, TexType texType)
		{
			ZenvalorItemData item = GetItemDataByType(type, id);
			if (item == null)
			{
				return string.Empty;
			}
			return texType == TexType.currency ? item.currency_path : item.thumbnail_path;
		}

		/// <summary>How many of an exchange product the player already owns.</summary>
		public static int GetRewardAmount(int productId)
		{
			int amount;
			Dictionary<long, int> owned = Data.Load.data._exchangeOwnReward;
			return owned != null && owned.TryGetValue(productId, out amount) ? amount : 0;
		}

		/// <summary>
		/// How many of a product can be bought at once: no more than the currency pays for, nor
		/// than the limit leaves (a limit of 0 or less is none); at least 1.
		/// </summary>
		public static int GetMaxBuyAmount(int costPer, int ownCurrency, int ownedNum, int limit)
		{
			int max = costPer > 0 ? ownCurrency / costPer : int.MaxValue;
			if (limit > 0)
			{
				max = Math.Min(max, limit - ownedNum);
			}
			return Math.Max(max, 1);
		}

		/// <summary>Whether the player can pay the product's price in that currency.</summary>
		public static bool CanPay(ShopCommonSaleInfo info, SalesType type)
		{
			switch (type)
			{
				case SalesType.free:
					return info.isFree;
				case SalesType.crystal:
					return info.costCrystal != null && PlayerStaticData.UserCrystalCount >= info.costCrystal.Value;
				case SalesType.rupy:
					return info.costRupy != null && PlayerStaticData.UserRupyCount >= info.costRupy.Value;
				case SalesType.ticket:
					if (info.costTicket == null || info.costTicketItemId == null)
					{
						return false;
					}
					return PlayerStaticData.GetHaveUserGoods(UserGoods.Type.Item, info.costTicketItemId.Value) >= info.costTicket.Value;
			}
			return false;
		}

		/// <summary>
		/// Whether the player can pay; if not, opens the shortage dialog of that currency
		/// (onOpenShortage when it opens, onCloseShortage when it closes, onTouchBack when its
		/// back is touched).
		/// </summary>
		public static bool IsHaveEnoughCost(ShopCommonSaleInfo info, SalesType type, Action onOpenShortage, Action onCloseShortage = null, Action onTouchBack = null)
		{
			if (CanPay(info, type))
			{
				return true;
			}
			DialogBase dialog;
			if (type == SalesType.crystal)
			{
				dialog = CreateCrystalShortagePopup();
			}
			else
			{
				string key = type == SalesType.rupy ? RUPY_NAME_KEY : TICKET_NAME_KEY;
				dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
				dialog.SetTitleLabel(SystemText.Get("Shop_0023"));
				dialog.SetText(SystemText.Get("Shop_0024", SystemText.Get(key)));
			}
			if (dialog == null)
			{
				return false;
			}
			onOpenShortage.Call();
			dialog.OnClose += () => onCloseShortage.Call();
			if (onTouchBack != null)
			{
				dialog.onPushButton4 += onTouchBack;
			}
			return false;
		}

		/// <summary>The dialog telling crystals are short, whose button opens the crystal shop.</summary>
		public static DialogBase CreateCrystalShortagePopup()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetTitleLabel(SystemText.Get("Shop_0023"));
			dialog.SetText(SystemText.Get("Shop_0024", SystemText.Get(CRYSTAL_NAME_KEY)));
			dialog.SetButtonText(SystemText.Get("MyPage_0016"));
			dialog.onPushButton1 += () => UIManager.GetInstance().CreateCystalBuy();
			return dialog;
		}

		/// <summary>A purchase confirm dialog whose buy button runs onBuy.</summary>
		public static DialogBase CreateBasePopupPurchaseConfirm(EventDelegate onBuy)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetTitleLabel(SystemText.Get("Shop_0135"));
			dialog.SetButtonText(SystemText.Get("Shop_0022"));
			dialog.SetButtonDelegate(onBuy);
			return dialog;
		}

		/// <summary>
		/// The confirm dialog of buying a product with one currency: the price, what the player
		/// holds before and after; buying runs buyBtnAction. A legal notice key adds its text.
		/// </summary>
		public static DialogBase CreatePurchaseConfirmPopup(ShopCommonSaleInfo info, SalesType type, PurchaseConfirm prefab, Action buyBtnAction, string tokushoUrlKey = null)
		{
			DialogBase dialog = CreateBasePopupPurchaseConfirm(new EventDelegate(() => buyBtnAction.Call()));
			PurchaseConfirm confirm = UnityEngine.Object.Instantiate<PurchaseConfirm>(prefab);
			dialog.SetObj(confirm.gameObject);
			string message = SystemText.Get("Shop_0101", info.name);
			switch (type)
			{
				case SalesType.free:
					confirm.SetFreeConfirmDialog(message);
					break;
				case SalesType.crystal:
					confirm.SetClystalConfirmDialog(info.costCrystal.GetValueOrDefault(), message, PlayerStaticData.UserCrystalCount);
					break;
				case SalesType.rupy:
					confirm.SetRupyConfirmDialog(info.costRupy.GetValueOrDefault(), message, PlayerStaticData.UserRupyCount);
					break;
				case SalesType.ticket:
					long ticketId = info.costTicketItemId.GetValueOrDefault();
					confirm.SetConfirmDialog(info.costTicket.GetValueOrDefault(), message,
						PlayerStaticData.GetHaveUserGoods(UserGoods.Type.Item, ticketId), UserGoods.Type.Item, ticketId);
					break;
			}
			if (!string.IsNullOrEmpty(tokushoUrlKey))
			{
				confirm.SetWarningText(SystemText.Get(tokushoUrlKey));
			}
			return dialog;
		}

		/// <summary>The dialog telling the product was bought.</summary>
		public static DialogBase CreatePurchaseSuccess(string productName)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			dialog.SetTitleLabel(SystemText.Get("Shop_0136"));
			dialog.SetText(SystemText.Get("Shop_0102", productName));
			return dialog;
		}

		/// <summary>The dialog telling the daily packs of today are all bought.</summary>
		public static DialogBase CreateDailyGachaLimits()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			dialog.SetTitleLabel(SystemText.Get("Shop_0135"));
			dialog.SetText(SystemText.Get("Shop_0048"));
			return dialog;
		}

		/// <summary>Shows each price label of the currencies the product takes, or the free label.</summary>
		public static void SetCostInfo(ShopCommonSaleInfo info, UILabel crystal, UILabel rupy, UILabel free, UILabel ticket)
		{
			SetCostLabel(crystal, info.isFree ? null : info.costCrystal);
			SetCostLabel(rupy, info.isFree ? null : info.costRupy);
			SetCostLabel(ticket, info.isFree ? null : info.costTicket);
			if (free != null)
			{
				free.gameObject.SetActive(info.isFree);
			}
		}

		private static void SetCostLabel(UILabel label, int? cost)
		{
			if (label == null)
			{
				return;
			}
			label.gameObject.SetActive(cost != null);
			if (cost != null)
			{
				label.text = cost.Value.ToString();
			}
		}

		/// <summary>A button's label is greyed while the button cannot be pressed.</summary>
		public static void SetButtonLabelStyle(UIButton button, UILabel label)
		{
			if (button == null || label == null)
			{
				return;
			}
			label.color = button.isEnabled ? BUTTON_LABEL_ENABLE_COLOR : BUTTON_LABEL_DISABLE_COLOR;
		}

		/// <summary>A product name on one line, cut with an ellipsis past maxLength characters.</summary>
		public static string TrimProductName(string name, int maxLength = PRODUCT_NAME_MAX_LENGTH)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			string line = name.Replace("\n", "");
			if (line.Length <= maxLength)
			{
				return line;
			}
			return line.Substring(0, maxLength) + PRODUCT_NAME_ELLIPSIS;
		}

		/// <summary>A player's name without NGUI's markup, so it shows as plain text.</summary>
		public static string FilterUserName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			return Global.ConvertToWithoutBBCode(name);
		}

		public static string GetTicketIconPath(string itemId, bool isFetch = false)
		{
			return Toolbox.ResourcesManager.GetAssetTypePath(string.Format(TICKET_ICON_FORMAT, itemId), ResourcesManager.AssetLoadPathType.Item, isFetch);
		}

		public static string GetTicketIconRightDownPath(string itemId, bool isFetch = false)
		{
			return Toolbox.ResourcesManager.GetAssetTypePath(string.Format(TICKET_ICON_RIGHT_DOWN_FORMAT, itemId), ResourcesManager.AssetLoadPathType.Item, isFetch);
		}

		/// <summary>The image of a reward: an emblem's own image, otherwise its goods' image.</summary>
		public static string GetRewardImagePath(ShopCommonRewardInfo info, bool isFetch = false)
		{
			UserGoods.Type type = (UserGoods.Type)info.Type;
			if (type == UserGoods.Type.Emblem)
			{
				return Toolbox.ResourcesManager.GetAssetTypePath(Data.Master.EmblemMgr.GetResourcePath(info.UserGoodsId), ResourcesManager.AssetLoadPathType.Emblem_M, isFetch);
			}
			return Toolbox.ResourcesManager.GetAssetTypePath(UserGoods.GetUserGoodsImageName(type, info.UserGoodsId, false), ResourcesManager.AssetLoadPathType.Item, isFetch);
		}

		/// <summary>A reward's name with its number, e.g. "Sleeve name" or "Crystal x100".</summary>
		public static string GetRewardDetailName(ShopCommonRewardInfo info)
		{
			string name = UserGoods.getUserGoodsName((UserGoods.Type)info.Type, info.UserGoodsId);
			return info.Num > 1 ? string.Format("{0}×{1}", name, info.Num) : name;
		}

		/// <summary>A reward's kind and name, as a supply plate shows them.</summary>
		public static void GetRewardNames(ShopCommonRewardInfo info, out string typeText, out string nameText)
		{
			string number;
			GetRewardNames(info.Type, info.UserGoodsId, info.Num, out number, out nameText);
			typeText = GetGoodsTypeName((UserGoods.Type)info.Type);
			if (info.Num > 1)
			{
				nameText = string.Format("{0}×{1}", nameText, number);
			}
		}

		/// <summary>A number of goods as a price shows it: the number and the goods' name.</summary>
		public static void GetRewardNames(int type, long id, int num, out string numText, out string nameText)
		{
			GetRewardNames(type, id, num, out numText, out nameText, true);
		}

		/// <summary>
		/// The number and name of goods; with withName false the first text is the goods' name
		/// and the second the number alone.
		/// </summary>
		public static void GetRewardNames(int type, long id, int num, out string firstText, out string secondText, bool withName)
		{
			string name = UserGoods.getUserGoodsName((UserGoods.Type)type, id);
			if (withName)
			{
				firstText = num.ToString();
				secondText = name;
			}
			else
			{
				firstText = name;
				secondText = num.ToString();
			}
		}

		private static string GetGoodsTypeName(UserGoods.Type type)
		{
			switch (type)
			{
				case UserGoods.Type.Crystal:
				case UserGoods.Type.CrystalFree:
					return SystemText.Get(CRYSTAL_NAME_KEY);
				case UserGoods.Type.Rupy:
					return SystemText.Get(RUPY_NAME_KEY);
				case UserGoods.Type.RedEther:
					return SystemText.Get(RED_ETHER_NAME_KEY);
				case UserGoods.Type.SpotCardPoint:
					return SystemText.Get(SPOT_CARD_POINT_NAME_KEY);
				default:
					return SystemText.Get("Shop_GoodsType_" + (int)type);
			}
		}
	}
}
