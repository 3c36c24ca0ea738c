using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SkinPurchase;

namespace Wizard
{
	/// <summary>
	/// The detail of a leader skin product, or of a whole series: the skin's (or the series')
	/// picture, the goods it gives and its description.
	/// </summary>
	public class SkinProductDetail : BaseProductDetail
	{
		public void SetMultiProductDetail(SkinSeriesPurchaseInfo seriesInfo)
		{
			string description = seriesInfo.productList.Count > 0 ? seriesInfo.productList[0].description : string.Empty;
			SetProductDetail(LoadThumbnail(seriesInfo.saleInfo.path), seriesInfo.RewardInfoList, description);
		}

		/// <summary>description may be null: the product's own is shown then.</summary>
		public void SetSingleProductDetail(SkinProductInfo productInfo, string description)
		{
			SetProductDetail(LoadThumbnail(productInfo.leader_skin_id.ToString()), productInfo.rewardInfoList, description ?? productInfo.description);
		}

		private static Texture LoadThumbnail(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Cute.ResourcesManager resourcesManager = Cute.Toolbox.ResourcesManager;
			return resourcesManager.LoadObject<Texture>(resourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail), false, false);
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("SkinProductDetail");
			BuildParts(root, root.AddComponent<SkinProductDetail>());
			return root;
		}
	}
}
