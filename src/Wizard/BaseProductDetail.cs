/*
 * Fills a shop product's detail view: the picture, one label row per reward cloned from a template
 * label, and the description. BuildParts creates those parts in code and places the template under
 * the reward grid, which is why SetProductDetail keeps the template while clearing old rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The detail of a shop product: its picture, a line for each of the goods it gives (their
	/// name and number) and its description.
	/// </summary>
	public class BaseProductDetail : MonoBehaviour
	{
		[SerializeField]
		protected UITexture _textureProduct;
		[SerializeField]
		protected UIGrid _rewardGrid;
		[SerializeField]
		protected UILabel _rewardItemOriginal;
		[SerializeField]
		protected UILabel _labelDescription;

		protected void SetProductDetail(Texture texture, List<ShopCommonRewardInfo> rewardInfoList, string description)
		{
			_textureProduct.mainTexture = texture;
			// A null texture hides the picture instead of showing an empty one.
			_textureProduct.gameObject.SetActive(texture != null);

			Transform grid = _rewardGrid.transform;
			// Removes every row left from a previous product except the template, which stays in
			// the grid for cloning.
			for (int i = grid.childCount - 1; i >= 0; i--)
			{
				if (grid.GetChild(i).gameObject != _rewardItemOriginal.gameObject)
				{
					Destroy(grid.GetChild(i).gameObject);
				}
			}
			// The template is hidden so it never shows as a reward row. Each clone is activated
			// separately, and rewardInfoList must not be null because foreach would throw.
			_rewardItemOriginal.gameObject.SetActive(false);
			foreach (ShopCommonRewardInfo reward in rewardInfoList)
			{
				GameObject item = NGUITools.AddChild(_rewardGrid.gameObject, _rewardItemOriginal.gameObject);
				item.SetActive(true);
				string numText;
				string nameText;
				ShopCommonUtility.GetRewardNames(reward.Type, reward.UserGoodsId, reward.Num, out numText, out nameText);
				// Each row reads as the reward's name, a space, then its number text, as given by
				// ShopCommonUtility.
				item.GetComponent<UILabel>().text = nameText + " " + numText;
			}
			// Lays out the new rows after all are added.
			_rewardGrid.Reposition();

			_labelDescription.text = description ?? string.Empty;
		}

		/// <summary>
		/// Builds the parts: a 300 by 300 picture, a vertical grid with 40-unit rows, the template
		/// label inside that grid, and a description label.
		/// </summary>
		protected static void BuildParts(GameObject root, BaseProductDetail detail)
		{
			detail._textureProduct = PrefabBuilder.Texture(root, "Product", 300, 300);
			detail._rewardGrid = PrefabBuilder.Child<UIGrid>(root, "RewardGrid");
			detail._rewardGrid.arrangement = UIGrid.Arrangement.Vertical;
			detail._rewardGrid.cellHeight = 40f;
			detail._rewardItemOriginal = PrefabBuilder.Label(detail._rewardGrid.gameObject, "RewardItem");
			detail._labelDescription = PrefabBuilder.Label(root, "Description");
		}
	}
}
