/*
 * Fetches the guilds that have invited the player, one page at a time. SetParameter sends the
 * zero-based page number. When the base result is 1, Parse turns each element of data.list into a
 * GuildInviteInfo.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildInvitedListTask : BaseTask
    {
        public class GuildInviteInfo
        {
            public int _inviteId;
            public GuildDetailInfo _guildInfo;
        }

        public List<GuildInviteInfo> _InvitedGuildList;

        public class GuildInvitedListTaskParam : BaseParam
        {
            public int page;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuildInvitedListTask()
        {
            this.type = Wizard.ApiType.Type.GuildInvitedList;
        }

        /// <summary>
        /// パラメータの追加
        /// </summary>
        /// <param name="page">ページ番号(0 開始)</param>
        public void SetParameter(int page)
        {
            GuildInvitedListTaskParam param = new GuildInvitedListTaskParam();
            param.page = page;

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

            // A new list is built on each successful parse. It stays null before the first one,
            // and an empty data.list gives an empty list.
            this._InvitedGuildList = new List<GuildInviteInfo>();

            JsonData jsonData = this.ResponseData["data"]["list"];
            for (int i = 0; i < jsonData.Count; i++)
            {
                GuildInviteInfo guildInviteInfo = new GuildInviteInfo();
                guildInviteInfo._inviteId = jsonData[i]["invite_id"].ToInt();
                // The same list element supplies both invite_id and the guild details, rather than
                // a nested guild.detail object as read by the emblem update task.
                guildInviteInfo._guildInfo = new GuildDetailInfo(jsonData[i]);
                this._InvitedGuildList.Add(guildInviteInfo);
            }

            return baseParseResult;
        }
    }
}
