/*
 * Holds the client-side state of a friend recruit activity parsed from the server response.
 * ParseData fills the mission, reward preview, relation and candidate lists from the data node,
 * using the nested FRMissionInfo, FRRewardInfo and FRPlayerInfo parsers. RecruitGiftData and
 * ReadRewardList parse gift and reward lists that are passed in separately. The relation list is
 * kept ordered with pending players first and confirmed ones after, each group by viewer id.
 * AcceptPlayer and RemovePlayer edit that list locally. FriendRecruitInfoServerTime is static and
 * shared by all instances, and it must be set before any player entry is parsed.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;
using System.Linq;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
    public class NtFriendRecruitActivityInfo
    {
        public class FRMissionInfo
        {
            public int Id { get; private set; }
            public int Type { get; private set; }
            public string Name { get; private set; }
            public int FinishProcess { get; private set; }
            public int NeedProcess { get; private set; }
            public int MaxLevel { get; private set; }
            public int Level { get; private set; }
            public int Order { get; private set; }
            public int Status { get; private set; }
            public FRRewardInfo Reward { get; private set; }

            public void ParseData(JsonData responseData)
            {
                Id = responseData["mission_id"].ToInt();
                Type = responseData["mission_type"].ToInt();
                Status = responseData["mission_status"].ToInt();
                Name = responseData["name"].ToString();
                // total_count is the progress made so far, and require_number is the target.
                FinishProcess = responseData["total_count"].ToInt();
                NeedProcess = responseData["require_number"].ToInt();
                Level = responseData["level"].ToInt();
                MaxLevel = responseData["max_level"].ToInt();
                Order = responseData["order_num"].ToInt();
                // The reward is parsed from the mission's own object, because reward_number,
                // reward_type and reward_detail_id sit beside the mission fields.
                this.Reward = new FRRewardInfo();
                Reward.ParseData(responseData);
            }
        }

        public class FRRewardInfo
        {
            public int RewardType { get; private set; }
            public long RewardUserGoodsId { get; private set; }
            public int RewardNumber { get; private set; }
            public int Order { get; private set; }

            public void ParseData(JsonData responseData)
            {
                RewardNumber = responseData["reward_number"].ToInt();
                RewardType = responseData["reward_type"].ToInt();
                RewardUserGoodsId = responseData["reward_detail_id"].ToLong();
            }
        }

        public class FRPlayerInfo
        {
            public int ViewerId { get; private set; }
            public string Name { get; private set; }
            public long EmblemId { get; private set; }
            public int Rank { get; private set; }
            public DateTime LoginTime { get; private set; }
            public DateTime TaskTime { get; private set; }
            public bool IsSure { get; set; }
            public bool IsFriend { get; set; }
            public void ParseData(JsonData responseData)
            {
                EmblemId = responseData["emblem_id"].ToLong();
                // Any nonzero flag counts as true, so a 2 or a -1 also means true.
                IsFriend = responseData["is_friend"].ToInt() == 0 ? false : true;
                IsSure = responseData["is_sure"].ToInt() == 0 ? false : true;
                LoginTime = TimeUtil.CstToUtc(responseData["last_play_time"].ToString());
                Name = responseData["name"].ToString();
                Rank = responseData["rank"].ToInt();
                // TaskTime comes from the static server time of the last parsed response, not from
                // this player's JSON, so all players from one parse share the same value.
                TaskTime = ConvertTime.UnixTimeToDateTime(FriendRecruitInfoServerTime);
                ViewerId = responseData["viewer_id"].ToInt();
            }
        }

        public class RecruitGiftData
        {
            public List<Reward> reward_list;
            public string GoodsId { get; set; }
            public int CurrencyType { get; set; }
            public int CurrencyId { get; set; }
            public int Cost { get; set; }
            public int PurchaseLimit { get; set; }
            public int PurchaseCount { get; set; }
            public void ParseData(JsonData data)
            {
                reward_list = new List<Reward>();
                GoodsId = data["goods_id"].ToString();
                CurrencyType = data["currency_type"].ToInt();
                CurrencyId = data["currency_id"].ToInt();
                Cost = data["price"].ToInt();
                PurchaseLimit = data["purchase_limit"].ToInt();
                PurchaseCount = data["purchase_count"].ToInt();
                // reward_list is rebuilt from scratch on each call, and each entry becomes a
                // Reward built from its JSON node.
                for (int i = 0; i < data["reward_list"].Count; ++i)
                {
                    Reward reward = new Reward(data["reward_list"][i]);
                    reward_list.Add(reward);
                }
            }
        }

        public int SelfType { get; private set; }
        public string BgTextureName { get; private set; }
        public string CharactId { get; private set; }

        /// <summary>
        /// Counts the confirmed players in the relation list; the count is recomputed on every
        /// read.
        /// </summary>
        public int InviteNum
        {
            get
            {
                return SurePlayerDataInfoListForActiver.FindAll(playerData => playerData.IsSure).Count;
            }
        }

        public int MaxInviteNum { get; private set; }
        public DateTime BeginTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public List<FRMissionInfo> MissionInfoList = new List<FRMissionInfo>();

        public List<FRPlayerInfo> SurePlayerDataInfoListForActiver = new List<FRPlayerInfo>();

        /// <summary>
        /// Returns the first confirmed player in the relation list, or null when none is confirmed.
        /// Given the list's ordering, this is the confirmed player with the lowest viewer id.
        /// </summary>
        public FRPlayerInfo SurePlayerDataForNewer
        {
            get
            {
                return SurePlayerDataInfoListForActiver.Find(playerData => playerData.IsSure);
            }
        }

        /// <summary>
        /// Static, so the value written by the most recent ParseData is seen by every instance.
        /// </summary>
        public static int FriendRecruitInfoServerTime { get; private set; }

        public List<FRRewardInfo> RewardPreviewList = new List<FRRewardInfo>();

        public List<ReceivedReward> total_reward_list = new List<ReceivedReward>();

        public List<ReceivedReward> gift_rewards = new List<ReceivedReward>();

        public RecruitGiftData recruitGiftData;

        public List<FRPlayerInfo> RecruitFriendList = new List<FRPlayerInfo>();
        /// <summary>
        /// -1 means no recruit type has been parsed yet.
        /// </summary>
        public NtFriendRecruitActivityInfo()
        {
            SelfType = -1;
        }

        /// <summary>
        /// Viewer ids that are not in the list are ignored.
        /// </summary>
        public void AcceptPlayer(int viewId, bool isFriend)
        {
            FRPlayerInfo player = SurePlayerDataInfoListForActiver.Find(playerData => playerData.ViewerId == viewId);
            if (player != null)
            {
                player.IsSure = true;
                player.IsFriend = isFriend;
                // Once confirmations reach the cap, pending entries are dropped. Example: with a
                // cap of 2, 101 confirmed and 102 and 103 pending, accepting 103 makes InviteNum
                // 2, so 102 is removed and the list becomes 101, 103.
                if (InviteNum >= MaxInviteNum)
                {
                    SurePlayerDataInfoListForActiver.RemoveAll(playerData => playerData.IsSure == false);
                }

                // OrderBy on a bool puts false before true, so pending players come first, and
                // each group is ordered by viewer id. ToList creates a new list, so references
                // held to the old one will not see later edits.
                SurePlayerDataInfoListForActiver = SurePlayerDataInfoListForActiver.OrderBy(playerData => playerData.IsSure).ThenBy(playerData => playerData.ViewerId).ToList();
            }
        }

        public void RemovePlayer(int viewId)
        {
            // Removes every entry with that viewer id; an unknown id changes nothing.
            SurePlayerDataInfoListForActiver.RemoveAll(playerData => playerData.ViewerId == viewId);
        }

        public void ReadRewardList(JsonData rewardList)
        {
            // A null list leaves the previous rewards in place, while a non-null one replaces
            // them.
            if (rewardList == null)
            {
                return;
            }

            total_reward_list.Clear();
            for (int i = 0; i < rewardList.Count; ++i)
            {
                var receivedReward = new ReceivedReward(rewardList[i]);
                total_reward_list.Add(receivedReward);
            }
        }

        public void ParseMissionData(JsonData missionInfo)
        {
            // The list is cleared first so that repeated parses replace the missions rather than
            // duplicate them.
            MissionInfoList.Clear();
            for (int i = 0; i < missionInfo.Count; ++i)
            {
                JsonData data = missionInfo[i];
                FRMissionInfo info = new FRMissionInfo();
                info.ParseData(data);
                MissionInfoList.Add(info);
            }
        }

        public void ParseData(JsonData responseData)
        {
            // Both player lists are emptied before anything is read. If the response has no object
            // data node, they stay empty while the other fields keep their previous values.
            SurePlayerDataInfoListForActiver.Clear();
            RecruitFriendList.Clear();
            JsonData data = responseData["data"];
            // Read before the data check and before the relation loop, because
            // FRPlayerInfo.ParseData takes TaskTime from this static value.
            FriendRecruitInfoServerTime = responseData["data_headers"]["servertime"].ToInt();
            if (!data.IsObject)
            {
                return;
            }

            BgTextureName = data["bg_texture_name"].ToString();
            CharactId = data["character_id"].ToString();
            SelfType = data["recruit_type"].ToInt();
            MaxInviteNum = data["max_bind_count"].ToInt();
            // DateTime.Parse throws FormatException on text it cannot read, which ends the parse
            // before the mission and player lists are filled.
            BeginTime = DateTime.Parse(data["recruit_begin_time"].ToString());
            EndTime = DateTime.Parse(data["recruit_end_time"].ToString());
            ParseMissionData(data["mission"]);
            RewardPreviewList.Clear();
            JsonData rewardPreview = data["reward_preview"];
            for (int i = 0; i < rewardPreview.Count; ++i)
            {
                JsonData reardData = rewardPreview[i];
                FRRewardInfo info = new FRRewardInfo();
                info.ParseData(reardData);
                RewardPreviewList.Add(info);
            }

            JsonData recruitList = data["relation"];
            for (int i = 0; i < recruitList.Count; ++i)
            {
                JsonData recruitData = recruitList[i];
                FRPlayerInfo playerInfo = new FRPlayerInfo();
                playerInfo.ParseData(recruitData);
                SurePlayerDataInfoListForActiver.Add(playerInfo);
            }

            // Applies the same ordering that AcceptPlayer restores: pending players first, then
            // confirmed ones, each group by viewer id.
            SurePlayerDataInfoListForActiver = SurePlayerDataInfoListForActiver.OrderBy(playerData => playerData.IsSure).ThenBy(playerData => playerData.ViewerId).ToList();

            //候補者のフレンド一覧
            JsonData candidate = data["candidate"];
            // Candidates keep the server's order and are not sorted.
            for (int i = 0; i < candidate.Count; ++i)
            {
                JsonData candidateData = candidate[i];
                FRPlayerInfo playerInfo = new FRPlayerInfo();
                playerInfo.ParseData(candidateData);
                RecruitFriendList.Add(playerInfo);
            }
        }
    }
}
