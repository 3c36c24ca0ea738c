/*
 * Shows one shop reward as two labels, a type text and a name text, both produced by
 * ShopCommonUtility.GetRewardNames from the reward info.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// [ショップ]文字列テキスト表示用プレート
    /// </summary>
    public class SupplyLabelPlate : MonoBehaviour
    {
        [SerializeField]
        private UILabel _labelSupplyType = null;    // 種類
        [SerializeField]
        private UILabel _labelSupplyName = null;    // 商品名

        public void SetSupplyText(ShopCommonRewardInfo rewardInfo)
        {
            string supplyTypeText = null;
            string supplyNameText = null;
            ShopCommonUtility.GetRewardNames(rewardInfo, out supplyTypeText, out supplyNameText);

            _labelSupplyType.text = supplyTypeText;
            _labelSupplyName.text = supplyNameText;
        }
    }
}
