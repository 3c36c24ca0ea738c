/*
 * Nested container for sleeve shop data: series hold products, and each product holds sale info,
 * reward info and a purchased flag.
 */
using System.Collections.Generic;

using Wizard.Scripts.UI;

namespace Wizard.Scripts.Network.Data.TaskData.SleevePurchase
{
    public class SleevePurchaseInfo
    {
        /// <summary>
        /// Each list property here returns a list made at construction and has no setter, so its
        /// contents are changed in place and never replaced.
        /// </summary>
        public List<SleeveSeriesPurchaseInfo> seriesList { get { return m_SeriesList; } }
        private List<SleeveSeriesPurchaseInfo> m_SeriesList = new List<SleeveSeriesPurchaseInfo>();
    }

    public class SleeveSeriesPurchaseInfo
    {
        public int series_id { get; set; }

        public List<SleeveProductInfo> productList { get { return m_ProductList; } }
        private List<SleeveProductInfo> m_ProductList = new List<SleeveProductInfo>();

        public bool IsNew { get; set; }
    }

    public class SleeveProductInfo
    {
        public int product_id { get; set; }
        public ShopCommonSaleInfo saleInfo { get; set; }

        public List<ShopCommonRewardInfo> rewardInfoList { get { return _rewardInfoList; } }
        private List<ShopCommonRewardInfo> _rewardInfoList = new List<ShopCommonRewardInfo>();

        public bool is_purchased { get; set; }
    }
}
