/*
 * Holds one campaign reward read from a server JSON object: goods type, goods id, count and
 * whether it was received. All four values are set once in the constructor and are read-only
 * afterwards.
 */
using UnityEngine;
using System;
using Wizard.Lottery;

namespace Wizard
{
    public class CampaignRewardInfo
    {
        //Data
        public UserGoods.Type Type { get; private set; }
        public long GoodsId { get; private set; }
        public int GoodsCount { get; private set; }
        public bool IsReceived { get; private set; }

        public CampaignRewardInfo(LitJson.JsonData json)
        {
            Type = (UserGoods.Type)json["reward_type"].ToInt();
            GoodsId = json["reward_detail_id"].ToLong();
            GoodsCount = json["reward_num"].ToInt();
            IsReceived = json["is_received"].ToBoolean();
        }
    }
}
