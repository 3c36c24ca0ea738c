/*
 * Parses one lottery reward entry from JSON into its state, grade, lottery id and URL, messages
 * and the list of rewards already obtained. It can also keep the raw reward_list for a later
 * update of the player's goods counts. LotteryInfoTask sets MissionData after construction.
 * DoubleChanceData wraps the same JSON object and adds a required count.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Wizard.Lottery
{
    public class LotteryRewardData
    {
        public int MissionId { get; private set; }
        /// <summary>
        /// Public and writable, unlike the other members. It is cast straight from the integer
        /// status, so 0 is None and 6 is NotAchieved.
        /// </summary>
        public eLotteryRewardState state;
        public int GradeId { get; private set; }
        public bool IsCurrent { get; private set; }
        public int LotteryId { get; private set; }
        public string LotteryUrl { get; private set; }
        public string DialogMessage { get; private set; }
        public string Description { get; private set; }

        JsonData NormalRewardList;

        public List<NormalGotRewardData> NormalGotRewardList { get; private set; }

        public LotteryMissionData MissionData { get; set; }

        /// <summary>
        /// True for any positive lottery_id; zero or a negative value counts as not special.
        /// </summary>
        public bool IsSpecial
        {
            get { return LotteryId > 0 ? true : false; }
        }

        public enum eLotteryRewardState
        {
            None,
            Unapplied,
            Applied,
            WaitResult,
            NotReceived,
            Received,
            NotAchieved,
        }

        public class NormalGotRewardData
        {
            public UserGoods.Type RewardType { get; private set; }
            public long RewardId { get; private set; }
            public int RewardGotNum { get; private set; }

            private string _textureName = string.Empty;

            /// <summary>
            /// Looked up through UserGoods on the first read while the cached name is still empty,
            /// and reused after that.
            /// </summary>
            public string TextureName
            {
                get
                {
                    if (_textureName == string.Empty)
                    {
                        _textureName = UserGoods.GetUserGoodsImageName(RewardType, RewardId, false);
                    }
                    return _textureName;
                }
            }

            public NormalGotRewardData(UserGoods.Type reward_type, long reward_id, int reward_got_num)
            {
                RewardType = reward_type;
                RewardId = reward_id;
                RewardGotNum = reward_got_num;
            }
        }

        /// <summary>
        /// Every key is read unconditionally except reward_list. A null dialog_message value gives
        /// a null DialogMessage, and a missing reward_list leaves NormalRewardList null.
        /// </summary>
        public LotteryRewardData(JsonData lotteryRewardData)
        {
            MissionId = lotteryRewardData["mission_id"].ToInt();
            state = (eLotteryRewardState)lotteryRewardData["status"].ToInt();
            GradeId = lotteryRewardData["grade_id"].ToInt();
            IsCurrent = lotteryRewardData["is_current"].ToInt() == 1 ? true : false;
            LotteryId = lotteryRewardData["lottery_id"].ToInt();
            LotteryUrl = lotteryRewardData["lottery_url"].ToString();
            DialogMessage = lotteryRewardData["dialog_message"]?.ToString();
            NormalGotRewardList = ParseGotRewardList(lotteryRewardData["got_reward_list"]);
            if (lotteryRewardData.TryGetValue("reward_list", out JsonData data))
            {
                NormalRewardList = lotteryRewardData["reward_list"];
            }

            // Literal backslash-n pairs in description_message are turned into newlines.
            Description = lotteryRewardData["description_message"].ToString().Replace("\\n", "\n");
        }

        /// <summary>
        /// Applies the stored reward_list to the player's goods counts once, then clears it so that
        /// later calls do nothing.
        /// </summary>
        public void UpdateHaveUserGoodsByNormalRwardList()
        {
            if (NormalRewardList != null)
            {
                PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(NormalRewardList);
                NormalRewardList = null;
            }
        }

        /// <summary>
        /// got_reward_list is required; an empty array yields an empty list. reward_id is read as a
        /// long.
        /// </summary>
        List<NormalGotRewardData> ParseGotRewardList(JsonData data)
        {
            var returnClass = new List<NormalGotRewardData>();

            for (int i = 0; i < data.Count; i++)
            {
                var cell = data[i];

                var rewardType = (UserGoods.Type)cell["reward_type"].ToInt();
                var rewardId = cell["reward_id"].ToLong();
                var rewardGotNum = cell["reward_got_num"].ToInt();

                var param = new NormalGotRewardData(rewardType, rewardId, rewardGotNum);

                returnClass.Add(param);
            }

            return returnClass;
        }
    }

    public class DoubleChanceData
    {
        public int RequireNum { get; private set; }
        public LotteryRewardData RewardData { get; private set; }

        /// <summary>
        /// data must hold every key that LotteryRewardData reads as well as require_num, because
        /// both are read from the same object.
        /// </summary>
        public DoubleChanceData(JsonData data)
        {
            RequireNum = data["require_num"].ToInt();
            RewardData = new LotteryRewardData(data);
        }
    }
    
}
