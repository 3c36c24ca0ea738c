/*
 * Fetches the friends who can be invited to a guild, each with a flag for whether they have
 * already joined a guild. Parse reads data as an array, passing each element whole to
 * GuildUserInfo and also reading is_join_guild from it. The list is rebuilt on every successful
 * parse and is null before the first one.
 */
using System.Collections.Generic;
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildFriendListTask : BaseTask
	{
        public class InviteFriendData
        {
            public GuildUserInfo UserInfo { get; private set; }

            public bool IsJoinedGuild { get; private set; }
            
            public InviteFriendData(GuildUserInfo user, bool isJoinedGuild)
            {
                this.UserInfo = user;
                this.IsJoinedGuild = isJoinedGuild;
            }
        };

		public List<InviteFriendData> _inviteFriendList;

		public GuildFriendListTask()
		{
			this.type = Wizard.ApiType.Type.GuildFriendList;
		}

		protected override int Parse()
		{
			int baseParseResult = base.Parse();
			if (baseParseResult != 1)
			{
				return baseParseResult;
			}

			// 招待できるフレンドリスト
			this._inviteFriendList = new List<InviteFriendData>();
			JsonData jsonData = this.ResponseData ["data"];
			for (int index = 0; index < jsonData.Count; ++index) 
			{
				JsonData data = jsonData[index];
                InviteFriendData invite = new InviteFriendData(new GuildUserInfo(data), data["is_join_guild"].ToBoolean());

                this._inviteFriendList.Add(invite);
			}

			return baseParseResult;
		}
	}
}
