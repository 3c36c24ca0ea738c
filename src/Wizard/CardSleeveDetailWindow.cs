/*
 * Shows a sleeve product's description and its rewards. The product overload builds a localized
 * description from the sale name with line breaks removed, then passes it to the list overload.
 * The list overload fills the label and has the reward view populate the grid. It then narrows the
 * cell width when five or more rewards are listed and repositions the grid.
 */
namespace Wizard
{
    using System.Collections.Generic;
    using UnityEngine;
    using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

    public class CardSleeveDetailWindow : MonoBehaviour
    {
        private const int GRID_CELL_WIDTH_BOUNDARY_COUNT = 5;
        private const int GRID_CELL_WIDTH_DEFAULT = 182;
        private const int GRID_CELL_WIDTH_5_ITEMS = 160;

        [SerializeField]
        private UIGrid _rewardGrid;

        [SerializeField]
        private UILabel _labelDescription;

        [SerializeField]
        private CardSleeveRewardView _cardSleeveRewardView;

        public void SetData(SleeveProductInfo productInfo)
        {
            var description = Data.SystemText.Get("Shop_0102", new string[] { productInfo.saleInfo.name.Replace("\n", "") });
            this.SetData(productInfo.rewardInfoList, description);
        }

        public void SetData(List<ShopCommonRewardInfo> rewardInfoList, string description)
        {
            this._labelDescription.text = description;
            this._cardSleeveRewardView.SetRewardItems(rewardInfoList, this._rewardGrid.gameObject);
            // Example: 5 rewards give 160-wide cells and 4 give 182. The count checked is the full
            // list, not the at most five cells the view shows. Reposition must come after the
            // width change so the grid lays items out at the new width.
            if (rewardInfoList.Count >= GRID_CELL_WIDTH_BOUNDARY_COUNT)
            {
                this._rewardGrid.cellWidth = GRID_CELL_WIDTH_5_ITEMS;
            }
            else
            {
                this._rewardGrid.cellWidth = GRID_CELL_WIDTH_DEFAULT;
            }
            this._rewardGrid.Reposition();
        }
    }
}
