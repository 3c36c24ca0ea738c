/*
 * Two skin-purchase request tasks that buy by series id: one sends only the series, the other also
 * a sales type and an optional ticket item id. Both apply data.reward_list to the player's held
 * goods once the base parse returns VALID.
 */
using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.UI;

namespace Wizard.Scripts.Network.Data.TaskData.SkinPurchase
{
    public class SkinBuyMultiRewardTask : BaseTask
    {
        public SkinBuyMultiRewardTask()
        {
            type = ApiType.Type.SkinBuyMultiReward;
        }

        public void SetParameter(int series_id)
        {
            var parameter = new SkinBuyMultiRewardTaskParam();
            parameter.series_id = series_id;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;
            // Skipped for any non-VALID result, leaving held goods untouched.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            return result;
        }

        public class SkinBuyMultiRewardTaskParam : BaseParam
        {
            public int series_id;
            public int sales_type;
        }
    }

    public class SkinBuyMultiTask : BaseTask
    {
        public SkinBuyMultiTask()
        {
            type = ApiType.Type.SkinBuyMulti;
        }

        public void SetParameter(int series_id , ShopCommonUtility.SalesType sales_type, long? ticketItemId)
        {
            var parameter = new SkinBuyMultiTaskParam();
            parameter.series_id = series_id;
            // The sales type enum is sent as its integer value.
            parameter.sales_type = (int)sales_type;
            // Nullable, so a purchase without a ticket passes null.
            parameter.item_id = ticketItemId;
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

        public class SkinBuyMultiTaskParam : BaseParam
        {
            public int series_id;
            public int sales_type;
            public long? item_id;
        }
    }
}
