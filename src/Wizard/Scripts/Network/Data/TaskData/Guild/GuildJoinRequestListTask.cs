/*
 * Fetches the players who have asked to join the guild, with when they asked and whether they show
 * an official mark. SetParameter always requests page 0 with oldest_time 0. When the base result
 * is 1, Parse builds one RequestUserInfo per element of data.list, and each element supplies both
 * the user data and the request fields.
 */
using System.Collections.Generic;
using LitJson;
using System;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildJoinRequestListTask : BaseTask
    {
        public class RequestUserInfo
        {
            /// <summary>
            /// ユーザー情報
            /// </summary>
            public GuildUserInfo UserData { get; private set; }

            /// <summary>
            /// 管理者か否か
            /// </summary>
            public bool OfficialUser { get; private set; }
            
            /// <summary>
            /// 申請日時
            /// </summary>
            private DateTime _applyTime;
            
            /// <summary>
            /// 申請日時（テキストで取得）
            /// </summary>
            public string RequestTimeText
            {
                get
                {
                    // The text is recomputed on every read from the stored local time, so it can
                    // change as time passes.
                    return ConvertTime.DateTimeToAgoText(this._applyTime);
                }
            }

            public RequestUserInfo(JsonData json)
            {
                this.UserData = new GuildUserInfo(json);
                // The user is official only when is_official_mark_displayed equals exactly 1, so
                // values of 0 or 2 both give false.
                this.OfficialUser = json["is_official_mark_displayed"].ToInt() == 1 ? true : false;
                // request_time is read as a Unix time, turned into a DateTime and converted to
                // local time before it is stored.
                this._applyTime = ConvertTime.ToLocalByDateTime(ConvertTime.UnixTimeToDateTime(json["request_time"].ToInt()));
            }
        }

        public List<RequestUserInfo> RequestUserInfoList;
        
        public class GuildJoinRequestListTaskParam : BaseParam
        {
            public int page;
            public int oldest_time;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuildJoinRequestListTask()
        {
            this.type = Wizard.ApiType.Type.GuildJoinRequestList;
        }

        /// <summary>
        /// パラメータを追加
        /// </summary>
        public void SetParameter()
        {
            GuildJoinRequestListTaskParam param = new GuildJoinRequestListTaskParam();
            param.page = 0;
            // Both values are fixed at 0, and no argument selects another page.
            param.oldest_time = 0;

            this.Params = param;
        }

        /// <summary>
        /// data テキストを解析
        /// </summary>
        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            // The list is replaced on each successful parse and is null until then.
            this.RequestUserInfoList = new List<RequestUserInfo>();
            JsonData jsonData = this.ResponseData["data"]["list"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                RequestUserInfo requestUserInfo = new RequestUserInfo(jsonData[i]);
                this.RequestUserInfoList.Add(requestUserInfo);
            }

            return baseParseResult;
        }
    }
}
