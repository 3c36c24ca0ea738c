/*
 * Holds one parsed copy of the back-flow activity reply. It stores the background texture name,
 * the character id, the total number of days taken part, and one BFDayInfo for each entry in the
 * day_info array, each with its own missions and rewards. ParseData fills all of this from a
 * LitJson response. It clears the day list first, so calling it again replaces the days rather
 * than appending to them.
 */
using System.Collections.Generic;
using LitJson;
namespace Wizard
{
    public class BackFlowActivityInfo
    {
        public class BFMissionInfo
        {
            public int id; //序号
            public string name; //任务名
            public int finishProcess; //完成度
            public int needProcess; //必要数
        }

        public class BFRewardInfo
        {
            public int id;//序号
            public int rewardType;//奖励类型
            public int rewardNumber;//奖励数量
            public long RewardUserGoodsId { get; set; }//奖励ID
        }

        public class BFDayInfo
        {
            public int id;//序号
            public bool isFinish;//是否领取
            public string rewardDes;//领取描述
            /// <summary>
            /// Both lists are created with the day, so ParseData can call Add on them straight
            /// away.
            /// </summary>
            public List<BFMissionInfo> missionList = new List<BFMissionInfo>();//任务List
            public List<BFRewardInfo> rewardList = new List<BFRewardInfo>();//领取list
        }
        public string bgTextureName;//背景图
        public string charactId;//角色id
        public int accumulativeDays = 0;//累计参与天数
        public List<BFDayInfo> dayInfoList = new List<BFDayInfo>();
        public void ParseData(JsonData responseData)
        {
            // This clear runs before the early return below. A reply whose data is not an object
            // therefore leaves an empty day list but keeps the previous texture name, character id
            // and day count.
            dayInfoList.Clear();

            var data = responseData["data"];
            if (!data.IsObject) return;

            this.bgTextureName = data["bg_texture_name"].ToString();//背景图
            this.charactId = data["character_id"].ToString();//角色Id
            this.accumulativeDays = data["day_total_count"].ToInt();//累计参与天数
            var dayJsonList = data["day_info"];
            // 每日任务信息
            for (int i = 0; i < dayJsonList.Count; ++i)
            {
                var dayJsonData = dayJsonList[i];
                BFDayInfo dayInfo = new BFDayInfo();
                // Day ids count from 1 by array position, so the third entry (i = 2) gets id 3.
                // Mission and reward ids below count from 0 instead.
                dayInfo.id = i+1;
        
                dayInfo.isFinish = dayJsonList[i]["is_finish"].ToBoolean();//是否领取
                dayInfo.rewardDes = dayJsonList[i]["reward_des"].ToString();//领取描述

                //set BFMissionInfo 任务
                var missionInfoJsonList = dayJsonList[i]["mission_info"];
                // Missions keep the JSON order, and an empty mission_info array leaves missionList
                // empty.
                for (int j = 0; j < missionInfoJsonList.Count; ++j)
                {
                    BFMissionInfo missionInfo = new BFMissionInfo();
                    missionInfo.id = j;
                    missionInfo.name = missionInfoJsonList[j]["name"].ToString();
                    missionInfo.finishProcess = missionInfoJsonList[j]["finish_process"].ToInt();
                    missionInfo.needProcess = missionInfoJsonList[j]["need_process"].ToInt();
                    dayInfo.missionList.Add(missionInfo);
                }
        
                //set BFRewardInfo 领取
                var rewardInfoJsonList = dayJsonList[i]["reward_info"];
                for (int j = 0; j < rewardInfoJsonList.Count; ++j)
                {
                    BFRewardInfo rewardInfo = new BFRewardInfo();
                    rewardInfo.id = j;
                    rewardInfo.rewardNumber = rewardInfoJsonList[j]["reward_number"].ToInt();
                    rewardInfo.rewardType = rewardInfoJsonList[j]["reward_type"].ToInt();
                    rewardInfo.RewardUserGoodsId = rewardInfoJsonList[j]["reward_detail_id"].ToLong();
                    dayInfo.rewardList.Add(rewardInfo);
                }
                // The day is added only after its missions and rewards are filled. If reading one
                // of its fields throws, that day never reaches dayInfoList.
                dayInfoList.Add(dayInfo);
            }
        }
    }
}
