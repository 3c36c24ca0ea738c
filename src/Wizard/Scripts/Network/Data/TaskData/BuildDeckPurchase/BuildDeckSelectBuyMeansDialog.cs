/*
 * Purchase dialog for a build deck product. Init fills the product detail view, then passes the
 * product's sale info, the dialog and the three buy-button callbacks to the shared base setup.
 */
namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    using System;
    using UnityEngine;

    public class BuildDeckSelectBuyMeansDialog : BaseSelectBuyMeansDialog
    {
        [SerializeField]
        private BuildDeckProductDetail _buildDeckProductDetail;

        public void Init(BuildDeckProductInfo productInfo, DialogBase dialog, Action onPushBuyCrystalBtnCallBack, Action onPushBuyRupyBtnCallBack, Action onPushBuyTicketBtnCallBack)
        {
            this._buildDeckProductDetail.SetSingleProductDetail(productInfo);

            base._Init(productInfo.saleInfo, dialog, onPushBuyCrystalBtnCallBack, onPushBuyRupyBtnCallBack, onPushBuyTicketBtnCallBack);
        }
    }
}
