/*
 * Turns a beginner-mission JSON object into a list of mission entries plus a count of cleared
 * ones. The constructor walks "mission_list" and hands each item to GetParsedMissionData, which
 * fills a UserMission from the item's counts and first reward and attaches friend details when
 * present. MissionData works out its cleared flag from those counts, and FriendData sets its state
 * from the optional "apply_id".
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Wizard
{
    public class BeginnerMissionData
    {
        public List<MissionData> MissionList { get; private set; }

        // 特別な条件がある場合の説明
        public string Description { get; private set; }

        public int ClearedMissionNum { get; private set; }

        public BeginnerMissionData(JsonData missionInfo)
        {
            Description = missionInfo["description"].ToString();
            JsonData missionListJson = missionInfo["mission_list"];
            // The capacity matches the JSON count, but the list can end up shorter because entries
            // without rewards are dropped.
            MissionList = new List<MissionData>(missionListJson.Count);
            foreach (JsonData mission in missionListJson)
            {
                MissionData missionData = GetParsedMissionData(mission);
                if (missionData != null)
                {
                    MissionList.Add(missionData);
                }
            }
            // This is counted after the filtering, so dropped entries never count. For example,
            // with three entries where one has no rewards and one has total_count 5 against
            // require_number 5, the result is 1.
            ClearedMissionNum = MissionList.Count(n => n.IsClear);
        }

        private MissionData GetParsedMissionData(JsonData mission)
        {
            UserMission userMission = new UserMission();
            userMission.require_number = mission["require_number"].ToInt();
            userMission.total_count = mission["total_count"].ToInt();
            userMission.mission_name = mission["mission_name"].ToString();
            JsonData rewardList = mission["reward_list"];
            // An empty reward list makes the constructor skip this mission. Only the first reward
            // is read when there are several.
            if (rewardList.Count <= 0)
            {
                return null;
            }
            userMission.reward_type = rewardList[0]["reward_type"].ToInt();
            userMission.RewardUserGoodsId = rewardList[0]["reward_detail_id"].ToLong();
            userMission.reward_number = rewardList[0]["reward_number"].ToInt();

            // FriendData stays null when "user_info" is absent, so readers of
            // MissionData.FriendData must check for null.
            FriendData friendData = null;
            // フレンド情報がmission["user_info"]に入ってくる
            if (mission.Keys.Contains("user_info"))
            {
                friendData = new FriendData(mission["user_info"]);
            }

            return new MissionData(userMission, friendData);
        }

        public class MissionData
        {
            public bool IsClear { get; private set; }

            public UserMission UserMission { get; private set; }

            public FriendData FriendData { get; private set; }

            public MissionData(UserMission userMission, FriendData friendData)
            {
                UserMission = userMission;
                FriendData = friendData;
                // Reaching or passing the requirement counts as cleared. For example, 3 of 3 or 4
                // of 3 is cleared and 2 of 3 is not, while a require_number of 0 is always
                // cleared.
                IsClear = userMission.total_count >= userMission.require_number;
            }
        }

        public class FriendData
        {
            public UserFriend UserFriendData { get; private set; }

            public State FriendState { get; private set; }

            public int ApplyId { get; private set; }

            public FriendData(JsonData jsonUserInfo)
            {
                // A null argument leaves UserFriendData null and ApplyId at 0.
                if (jsonUserInfo == null)
                {
                    FriendState = State.NotFriend;
                    return;
                }
                UserFriendData = new UserFriend(jsonUserInfo);
                //フレンド申請中のIDをセットする。(フレンド申請時にid_apply_apprをパラメータに渡す為)
				if (jsonUserInfo.Keys.Contains("apply_id")) {
					ApplyId = jsonUserInfo["apply_id"].ToInt();
				}                
                // Only a positive ApplyId means a pending application. A missing, zero or negative
                // "apply_id" on an existing user_info yields Friend.
                if (ApplyId > 0)
                {
                    FriendState = State.ApplyeFriend;
                }
                else
                {
                    FriendState = State.Friend;
                }
            }

            public enum State
            {
                NotFriend = 0,
                ApplyeFriend = 1,
                Friend = 2,
            }
        }
    }
}
