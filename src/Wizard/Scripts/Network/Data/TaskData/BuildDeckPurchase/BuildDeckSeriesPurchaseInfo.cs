/*
 * Holds one prebuilt deck series: its ID, introduction text and new flag, plus a list of products
 * and a list of per-purchase series rewards. Both lists are created with the object and handed out
 * by reference, so the purchase info task fills them in place.
 */
using System.Collections.Generic;


namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    public class BuildDeckSeriesPurchaseInfo
    {
        #region Private Fields

        private List<BuildDeckProductInfo>              _productList        = new List<BuildDeckProductInfo>();
        private List<PurchaseRewardInfo>                _seriesRewardList   = new List<PurchaseRewardInfo>();

        #endregion
        //--------------------------------------------------------

        #region Public Properties

        public int                                      _seriesId           { get; set; }
        public string                                   _introduction       { get; set; }
        public bool                                     _isNew              { get; set; }

        public List<BuildDeckProductInfo>               productList         { get { return this._productList; } }
        public List<PurchaseRewardInfo>                 SeriesRewardList    { get { return this._seriesRewardList; } }

        #endregion
        //--------------------------------------------------------
    }
}
