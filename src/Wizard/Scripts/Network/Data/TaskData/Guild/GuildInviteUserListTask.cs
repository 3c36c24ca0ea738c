/*
 * Fetches the list of players this guild has invited, with each invitation's ID and time.
 * SetParameter always requests page 0 with oldest_time 0. When the base result is 1, Parse builds
 * one InviteUserInfo per element of data.list, and each element supplies both the user data and
 * the invitation fields.
 */
using LitJson;
using System;
using System.Collections.Generic;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildInviteUserListTask : BaseTask
    {
        public class InviteUserInfo
        {
            /// <summary>
            /// ユーザー情報
            /// </summary>
            public GuildUserInfo UserData { get; private set; }

            /// <summary>
            /// 招待 ID
            /// </summary>
            public int InviteId { get; private set; }

            /// <summary>
            /// 招待日時
            /// </summary>
            private DateTime _inviteTime;
            
            /// <summary>
            /// 招待日時（テキストで取得）
            /// </summary>
            public string InviteTimeText
            {
                get
                {
                    // The "ago" text is worked out on every read from the stored local time, so
                    // the same entry can show different text later.
                    return ConvertTime.DateTimeToAgoText(this._inviteTime);
                }
            }

            public InviteUserInfo(JsonData json)
            {
                this.UserData    = new GuildUserInfo(json);
                this.InviteId    = json["invite_id"].ToInt();
                // invite_time is read as a Unix time, turned into a DateTime and then converted to
                // local time before it is stored.
                this._inviteTime = ConvertTime.ToLocalByDateTime(ConvertTime.UnixTimeToDateTime(json["invite_time"].ToInt()));
            }
        }

        public List<InviteUserInfo> InviteUserInfoList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuildInviteUserListTask()
        {
            this.type = Wizard.ApiType.Type.GuildInviteUserList;
        }

        /// <summary>
        /// パラメータを追加
        /// </summary>
        public void SetParameter()
        {
            GuildInviteUserListTaskParam param = new GuildInviteUserListTaskParam();
            param.page        = 0;
            // Both values are fixed at 0 here, and there is no argument for asking for a later
            // page.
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
            this.InviteUserInfoList = new List<InviteUserInfo>();
            JsonData jsonData = this.ResponseData["data"]["list"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                InviteUserInfo inviteUserInfo = new InviteUserInfo(jsonData[i]);
                this.InviteUserInfoList.Add(inviteUserInfo);
            }

            return baseParseResult;
        }

        public class GuildInviteUserListTaskParam : BaseParam
        {
            public int page;
            public int oldest_time;
        }
    }
}
