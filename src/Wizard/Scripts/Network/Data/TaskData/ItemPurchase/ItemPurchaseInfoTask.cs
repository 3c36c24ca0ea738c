/*
 * Fetches the item-exchange offers and rebuilds the Wizard.Data.ItemPurchaseInfo list from them,
 * then updates the player's card pack ticket counts. Each offer's display name is built locally
 * when the response leaves it empty, and its texture name is always derived locally.
 */
using LitJson;

using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.ItemPurchase
{
	public class ItemPurchaseInfoTask : BaseTask
	{
        public ItemPurchaseInfoTask()
        {
            type = ApiType.Type.ItemPurchaseInfo;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;

            // Cleared only after a VALID result, so a failed request leaves the previous offers in
            // place.
            Wizard.Data.ItemPurchaseInfo.itemPurchaseList.Clear();

            JsonData itemPurchaseInfoJson = ResponseData["data"]["item_purchase_info"];

            for( int i = 0; i < itemPurchaseInfoJson.Count; ++ i )
            {
                ItemPurchaseData itemData = new ItemPurchaseData();

                itemData.purchase_id = itemPurchaseInfoJson[i]["purchase_id"].ToInt();
                itemData.purchase_item_type = (UserGoods.Type)itemPurchaseInfoJson[i]["purchase_item_type"].ToInt();
                itemData.PurchaseUserGoodsId  = itemPurchaseInfoJson[i]["purchase_item_id"].ToLong();
                itemData.purchase_item_num = itemPurchaseInfoJson[i]["purchase_item_num"].ToInt();
                itemData.purchase_name = itemPurchaseInfoJson[i]["purchase_name"].ToString();
                           
                // An empty name is replaced by the formatted Shop_0132 text, with the goods name
                // and the item count as its two arguments.
                if (string.IsNullOrEmpty(itemData.purchase_name))
                {
                    var name = UserGoods.getUserGoodsName(itemData.purchase_item_type, itemData.PurchaseUserGoodsId);
                    itemData.purchase_name = Wizard.Data.SystemText.Get(
                            "Shop_0132",
                            new string[] {
                                    name.ToString(),
                                      itemData.purchase_item_num.ToString(),
                                    }
                            );
                }

                itemData.require_item_type = (UserGoods.Type)itemPurchaseInfoJson[i]["require_item_type"].ToInt();
                itemData.RequireUserGoodsId = itemPurchaseInfoJson[i]["require_item_id"].ToLong();
                itemData.require_item_num = itemPurchaseInfoJson[i]["require_item_num"].ToInt();
                // Any nonzero code counts as a monthly reset.
                itemData.isMonthryReset = (itemPurchaseInfoJson[i]["is_monthly_reset"].ToInt() != 0) ? true : false ;
                itemData.rest = itemPurchaseInfoJson[i]["rest"].ToInt();

                // 画像ファイル名を取得する
                if (itemData.purchase_item_type == UserGoods.Type.Item)
                {
                    // Each Item-type offer's goods id must exist in Master.ItemList: Find returns
                    // null when nothing matches, and reading thumbnail would then throw, leaving
                    // the list partly rebuilt.
                    itemData.textureName = Wizard.Data.Master.ItemList.Find(data => data.UserGoodsId == itemData.PurchaseUserGoodsId).thumbnail;
                }
                else
                {
                    // Other goods types take their image name from UserGoods, requested without
                    // the file extension.
                    itemData.textureName = UserGoods.GetUserGoodsImageName(itemData.purchase_item_type, itemData.PurchaseUserGoodsId, withExtention:false);
                }

                Wizard.Data.ItemPurchaseInfo.itemPurchaseList.Add(itemData);
            }

            JsonData userCarPackTicketListJson = ResponseData["data"]["user_card_pack_ticket_list"];
            for (int i = 0; i < userCarPackTicketListJson.Count; ++i)
            {
                // Passes each ticket's item_id and number to PlayerStaticData.UpdateItemNum.
                PlayerStaticData.UpdateItemNum(userCarPackTicketListJson[i]["item_id"].ToInt(), userCarPackTicketListJson[i]["number"].ToInt());
            }


            return result;
        }
	}
}
