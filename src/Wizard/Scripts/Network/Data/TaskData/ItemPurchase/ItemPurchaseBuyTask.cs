/*
 * Request task that buys one item-exchange offer by purchase id, also sending a rest count, and
 * that applies data.reward_list to the player's held goods on a valid response.
 */
using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.ItemPurchase
{
    public class ItemPurchaseBuyTask : BaseTask
    {
        public ItemPurchaseBuyTask() : base()
        {
            type = ApiType.Type.ItemPurchaseBuy;
        }

        public void SetParameter(int purchaseId, int rest)
        {
            var parameter = new ItemPurchaseBuyTaskParam();
            parameter.purchase_id = purchaseId;
            parameter.rest = rest;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;
            // Skipped on any non-VALID result, so held goods change only after a VALID parse.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            return result;
        }

        public class ItemPurchaseBuyTaskParam : BaseParam
        {
            public int purchase_id;
            public int rest;
        }
    }
}
