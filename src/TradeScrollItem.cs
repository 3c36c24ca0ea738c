using System;
using System.Globalization;
using Cute;
using UnityEngine;
using Wizard;

/// <summary>
/// A product plate of the exchange shop: its name, image, price (the discount price while the
/// discount runs), how many more can be had, and the button that buys or chooses it.
/// </summary>
public class TradeScrollItem : MonoBehaviour
{
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _priceLabel;
	[SerializeField]
	private UILabel _limitLabel;
	[SerializeField]
	private UITexture _itemTexture;
	[SerializeField]
	private UIButton _button;

	public ExchangeInfoTask.ExchangeSeries ExchangeSeries { get; private set; }
	public ExchangeInfoTask.ExchangeProduct ProductInfo { get; private set; }

	/// <summary>
	/// Shows the product of the series; onClick runs on the button, onSet once the plate is
	/// set up.
	/// </summary>
	public void SetData(ExchangeInfoTask.ExchangeSeries series, ExchangeInfoTask.ExchangeProduct product, EventDelegate onClick, Action onSet)
	{
		ExchangeSeries = series;
		ProductInfo = product;
		_button.onClick.Clear();
		_button.onClick.Add(onClick);
		string path = Toolbox.ResourcesManager.GetAssetTypePath(product.item_image,
			product.IsEmotionProduct() ? ResourcesManager.AssetLoadPathType.ExchangeEmotionItem : ResourcesManager.AssetLoadPathType.ExchangeItem, true);
		_itemTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);
		UpdateUI();
		onSet.Call();
	}

	/// <summary>
	/// Shows the price and the number left as they are now.
	/// </summary>
	public void UpdateUI()
	{
		if (ProductInfo == null)
		{
			return;
		}
		_nameLabel.text = ProductInfo.product_name;
		_priceLabel.text = GetPrice().ToString();
		int left = GetLeftCount();
		_limitLabel.gameObject.SetActive(ProductInfo.purchase_limit > 0);
		_limitLabel.text = left.ToString();
		_button.isEnabled = ProductInfo.purchase_limit <= 0 || left > 0;
	}

	/// <summary>
	/// Whether the player holds enough of the series' currency for the price.
	/// </summary>
	public bool HaveEnoughCurrency()
	{
		return ShopCommonUtility.GetItemAmount(ExchangeSeries.currency_type, ExchangeSeries.currency_id) >= GetPrice();
	}

	private int GetPrice()
	{
		return IsInDiscount() ? ProductInfo.discount_price : ProductInfo.price;
	}

	private bool IsInDiscount()
	{
		if (ProductInfo.discount_price <= 0)
		{
			return false;
		}
		DateTime start;
		DateTime end;
		if (!DateTime.TryParse(ProductInfo.discount_start_time, CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
			|| !DateTime.TryParse(ProductInfo.discount_end_time, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
		{
			return false;
		}
		DateTime now = TimeUtil.GetAbsoluteTime();
		return start <= now && now < end;
	}

	/// <summary>
	/// How many more the player may have: the limit less those the player has.
	/// </summary>
	private int GetLeftCount()
	{
		int owned;
		Data.Load.data._exchangeOwnReward.TryGetValue(ProductInfo.product_id, out owned);
		return Mathf.Max(0, ProductInfo.purchase_limit - owned);
	}
}
