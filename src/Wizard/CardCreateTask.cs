/*
 * Sends a card create request for a set of cards and quantities, then applies the response
 * reward_list to the player's owned goods. SetParameter serialises the dictionary with LitJson
 * into one JSON string, so the whole map travels in a single card_id_number_array field.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    public class CardCreateTask : BaseTask
    {
        public class CardCreateTaskParam : BaseParam
        {
            public string card_id_number_array;
        }

        public CardCreateTask() : base()
        {
            type = ApiType.Type.CardCreate;
        }

        public void SetParameter(IDictionary<string, string> card_id_number_dict)
        {
            CardCreateTaskParam paramData = new CardCreateTaskParam();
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
