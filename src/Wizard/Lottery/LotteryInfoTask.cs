/*
 * Requests lottery campaign details for one campaign id and turns the response into a
 * LotteryInfoData stored in Result. SetParameter must run before the request so that Params
 * carries campaign_id. Parse converts the three campaign times with CstToUtc and builds the base
 * reward list and an optional double-chance entry. When append_lottery_reward_list is present, it
 * also builds a mission list and mission rewards, each linked to its LotteryMissionData by mission
 * id.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Wizard.Lottery
{
    public class LotteryInfoTask : BaseTask
    {
        public LotteryInfoData Result { get; private set; }

        public LotteryInfoTask()
        {
            type = ApiType.Type.LotteryInfo;
        }

        public void SetParameter(int campaign_id)
        {
            var param = new LotteryInfoTaskParam();
            param.campaign_id = campaign_id;

            Params = param;
        }

        /// <summary>
        /// Any base result other than 1 is returned unchanged, no field of the response is read,
        /// and Result stays unset.
        /// </summary>
        protected override int Parse()
        {
            var parseResult = base.Parse();
            if (parseResult != 1)
            {
                return parseResult;
            }

            var data = ResponseData["data"];

            var campaign_id = data["campaign_id"].ToInt();
            var info_url = data["info_url"].ToString();
            var start_time = Cute.TimeUtil.CstToUtc(data["start_time"].ToString());
            var end_time = Cute.TimeUtil.CstToUtc(data["end_time"].ToString());
            var close_time = Cute.TimeUtil.CstToUtc(data["close_time"].ToString());
            var lotteryRewardList = new List<LotteryRewardData>();

            var bannerFileName = data["campaign_banner"].ToString();
            var backGround = data["campaign_bg_image"].ToString();

            {
                // lottery_reward_list is required, and an empty array gives an empty list.
                var rewardJson = data["lottery_reward_list"];
                for (int i = 0; i < rewardJson.Count; i++)
                {
                    var param = new LotteryRewardData(rewardJson[i]);
                    lotteryRewardList.Add(param);
                }            
            }
            DoubleChanceData doubleChanceData = null;


            // double_chance is optional; without it, DoubleChanceReward stays null.
            if (data.Keys.Contains("double_chance"))
            {
                doubleChanceData = new DoubleChanceData(data["double_chance"]);
            }

            // When append_lottery_reward_list is absent, missionList stays null while rewardList
            // is an empty list, so LotteryMissionList and MissionRewardList report "no missions"
            // in different ways.
            List<LotteryMissionData> missionList = null;
            var rewardList = new List<LotteryRewardData>();

            if (data.TryGetValue("append_lottery_reward_list",out JsonData appendLotteryList))
            {
                // append_mission_info_list must be present whenever append_lottery_reward_list is.
                // Each mission is built with the response's servertime header so that its start
                // and end are measured against that time.
                var appendMissionInfoList = data["append_mission_info_list"];
                var missionListDictionary = new Dictionary<int, LotteryMissionData>();

                missionList = new List<LotteryMissionData>();

                for (int i = 0; i < appendMissionInfoList.Count; i++)
                {
                    var param = new LotteryMissionData(appendMissionInfoList[i], ResponseData["data_headers"]["servertime"].ToDouble());
                    missionList.Add(param);
                    // Dictionary.Add throws ArgumentException if two missions share an id.
                    missionListDictionary.Add(param.MissionId, param);
                }
                for (int i = 0; i < appendLotteryList.Count; i++)
                {
                    LotteryRewardData param = new LotteryRewardData(appendLotteryList[i]);
                    rewardList.Add(param);
                    // Each appended reward must name a mission from append_mission_info_list,
                    // otherwise the lookup throws KeyNotFoundException. Several rewards may link
                    // to the same mission object.
                    param.MissionData = missionListDictionary[param.MissionId];
                }
            }

            Result = new LotteryInfoData(campaign_id, info_url, start_time, end_time, close_time, 
                                                lotteryRewardList, doubleChanceData, bannerFileName, backGround,
                                                    missionList, rewardList);
            return parseResult;
        }

        /// <summary>
        /// The properties have private setters, but the three list fields are public and can be
        /// replaced or changed by callers.
        /// </summary>
        public class LotteryInfoData
        {
            /// <summary>
            /// キャンペーン期間のID
            /// </summary>
            public int CampaignId { get; private set; }

            /// <summary>
            /// ルール説明URL
            /// </summary>
            public string InfoUrl { get; private set; }

            /// <summary>
            /// キャンペーン開始日時
            /// </summary>
            public DateTime StartTime { get; private set; }

            /// <summary>
            /// キャンペーン終了日時
            /// </summary>
            public DateTime EndTime { get; private set; }

            /// <summary>
            /// キャンペーンクローズ日時
            /// </summary>
            public DateTime CloseTime { get; private set; }

            /// <summary>
            /// 報酬ごとの情報
            /// </summary>
            public List<LotteryRewardData> LotteryRewardList;

            /// <summary>
            /// 倍返し情報
            /// </summary>
            public DoubleChanceData DoubleChanceReward { get; private set; }

            /// <summary>
            /// バナー画像ファイル名
            /// </summary>
            public string BannerFileName { get; private set; }

            /// <summary>
            /// キャンペーン背景画像ファイル名
            /// </summary>
            public string BackGroundFileName { get; private set; }

            /// <summary>
            /// Null when the response had no appended missions; it must be non-null before being
            /// passed to LotteryMissionDialog.Create.
            /// </summary>
            public List<LotteryMissionData> LotteryMissionList;

            public List<LotteryRewardData> MissionRewardList;

            public LotteryInfoData(int campaign_id, string info_url, DateTime start_time, DateTime end_time,
                DateTime close_time, List<LotteryRewardData> lotteryRewardList,
                DoubleChanceData doubleChanceData, string bannerFileName,
                string backGround, 
                List<LotteryMissionData> missionList,List<LotteryRewardData> missionRewardList)
            {
                CampaignId = campaign_id;
                InfoUrl = info_url;
                StartTime = start_time;
                EndTime = end_time;
                CloseTime = close_time;
                LotteryRewardList = lotteryRewardList;
                DoubleChanceReward = doubleChanceData;
                BannerFileName = bannerFileName;
                BackGroundFileName = backGround;
                LotteryMissionList = missionList;
                MissionRewardList = missionRewardList;
            }
        }

        /// <summary>
        /// Carries the single request field that SetParameter fills in.
        /// </summary>
        public class LotteryInfoTaskParam : BaseParam
        {
            public int campaign_id;
        }
       
    }

}
