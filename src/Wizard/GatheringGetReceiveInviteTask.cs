/*
 * Fetches the gathering invites the player has received and turns each invite_list entry into a
 * UserInfo. It also records in Data.Load.data whether any invites are pending.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	public class GatheringGetReceiveInviteTask : BaseTask
	{
		public class UserInfo
		{
			public GatheringUserInfo GatherintUserInfo { get; private set; }

			public string GatheringId { get; private set; }

			public string InviteId { get; private set; }

			/// <summary>
			/// Reads the invite id from the entry itself, and the gathering id and host user from
			/// its nested gathering object.
			/// </summary>
			public UserInfo(JsonData data)
			{
				JsonData jsonData = data["gathering"];
				InviteId = data["id"].ToString();
				GatheringId = jsonData["id"].ToString();
				GatherintUserInfo = new GatheringUserInfo(jsonData["master_user"]);
			}
		}

		public List<UserInfo> InviteList { get; private set; }

		public GatheringGetReceiveInviteTask()
		{
			type = ApiType.Type.GatheringGetReceiveInvite;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			InviteList = new List<UserInfo>();
			JsonData jsonData = base.ResponseData["data"];
			jsonData = jsonData["invite_list"];
			for (int i = 0; i < jsonData.Count; i++)
			{
				InviteList.Add(new UserInfo(jsonData[i]));
			}
			// Set from this list on every successful parse; GatheringEntryTask clears it after an
			// entry.
			Data.Load.data.IsInviteGathering = (InviteList.Count > 0);
			return result;
		}
	}
}
