/*
 * Container of item-exchange offers and the record type for each; ItemPurchaseInfoTask clears and
 * refills the list on every valid response.
 */
using System.Collections.Generic;

namespace Wizard.Scripts.Network.Data.TaskData.ItemPurchase
{
    public class ItemPurchaseInfo
    {
        /// <summary>
        /// Returns a list created once per instance; with no setter, callers change its contents in
        /// place.
        /// </summary>
        public List<ItemPurchaseData> itemPurchaseList { get { return _itemPurchaseList; } }
        private List<ItemPurchaseData> _itemPurchaseList = new List<ItemPurchaseData>();
    }

    public class ItemPurchaseData
    {
        public int purchase_id { get; set; }
        public UserGoods.Type purchase_item_type { get; set; }
        public long PurchaseUserGoodsId { get; set; }
        public int purchase_item_num { get; set; }
        public string purchase_name { get; set; }
        public UserGoods.Type require_item_type { get; set; }
        public long RequireUserGoodsId { get; set; }
        public int require_item_num { get; set; }
        public bool isMonthryReset { get; set; }
        public string purchase_begin_time { get; set; }
        public string purchase_end_time { get; set; }
        public int rest { get; set; }

        /// <summary>
        /// Not read from the response: the task fills it from the item master or the goods image
        /// name, without file extension.
        /// </summary>
        public string textureName { get; set; }

    }
}
