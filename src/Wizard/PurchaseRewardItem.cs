/*
 * Renders one purchase-milestone reward slot. SetUserGoods hides every alternate layout, then
 * chooses one from the number and goods types of the rewards and fills its textures, count and
 * acquired state. Card rewards reuse a card object the caller passes in. Sleeve and emblem layouts
 * get a collider and a click handler that opens a detail dialog listing every reward. SetTexture
 * resolves each asset path by goods type, and SetScale keeps the text labels at their own size
 * when the whole item is scaled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Wizard
{
	public class PurchaseRewardItem : MonoBehaviour
	{
		[SerializeField] private UILabel _labelPurchaseNth = null;
		[SerializeField] private GameObject _objCardLayout = null;
		[SerializeField] private GameObject _objCardRoot = null;

		[SerializeField] private GameObject _objSleeveLayout = null;
		[SerializeField] private UITexture _textureSleeve = null;
		[SerializeField] private GameObject _objEmblemLayout = null;
		[SerializeField] private UITexture _textureEmblem = null;
		[SerializeField] private GameObject _objTwoEmblemsLayout = null;
		[SerializeField] private UITexture[] _textureTwoEmblems = null;
		[SerializeField] private GameObject _objComboSleeveEmblemLayout = null;
		[SerializeField] private UITexture _textureComboSleeve = null;
		[SerializeField] private UITexture _textureComboEmblem = null;
		[SerializeField] private GameObject _objComboMultiEmblemsParent = null;
		[SerializeField] private UITexture[] _textureComboMultiEmblems = null;

		[SerializeField] private GameObject _objItemLayout = null;
		[SerializeField] private UITexture _textureItem = null;

		[SerializeField] private UILabel _labelAcquired = null;
		[SerializeField] private UISprite _spriteAcquiredCardMask = null;
		[SerializeField] private GameObject _objItemNum = null;
		[SerializeField] private UILabel _labelItemNum = null;
		/// <summary>
		/// These are all the alternate layouts; SetUserGoods deactivates them first, so only the
		/// layout chosen for the current rewards is visible.
		/// </summary>
		[SerializeField] private GameObject[] _objLayouts = null;

		/// <summary>
		/// Size and center given to the BoxCollider that SetRewardDetailDialog adds to sleeve and
		/// emblem layouts, making them clickable.
		/// </summary>
		[SerializeField] private Vector3 _sleeveAndEmblemColliderSize = new Vector3(200f, 200f, 0f);
		[SerializeField] private Vector3 _sleeveAndEmblemColliderCenter = new Vector3(0, 0, 0);

		private readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0, 0, 0, 0);

		/// <summary>
		/// Used as the detail dialog title when it is non-empty and NtSpecialDialogText is empty;
		/// otherwise the default system text is used.
		/// </summary>
		public string DetailDialogTitleOverride { get; set; }

		private const string PATH_REWARD_DETAIL_NORMAL = "UI/layoutParts/Dialog/DialogSleeveDetail";
		private const string PATH_REWARD_DETAIL_LARGE = "UI/layoutParts/Dialog/DialogSleeveDetailLarge";

		/// <summary>
		/// When non-empty, this is a system text key whose text becomes the detail dialog title,
		/// ahead of DetailDialogTitleOverride.
		/// </summary>
		public string NtSpecialDialogText = "";

		private static CardSleeveDetailWindow InstantiateDetailPrefab(bool useLargeDetailDialog)
		{
			GameObject gameObject = (Instantiate(Resources.Load(useLargeDetailDialog ? PATH_REWARD_DETAIL_LARGE : PATH_REWARD_DETAIL_NORMAL)) as GameObject);
			return gameObject.GetComponent<CardSleeveDetailWindow>();
		}

		public void SetUserGoods(PurchaseRewardInfo purchaseReward, bool useLargeDetailDialog, GameObject cardObj = null)
		{
			SetPurchaseNthLabel(purchaseReward.PurchaseNthText);

			foreach (GameObject obj in _objLayouts)
			{
				obj.SetActive(false);
			}

			List<ShopCommonRewardInfo> rewardsList = purchaseReward.RewardInfoList;

			// With a single reward, the goods type picks the layout; any type other than card,
			// sleeve, emblem or item leaves every layout hidden.
			if (rewardsList.Count == 1)
			{
				ShopCommonRewardInfo reward = rewardsList[0];
				UserGoods.Type rewardType = (UserGoods.Type)reward.Type;
				switch (rewardType)
				{
					case UserGoods.Type.Card:
						SetCardLayout(reward, cardObj);
						ItemNumVisible(true);
						SetItemNum(reward);
						SetAcquired(_objCardLayout, purchaseReward.IsGet);

						// For an acquired card the mask is shown and the card's BoxCollider is
						// enabled, so cardObj must carry a BoxCollider in this case.
						if (purchaseReward.IsGet)
						{
							_spriteAcquiredCardMask.gameObject.SetActive(true);
							cardObj.GetComponent<BoxCollider>().enabled = true;
						}

						_objCardLayout.gameObject.SetActive(true);
						break;

					case UserGoods.Type.Sleeve:
						SetTexture(reward, _textureSleeve);
						ItemNumVisible(false);
						SetAcquired(_objSleeveLayout, purchaseReward.IsGet);
						_objSleeveLayout.gameObject.SetActive(true);

						SetRewardDetailDialog(_objSleeveLayout, rewardsList, useLargeDetailDialog);
						break;

					case UserGoods.Type.Emblem:
						SetTexture(reward, _textureEmblem);
						ItemNumVisible(false);
						SetAcquired(_objEmblemLayout, purchaseReward.IsGet);
						_objEmblemLayout.gameObject.SetActive(true);

						SetRewardDetailDialog(_objEmblemLayout, rewardsList, useLargeDetailDialog);
						break;

					case UserGoods.Type.Item:
						SetTexture(reward, _textureItem);
						ItemNumVisible(true);
						SetItemNum(reward);
						SetAcquired(_objItemLayout, purchaseReward.IsGet);
						_objItemLayout.gameObject.SetActive(true);
						break;
				}
			}
			else if (rewardsList.Count == 2)
			{
				// With two rewards, only one sleeve plus one emblem, or two emblems, get a layout;
				// any other pair leaves all layouts hidden.
				List<ShopCommonRewardInfo> sleeveRewardList = rewardsList.Where(reward => reward.Type == (int)UserGoods.Type.Sleeve).ToList();
				List<ShopCommonRewardInfo> emblemRewardList = rewardsList.Where(reward => reward.Type == (int)UserGoods.Type.Emblem).ToList();
				int sleeveCount = sleeveRewardList.Count;
				int emblemCount = emblemRewardList.Count;

				if (emblemCount == 1 && sleeveCount == 1)
				{
					SetTexture(sleeveRewardList[0], _textureComboSleeve);
					SetTexture(emblemRewardList[0], _textureComboEmblem);
					ItemNumVisible(false);
					SetAcquired(_objComboSleeveEmblemLayout, purchaseReward.IsGet);
					_objComboSleeveEmblemLayout.SetActive(true);

					SetRewardDetailDialog(_objComboSleeveEmblemLayout, rewardsList, useLargeDetailDialog);
				}
				else if (emblemCount == 2 && sleeveCount == 0)
				{
					SetTexture(emblemRewardList[0], _textureTwoEmblems[0]);
					SetTexture(emblemRewardList[1], _textureTwoEmblems[1]);
					ItemNumVisible(false);
					SetAcquired(_objTwoEmblemsLayout, purchaseReward.IsGet);
					_objTwoEmblemsLayout.SetActive(true);

					SetRewardDetailDialog(_objTwoEmblemsLayout, rewardsList, useLargeDetailDialog);
				}
			}
			else if (rewardsList.Count > 2)
			{
				List<ShopCommonRewardInfo> sleeveRewardList = rewardsList.Where(reward => reward.Type == (int)UserGoods.Type.Sleeve).ToList();
				List<ShopCommonRewardInfo> emblemRewardList = rewardsList.Where(reward => reward.Type == (int)UserGoods.Type.Emblem).ToList();
				int sleeveCount = sleeveRewardList.Count;
				int emblemCount = emblemRewardList.Count;
				// Counts rewards that are neither sleeve nor emblem; e.g. 1 sleeve, 3 emblems and
				// 1 item give 5 - 1 - 3 = 1, which rules out the combo layout below.
				int otherCount = rewardsList.Count - sleeveCount - emblemCount;

				// Three or more rewards use the combo layout only for exactly one sleeve with two
				// to four emblems and nothing else. Its single-emblem texture is hidden and the
				// multi-emblem parent is shown in its place.
				if (sleeveCount == 1 && emblemCount >= 2 && emblemCount <= 4 && otherCount == 0)
				{
					SetTexture(sleeveRewardList[0], _textureComboSleeve);
					for (int i = 0; i < _textureComboMultiEmblems.Length; i++)
					{
						// Slots past the last emblem are hidden; e.g. with 3 emblems, slot indexes
						// 0 to 2 are filled and shown and any slot from index 3 on is turned off.
						if (i > emblemCount - 1)
						{
							_textureComboMultiEmblems[i].gameObject.SetActive(false);
							continue;
						}

						SetTexture(emblemRewardList[i], _textureComboMultiEmblems[i]);
						_textureComboMultiEmblems[i].gameObject.SetActive(true);
					}
					ItemNumVisible(false);
					SetAcquired(_objComboSleeveEmblemLayout, purchaseReward.IsGet);
					_objComboSleeveEmblemLayout.gameObject.SetActive(true);
					_objComboMultiEmblemsParent.SetActive(true);
					_textureComboEmblem.gameObject.SetActive(false);

					SetRewardDetailDialog(_objComboSleeveEmblemLayout, rewardsList, useLargeDetailDialog);
				}
			}
		}

		private void SetPurchaseNthLabel(string purchaseNthText)
		{
			_labelPurchaseNth.text = purchaseNthText;
		}

		/// <summary>
		/// Reparents the supplied card object under the card root and resets its local position and
		/// scale so it sits at the root's origin.
		/// </summary>
		private void SetCardLayout(ShopCommonRewardInfo rewardCardInfo, GameObject cardObj)
		{
			cardObj.transform.parent = _objCardRoot.transform;
			cardObj.transform.localPosition = Vector3.zero;
			cardObj.transform.localScale = Vector3.one;
			cardObj.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
			cardObj.SetActive(true);
		}

		/// <summary>
		/// Builds the asset path from the goods type. Sleeve ids pass through GetExistingSleeveId
		/// first, emblems use the goods id directly, and items use the thumbnail of the master item
		/// with the same goods id. An unmatched item or any other type returns without changing the
		/// texture.
		/// </summary>
		private void SetTexture(ShopCommonRewardInfo rewardInfo, UITexture uiTexture)
		{
			string fullPath = string.Empty;
			long sleeveId = 3000011;
			UserGoods.Type rewardType = (UserGoods.Type)rewardInfo.Type;
			switch (rewardType)
			{
				case UserGoods.Type.Sleeve:
					sleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId(rewardInfo.UserGoodsId);
					fullPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, true);
					break;

				case UserGoods.Type.Emblem:
					fullPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(rewardInfo.UserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, true);
					break;

				case UserGoods.Type.Item:
					Item item = Data.Master.ItemList.Find((Item data) => data.UserGoodsId == rewardInfo.UserGoodsId);
					if (item == null)
					{
						return;
					}

					fullPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(item.thumbnail, Cute.ResourcesManager.AssetLoadPathType.Item, true);
					break;

				default:
					return;
			}

			Texture tex = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(fullPath, true);
			uiTexture.mainTexture = tex;
			// After the texture is assigned and the material cleared, premium sleeves are handed
			// to the card manager with the resolved sleeve id for their own texture setup.
			uiTexture.material = null;
			if (rewardInfo.Type == (int)UserGoods.Type.Sleeve)
			{
				Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveId);

				if (sleeve.IsPremiumSleeve)
				{
					UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(uiTexture, sleeve.sleeve_id);
				}
			}
		}

		public void ItemNumVisible(bool visible)
		{
			_objItemNum.gameObject.SetActive(visible);
		}

		private void SetItemNum(ShopCommonRewardInfo rewardInfo)
		{
			_labelItemNum.text = rewardInfo.Num.ToString();
		}

		/// <summary>
		/// The acquired label is a single shared object, so the most recent call decides whether it
		/// shows. Both the layout and the item-count object are greyed out when the reward is
		/// acquired.
		/// </summary>
		private void SetAcquired(GameObject layout, bool isAcquired)
		{
			_labelAcquired.gameObject.SetActive(isAcquired);

			UIManager.SetObjectToGrey(layout, isAcquired, true);
			UIManager.SetObjectToGrey(_objItemNum, isAcquired, true);
		}

		/// <summary>
		/// Adds a BoxCollider so the layout receives clicks, then assigns the click handler,
		/// replacing any earlier one on that object. Each click creates a new close-only dialog and
		/// instantiates a fresh detail window filled with the full reward list.
		/// </summary>
		private void SetRewardDetailDialog(GameObject root, List<ShopCommonRewardInfo> rewardList, bool useLargeDetailDialog)
		{
			BoxCollider bc = root.AddComponent<BoxCollider>();
			bc.size = _sleeveAndEmblemColliderSize;
			bc.center = _sleeveAndEmblemColliderCenter;

			UIEventListener.Get(root).onClick = (GameObject obj) =>
			{
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetSize(DialogBase.Size.M);
				// Title priority: the NtSpecialDialogText key first, then
				// DetailDialogTitleOverride, then the "Shop_0185" system text.
				if (string.IsNullOrEmpty(NtSpecialDialogText))
				{
					dialog.SetTitleLabel((string.IsNullOrEmpty(DetailDialogTitleOverride)) ? Data.SystemText.Get("Shop_0185") : DetailDialogTitleOverride);
				}
				else
				{
					dialog.SetTitleLabel(Data.SystemText.Get(NtSpecialDialogText));
				}
				dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

				var detailWindow = InstantiateDetailPrefab(useLargeDetailDialog);
				dialog.SetObj(detailWindow.gameObject);
				detailWindow.SetData(rewardList, string.Empty);
			};
		}

		public void SetScale(float scale)
		{
			transform.localScale = new Vector3(scale, scale, 1f);

			// The purchase label and the item count's parent get the inverse scale, so their
			// on-screen size stays unchanged; e.g. a scale of 0.5 gives them a local scale of 2.
			Vector3 reverseScaleConstant = new Vector3(1f / scale, 1f / scale, 1f);
			_labelPurchaseNth.transform.localScale = reverseScaleConstant;
			_labelItemNum.transform.parent.localScale = reverseScaleConstant;
		}
	}
}
