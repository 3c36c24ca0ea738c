/*
 * Holds one exchangeable card parsed from a server JSON entry: the card id from the entry's key,
 * the clan type it is listed under, its extra rewards and whether those rewards were already
 * received. GetExchangeCardText builds the card name with a count of one for plates and dialogs.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
    /// <summary>
    /// ガチャポイント交換の交換リストの各要素
    /// 交換対象、報酬受け取り済みか、交換に受け取るアイテムのリストを持つ
    /// </summary>
    public class GachaPointExchangeInfo
    {
        public int CardId { get; private set; }
        public CardBasePrm.ClanType Class { get; private set; }
        public List<Reward> RewardList { get; private set; }
        public bool IsReceived { get; private set; }
        public int ExchangeNum { get; private set; }

        public GachaPointExchangeInfo(JsonData data, string cardIdKey, CardBasePrm.ClanType classType)
        {
            // int.Parse throws FormatException if the key is not a whole number.
            CardId = int.Parse(cardIdKey);
            Class = classType;
            JsonData rewardMap = data["reward_list"];
            // Each element of the "reward_list" array becomes one Reward, kept in array order.
            int rewardCount = rewardMap.Count;
            RewardList = new List<Reward>();
            for (int i = 0; i < rewardCount; i++)
            {
                RewardList.Add(new Reward(rewardMap[i]));
            }
            IsReceived = data["is_received"].ToBoolean();

            // Set to 1 here and never read from the JSON, so every entry exchanges a single card.
            ExchangeNum = 1;
        }

        public string GetExchangeCardText()
        {
            string cardName = UserGoods.getUserGoodsName(UserGoods.Type.Card, CardId);
            return Data.SystemText.Get("Shop_0150", cardName, ExchangeNum.ToString());
        }

    }
}
