/*
 * Fills one shop plate for a sleeve product. SetData stores the product, shows its trimmed name
 * and cost, builds reward items through the reward view, and wires the buy button and sleeve-image
 * tap to caller callbacks. SetRewardLayout counts the built items by type, stacks the type-6 ones
 * by draw depth, and picks one serialized layout by those counts to position the items.
 * _SetBuyButton then shows either the buy button or the purchased label by reading ProductInfo, so
 * SetData must assign ProductInfo before calling it.
 */
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

public class CardSleevePlate : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Draw depth given to the first type-6 reward item; each following one gets one less.
	/// </summary>
	private const int SLEEVE_DEPTH_FRONT = 13;

	[UnityEngine.SerializeField]
	private UIEventListener _eventListenerSleeveImage;

	[UnityEngine.SerializeField]
	private Wizard.CardSleeveRewardView _cardSleeveRewardView;

	[UnityEngine.SerializeField]
	private UILabel _labelFree;

	[UnityEngine.SerializeField]
	private UILabel _labelCostCrystal;

	[UnityEngine.SerializeField]
	private UILabel _labelCostRupy;

	[UnityEngine.SerializeField]
	private UIButton m_BtnBuy;

	[UnityEngine.SerializeField]
	private UILabel m_LabelBuy;

	[UnityEngine.SerializeField]
	private UILabel m_LabelPurchased;

	[UnityEngine.SerializeField]
	private UILabel _LabelProductName;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject _rewardParent;

	/// <summary>
	/// Layout fields are named by how many type-6 and type-7 items they hold, and SetRewardLayout
	/// selects one of them by those two counts.
	/// </summary>
	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve1_Emblem0;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve2_Emblem0;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve3_Emblem0;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve4_Emblem0;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve5_Emblem0;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve0_Emblem1;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve0_Emblem2;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve0_Emblem3;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve0_Emblem4;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve0_Emblem5;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve1_Emblem1;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve1_Emblem2;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve1_Emblem3;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve1_Emblem4;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve2_Emblem1;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve2_Emblem2;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve2_Emblem3;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve3_Emblem1;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve3_Emblem2;

	[UnityEngine.SerializeField]
	private CardSleevePlateRewardLayout _layout_Sleeve4_Emblem1;

	/// <summary>
	/// Assigned at the start of SetData and read by _SetBuyButton for the free flag.
	/// </summary>
	public SleeveProductInfo ProductInfo
	{
		get;
		private set;
	}

	private void Start()
	{
		// Sets only the purchased label's text; whether it is visible is decided by _SetBuyButton.
		m_LabelPurchased.text = Wizard.Data.SystemText.Get("Shop_0100");
	}

	public void SetData(SleeveProductInfo productInfo, EventDelegate onPushBuyBtnCallback = null, System.Action onTapSleeveImage = null)
	{
		ProductInfo = productInfo;
		_LabelProductName.text = Wizard.ShopCommonUtility.TrimProductName(productInfo.saleInfo.name);
		SetRewardLayout(_cardSleeveRewardView.SetRewardItems(productInfo.rewardInfoList, _rewardParent));
		// Clearing before adding keeps a reused plate from also firing an earlier product's
		// callback; the image listener is overwritten for the same reason.
		m_BtnBuy.onClick.Clear();
		m_BtnBuy.onClick.Add(onPushBuyBtnCallback);
		_eventListenerSleeveImage.onClick = null;
		_eventListenerSleeveImage.onClick = delegate
		{
			Cute.EventExtension.Call(onTapSleeveImage);
		};
		Wizard.ShopCommonUtility.SetCostInfo(productInfo.saleInfo, _labelCostCrystal, _labelCostRupy, _labelFree, null);
		_SetBuyButton(!productInfo.is_purchased);
	}

	private void SetRewardLayout(List<Wizard.CardSleeveRewardItem> rewardList)
	{
		// Only items of Info.Type 6 and 7 are counted, but items of any other type stay in
		// rewardList and are still handed to the chosen layout.
		List<Wizard.CardSleeveRewardItem> sleeves = rewardList.FindAll((Wizard.CardSleeveRewardItem a) => a.Info.Type == 6);
		int sleeveCount = sleeves.Count;
		int emblemCount = rewardList.FindAll((Wizard.CardSleeveRewardItem a) => a.Info.Type == 7).Count;
		int depth = SLEEVE_DEPTH_FRONT;
		// Earlier list items get higher depth, so with three type-6 items the depths are 13, 12
		// and 11, and the first one is drawn in front.
		for (int i = 0; i < sleeveCount; i++)
		{
			sleeves[i].RewardTexture.depth = depth;
			depth--;
		}
		// Rows are the type-6 count and columns the type-7 count, each from 0 to 5; filled cells
		// are the combinations totalling 1 to 5 items, e.g. 2 and 3 selects
		// _layout_Sleeve2_Emblem3.
		CardSleevePlateRewardLayout[][] layouts = new CardSleevePlateRewardLayout[][]
		{
			new CardSleevePlateRewardLayout[]
			{
				null,
				_layout_Sleeve0_Emblem1,
				_layout_Sleeve0_Emblem2,
				_layout_Sleeve0_Emblem3,
				_layout_Sleeve0_Emblem4,
				_layout_Sleeve0_Emblem5
			},
			new CardSleevePlateRewardLayout[]
			{
				_layout_Sleeve1_Emblem0,
				_layout_Sleeve1_Emblem1,
				_layout_Sleeve1_Emblem2,
				_layout_Sleeve1_Emblem3,
				_layout_Sleeve1_Emblem4,
				null
			},
			new CardSleevePlateRewardLayout[]
			{
				_layout_Sleeve2_Emblem0,
				_layout_Sleeve2_Emblem1,
				_layout_Sleeve2_Emblem2,
				_layout_Sleeve2_Emblem3,
				null,
				null
			},
			new CardSleevePlateRewardLayout[]
			{
				_layout_Sleeve3_Emblem0,
				_layout_Sleeve3_Emblem1,
				_layout_Sleeve3_Emblem2,
				null,
				null,
				null
			},
			new CardSleevePlateRewardLayout[]
			{
				_layout_Sleeve4_Emblem0,
				_layout_Sleeve4_Emblem1,
				null,
				null,
				null,
				null
			},
			new CardSleevePlateRewardLayout[]
			{
				_layout_Sleeve5_Emblem0,
				null,
				null,
				null,
				null,
				null
			}
		};
		// A null cell, such as zero items of both types, applies no layout at all.
		if (layouts[sleeveCount][emblemCount] != null)
		{
			layouts[sleeveCount][emblemCount].SetRewardObjs(rewardList);
		}
	}

	/// <summary>
	/// True shows and enables the buy button, with one of two label texts chosen by
	/// saleInfo.isFree; false hides the button and shows the purchased label instead.
	/// </summary>
	private void _SetBuyButton(bool isEnable)
	{
		if (isEnable)
		{
			m_BtnBuy.gameObject.SetActive(value: true);
			m_BtnBuy.isEnabled = true;
			m_LabelPurchased.gameObject.SetActive(value: false);
			if (ProductInfo.saleInfo.isFree)
			{
				m_LabelBuy.text = Wizard.Data.SystemText.Get("Shop_0099");
			}
			else
			{
				m_LabelBuy.text = Wizard.Data.SystemText.Get("Shop_0095");
			}
		}
		else
		{
			m_BtnBuy.gameObject.SetActive(value: false);
			m_LabelPurchased.gameObject.SetActive(value: true);
		}
	}
}
