/*
 * Loads the friends who can be invited to a gathering. Each entry of the response's data array
 * becomes an InviteFriendData carrying its joined and invited flags.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	public class GatheringFriendListTask : BaseTask
	{
		/// <summary>
		/// Adds two flags to the base user info; the caller reads both from the same JSON entry.
		/// </summary>
		public class InviteFriendData : GatheringUserInfo
		{
			public bool IsJoinGathering { get; private set; }

			public bool IsInvited { get; private set; }

			public InviteFriendData(JsonData data, bool isJoinedGuild, bool isInvited)
				: base(data)
			{
				IsJoinGathering = isJoinedGuild;
				IsInvited = isInvited;
			}
		}

		public List<InviteFriendData> InviteFriendList { get; private set; }

		public GatheringFriendListTask()
		{
			type = ApiType.Type.GatheringFriendList;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			// A new list is made on every successful parse, so earlier results are replaced.
			InviteFriendList = new List<InviteFriendData>();
			JsonData jsonData = base.ResponseData["data"];
			for (int i = 0; i < jsonData.Count; i++)
			{
				JsonData friendData = jsonData[i];
				InviteFriendData item = new InviteFriendData(friendData, friendData["is_join_gathering"].ToBoolean(), friendData["is_invited"].ToBoolean());
				InviteFriendList.Add(item);
			}
			return result;
		}
	}
}
