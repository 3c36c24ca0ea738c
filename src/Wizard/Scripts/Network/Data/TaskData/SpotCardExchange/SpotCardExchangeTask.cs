/*
 * Request task that exchanges points for one card, sending the card id and point amount, and
 * applies data.reward_list to the player's held goods on a VALID result.
 */
using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.SpotCardExchange
{
    public class SpotCardExchangeTask : BaseTask
    {
        public SpotCardExchangeTask()
        {
            type = ApiType.Type.SpotCardExchange;
        }

        public void SetParameter(int cardId, int exchangePoint)
        {
            var parameter = new SpotCardExchangeTaskParam();
            parameter.card_id = cardId;
            parameter.exchange_point = exchangePoint;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;

            // Not reached on a non-VALID result, so held goods are updated only from a parsed
            // response.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

            return result;
        }

        public class SpotCardExchangeTaskParam : BaseParam
        {
            public int card_id;
            public int exchange_point;
        }
    }
}
