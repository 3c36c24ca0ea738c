/*
 * Holds the lottery period from a load response and answers whether the campaign, or its receive
 * window, is open now. Parse records the server time together with Unity's realtimeSinceStartup at
 * the moment of parsing. Later checks add the real time elapsed since then to estimate the current
 * server time without another request.
 */
using System;
using UnityEngine;
using LitJson;

namespace Wizard.Lottery
{
    public class LotteryLoadTaskData
    {
        bool IsEnable { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        DateTime CloseTime { get; set; }

        int ReceiveServerTime { get; set; }

        double ReceiveSinceStartUpTime { get; set; }

        public bool IsExistReward { get; private set; }

        public static LotteryLoadTaskData Parse(JsonData json)
        {
            var param = new LotteryLoadTaskData();

            // A missing or null lottery_period_info leaves IsEnable false, so both period checks
            // return false.
            if (json["data"].Keys.Contains("lottery_period_info"))
            {
                var infoData = json["data"]["lottery_period_info"];

                if (infoData != null)
                {
                    var start_time = Cute.TimeUtil.CstToUtc(infoData["start_time"].ToString());
                    var end_time = Cute.TimeUtil.CstToUtc(infoData["end_time"].ToString());
                    param.IsEnable = true;
                    param.StartTime = start_time;
                    param.EndTime = end_time;
                    param.CloseTime = Cute.TimeUtil.CstToUtc(infoData["close_time"].ToString());
                    param.ReceiveServerTime = json["data_headers"]["servertime"].ToInt();
                    param.ReceiveSinceStartUpTime = Time.realtimeSinceStartup;
                    param.IsExistReward = infoData["has_reward"].ToBoolean();
                }
                else
                {
                    param.IsEnable = false;
                }
            }
            else
            {
                param.IsEnable = false;
            }

            return param;
        }

        public bool IsCampaignTimeNow()
        {
            return IsTimeEnablePeriod(StartTime, EndTime);
        }

        public DateTime NtGetEndTime()
        {
            return EndTime;
        }

        /// <summary>
        /// Receiving runs from StartTime to CloseTime, whereas IsCampaignTimeNow stops at EndTime.
        /// </summary>
        public bool IsReceiveTimeNow()
        {
            return IsTimeEnablePeriod(StartTime, CloseTime);
        }

        /// <summary>
        /// Example: servertime 1000 received at realtimeSinceStartup 50 and checked at 80 gives an
        /// estimate of 1030. The result is true only when start &lt;= 1030 &lt; end, with both
        /// bounds converted by DateTimeToUnixTime.
        /// </summary>
        bool IsTimeEnablePeriod(DateTime start, DateTime end)
        {
            if(IsEnable)
            {
                var startTime = ConvertTime.DateTimeToUnixTime(start);
                var endTime = ConvertTime.DateTimeToUnixTime(end);

                var time = (double)ReceiveServerTime + Time.realtimeSinceStartup - ReceiveSinceStartUpTime;

                if (time < startTime || time >= endTime)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
