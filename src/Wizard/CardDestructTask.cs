/*
 * Sends a card destruct request for a set of cards and quantities and, on success, applies the
 * response reward_list to the player's owned goods counts. The card map is sent as one JSON string
 * built by LitJson, an object of card id keys to count strings.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    public class CardDestructTask : BaseTask
    {
        public class CardDestructTaskParam : BaseParam
        {
            public string card_id_number_array;
        }

        public CardDestructTask() : base()
        {
            type = ApiType.Type.CardDestruct;
        }

        public void SetParameter(IDictionary<string, string> card_id_number_dict)
        {
            CardDestructTaskParam paramData = new CardDestructTaskParam();
            paramData.card_id_number_array = JsonMapper.ToJson(card_id_number_dict);

            Params = paramData;
        }
        
        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            
            return ret;
        }
	}
}
