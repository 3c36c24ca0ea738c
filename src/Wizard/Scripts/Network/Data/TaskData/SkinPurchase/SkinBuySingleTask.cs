/*
 * Request task that buys one skin product by product id and sales type, optionally with a ticket
 * item id, and applies data.reward_list to held goods on a VALID result.
 */
using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.UI;

namespace Wizard.Scripts.Network.Data.TaskData.SkinPurchase
{
    public class SkinBuySingleTask : BaseTask
    {
        public SkinBuySingleTask()
        {
            type = ApiType.Type.SkinBuySingle;
        }

        /// <summary>
        /// item_id defaults to null, so callers without a ticket can omit it; the sales type is
        /// sent as its integer value.
        /// </summary>
        public void SetParameter(int productId, ShopCommonUtility.SalesType sales_type, long? item_id = null)
        {
            var parameter = new SkinBuySingleTaskParam();
            parameter.product_id = productId;
            parameter.sales_type = (int)sales_type;
            parameter.item_id = item_id;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            return result;
        }

        public class SkinBuySingleTaskParam : BaseParam
        {
            public int product_id;
            public int sales_type;
            public long? item_id;
        }
    }
}
