/*
 * Fills a grid with one SupplyLabelPlate per reward by cloning a hidden template, repositions the
 * grid, and returns the height the list needs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// [ショップ]文字列テキスト表示一覧
    /// </summary>
    public class SupplyLabelPlateListUI : MonoBehaviour
    {
        [SerializeField]
        private SupplyLabelPlate _SupplyTemplate;
        [SerializeField]
        private UIGrid _parentGrid;


        /// <summary>
        /// 表示する報酬のリストを設定し、表示するガチャのBOX全体の高さを返します。
        /// </summary>
        /// <param name="rewardInfoList"> 商品に含まれる報酬情報のリストです。 </param>
        /// <returns> 表示するBOX全体の大きさです。 </returns>
        public float SetSupplyList(List<ShopCommonRewardInfo> rewardInfoList)
        {
            // The template stays hidden so that only the clones appear.
            _SupplyTemplate.gameObject.SetActive(false);
            if (rewardInfoList.Count <= 0)
            {
                // An empty list returns 0 without adding anything to the grid.
                return 0;
            }

            for (int i = 0; i < rewardInfoList.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(_parentGrid.gameObject, _SupplyTemplate.gameObject);
                obj.SetActive(true);
                obj.GetComponent<SupplyLabelPlate>().SetSupplyText(rewardInfoList[i]);
            }
            _parentGrid.Reposition();

            // Example: 3 rewards with a cellHeight of 40 give 3 * 40 + 30 = 150.
            return rewardInfoList.Count * _parentGrid.cellHeight + 30f; // 30は上下15ずつの余白
        }
    }
}
