/*
 * Fetches the beginner mission schedule and mission data. Parse passes the response's data object
 * to three helpers in turn. The schedule helper sets Id, BeginTime and EndTime, running both time
 * strings through TimeUtil.CstToUtc. The beginner and friend mission blocks each become a
 * BeginnerMissionData. Parse is the only writer of these properties, so they keep their defaults
 * until a response with result 1 has been parsed.
 */
namespace Wizard
{
    using System;
    using Cute;
    using LitJson;

    /// <summary>
    /// ビギナーミッション情報取得
    /// </summary>
    public class BeginnerMissionInfoTask : BaseTask
    {
        /// <summary>
        /// ID
        /// </summary>
        public int   Id             { get; private set; }
        /// <summary>
        /// 開始日時
        /// </summary>
        public DateTime BeginTime   { get; private set; }  
        /// <summary>
        /// 終了日時
        /// </summary>
        public DateTime EndTime     { get; private set; }
        /// <summary>
        /// ビギナーミッション
        /// </summary>
        public BeginnerMissionData BeginnerMissionInfo { get; private set; }
        /// <summary>
        /// フレンドミッション
        /// </summary>
        public BeginnerMissionData FriendMissionInfo { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public  BeginnerMissionInfoTask()
        {
            type = ApiType.Type.BeginnerMissionInfo;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            // On any result other than 1 the method returns before touching any property, so
            // values from an earlier successful parse stay in place.
            if(ret != 1) { return ret; }

            var data = ResponseData["data"];
            
            // スケジュール
            ParseSchedule(data);

            // ビギナーミッション
            ParseBeginnerMission(data);

            // フレンドミッション
            ParseFriendMission(data);

            return ret;
        }

        /// <summary>
        /// スケジュールをパースする
        /// </summary>
        /// <param name="data">データ</param>
        private void ParseSchedule(JsonData data)
        {
            var schedule = data["schedule"];
            Id          = schedule["id"].ToInt();
            var beginTime =  TimeUtil.CstToUtc(schedule["begin_time"].ToString());
            BeginTime   = beginTime;
            var endTime = TimeUtil.CstToUtc(schedule["end_time"].ToString());
            EndTime     = endTime;
        }

        /// <summary>
        /// ビギナーミッションをパースする
        /// </summary>
        /// <param name="data">データ</param>
        private void ParseBeginnerMission(JsonData data)
        {
            // ビギナーミッションが存在しなければ何もしない
            if (data.Keys.Contains("beginner_mission_info") == false) { return; }

            // When the key is absent this line is skipped and BeginnerMissionInfo keeps whatever
            // it already held, which is null on a fresh task.
            BeginnerMissionInfo = new BeginnerMissionData(data["beginner_mission_info"]);
        }

        /// <summary>
        /// フレンドミッションをパースする
        /// </summary>
        /// <param name="data">データ</param>
        private void ParseFriendMission(JsonData data)
        {
            FriendMissionInfo = new BeginnerMissionData(data["friend_mission_info"]);
        }
    }
}
