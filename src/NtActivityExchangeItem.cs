/*
 * Shows one prize tile of an exchange list. UpdateUI fills the picture, name, price and remaining
 * count from a product and sets the sold-out and selected marks. It also rewires the tile's click
 * and drag handlers on each call, so a tile can be reused for another product. BuildPrefab makes
 * the same tile entirely in code.
 */
using System;
using UnityEngine;
using Wizard;

/// <summary>
/// One prize of the cheer event's exchange: its picture, name, price and how many more may be
/// taken, marked when it is the prize shown; a tap shows it, a drag turns the page.
/// </summary>
public class NtActivityExchangeItem : MonoBehaviour
{
	[SerializeField]
	private UITexture _texture;
	[SerializeField]
	private UILabel _labelName;
	[SerializeField]
	private UILabel _labelPrice;
	[SerializeField]
	private UILabel _labelLimit;
	[SerializeField]
	private GameObject _selectedMark;
	[SerializeField]
	private GameObject _soldOutMark;

	private NtActivityExchange _parent;

	public ExchangeInfoTask.ExchangeProduct Product { get; private set; }

	public void Init(NtActivityExchange parent)
	{
		_parent = parent;
	}

	public void UpdateUI(int curProductId, ExchangeInfoTask.ExchangeProduct product, Action<int> onSelect, UIEventListener.VectorDelegate onDrag, UIEventListener.VoidDelegate onDragEnd)
	{
		Product = product;
		_texture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(product.item_image, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, true), true, false);
		_labelName.text = product.product_name;
		_labelPrice.text = product.price.ToString();
		// A limit of 0 or less means no limit.
		bool isLimited = product.purchase_limit > 0;
		_labelLimit.gameObject.SetActive(isLimited);
		// Example: a limit of 5 with 2 bought shows 3/5; the text is set even when the label is
		// hidden.
		_labelLimit.text = (product.purchase_limit - product.user_product_count) + "/" + product.purchase_limit;
		// Sold out once the bought count reaches the limit, so 5 of 5 shows 0/5; an unlimited
		// prize is never sold out.
		_soldOutMark.SetActive(isLimited && product.user_product_count >= product.purchase_limit);
		_selectedMark.SetActive(product.product_id == curProductId);

		UIEventListener listener = UIEventListener.Get(gameObject);
		// Replaced on every call, so a click reports the product last passed in; with no onSelect
		// the click does nothing.
		listener.onClick = g =>
		{
			if (onSelect != null)
			{
				onSelect(product.product_id);
			}
		};
		listener.onDrag = onDrag;
		listener.onDragEnd = onDragEnd;
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtActivityExchangeItem");
		// The collider lets the UIEventListener on this object receive taps and drags.
		root.AddComponent<BoxCollider>();
		NtActivityExchangeItem item = root.AddComponent<NtActivityExchangeItem>();
		item._texture = PrefabBuilder.Texture(root, "Texture", 120, 120);
		item._labelName = PrefabBuilder.Label(root, "Name");
		item._labelPrice = PrefabBuilder.Label(root, "Price");
		item._labelLimit = PrefabBuilder.Label(root, "Limit");
		item._selectedMark = PrefabBuilder.Child(root, "Selected");
		item._soldOutMark = PrefabBuilder.Child(root, "SoldOut");
		return root;
	}
}
