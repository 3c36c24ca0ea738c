/*
 * Purchase dialog for a sleeve product. The base dialog is set up with the sale info and the two
 * buy callbacks. The reward view then fills the texture grid, whose cell width shrinks from 182 to
 * 160 once five or more rewards are listed, before the grid is repositioned.
 */
namespace Wizard
{
    using UnityEngine;
    using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

    public class CardSleeveSelectBuyMeansDialog : BaseSelectBuyMeansDialog
    {
        private const int GRID_CELL_WIDTH_BOUNDARY_COUNT = 5;
        private const int GRID_CELL_WIDTH_DEFAULT = 182;
        private const int GRID_CELL_WIDTH_5_ITEMS = 160;

        [SerializeField]
        private CardSleeveRewardView _cardSleeveRewardBase;

        [SerializeField]
        private UIGrid _textureGrid;

        public void Init(SleeveProductInfo productInfo, DialogBase dialog, System.Action onPushBuyCrystalBtnCallBack, System.Action onPushBuyRupyBtnCallBack)
        {
            this._Init(productInfo.saleInfo, dialog, onPushBuyCrystalBtnCallBack, onPushBuyRupyBtnCallBack);
            this._cardSleeveRewardBase.SetRewardItems(productInfo.rewardInfoList, this._textureGrid.gameObject);
            if (productInfo.rewardInfoList.Count >= GRID_CELL_WIDTH_BOUNDARY_COUNT)
            {
                this._textureGrid.cellWidth = GRID_CELL_WIDTH_5_ITEMS;
            }
            else
            {
                this._textureGrid.cellWidth = GRID_CELL_WIDTH_DEFAULT;
            }

            this._textureGrid.Reposition();
        }
    }
}
