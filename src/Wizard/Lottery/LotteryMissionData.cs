using System;

namespace Wizard.Lottery
{
    /// <summary>
    /// One campaign mission with its reward and progress; start and end times are measured against
    /// the server time given at parse.
    /// </summary>
    public class LotteryMissionData
    {
        /// <summary>
        /// mission id
        /// </summary>
        public int MissionId { get; private set; }

        /// <summary>
        /// mission title
        /// </summary>
        public string MissionTitle { get; private set; }

        /// <summary>
        /// reward type
        /// </summary>
        public UserGoods.Type UserGoodsType { get; private set; }

        /// <summary>
        /// reward item id
        /// </summary>
        public int ItemId { get; private set; }

        /// <summary>
        /// reward item count
        /// </summary>
        public int ItemCount { get; private set; }

        /// <summary>
        /// mission start time
        /// </summary>
        public RemainTime StartTime { get; private set; }

        /// <summary>
        /// mission end time
        /// </summary>
        public RemainTime EndTime { get; private set; }

        /// <summary>
        /// mission current count
        /// </summary>
        public int MissionCurrent { get; private set; }

        /// <summary>
        /// mission max count
        /// </summary>
        public int MissionMax { get; private set; }

        /// <summary>
        /// mission is cleared ?
        /// </summary>
        public bool IsCleared { get; private set; }

        /// <summary>
        /// mission time is over ?
        /// </summary>
        public bool IsTimeOver { get; private set; }

        /// <summary>
        /// Progress fraction, for example 3 of 5 gives 0.6. A MissionMax of 0 returns 0 instead of
        /// dividing, and the result is not clamped, so 7 of 5 gives 1.4.
        /// </summary>
        public float MissionRatio
        {
            get
            {
                if (MissionMax == 0)
                {
                    return 0;
                }

                return (float)MissionCurrent / (float)MissionMax;
            }
        }

        public LotteryMissionData(LitJson.JsonData json, double serverTime)
        {
            MissionId = json["mission_id"].ToInt();
            ItemId = json["reward_detail_id"].ToInt();
            UserGoodsType = (UserGoods.Type)json["reward_type"].ToInt();
            ItemCount = json["reward_number"].ToInt();
            MissionTitle = json["mission_name"].ToString();
            MissionCurrent = json["total_count"].ToInt();
            MissionMax = json["require_number"].ToInt();
            // Only 1 counts as true; any other value is false.
            IsCleared = json["is_achieved"].ToInt() == 1;
            IsTimeOver = json["is_failed"].ToInt() == 1;

            // Unix seconds are read as int, turned into a DateTime, then into a string, because
            // RemainTime takes a time string plus the server time.
            string rawStartTime = ConvertTime.UnixTimeToDateTime(json["start_time"].ToInt()).ToString();
            string rawEndTime = ConvertTime.UnixTimeToDateTime(json["end_time"].ToInt()).ToString();

            StartTime = new RemainTime(rawStartTime, serverTime);
            EndTime = new RemainTime(rawEndTime, serverTime);
        }
    }

}
