/*
 * Lists the invites the player has sent for a gathering. Parse turns each invite_list entry into
 * an InviteUserInfo. It also indexes the invite ids by the invited user's viewer id, so
 * GetInviteIdFromViewerId can look one up after a successful parse.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	public class GatheringInviteUserListTask : BaseTask
	{
		public class GatheringInviteUserListTaskParam : BaseParam
		{
			public int page;

			public int oldest_time;
		}

		public class InviteUserInfo
		{
			public string InviteId { get; private set; }

			public GatheringUserInfo userInfo { get; private set; }

			public InviteUserInfo(JsonData json)
			{
				InviteId = json["id"].ToString();
				userInfo = new GatheringUserInfo(json["user_info"]);
			}
		}

		/// <summary>
		/// Rebuilt by each successful Parse. If two entries share a viewer id, the later invite id
		/// overwrites the earlier one.
		/// </summary>
		private Dictionary<int, string> _inviteIdDictionary;

		public List<InviteUserInfo> InviteUserInfoList { get; private set; }

		public GatheringInviteUserListTask()
		{
			type = ApiType.Type.GatheringInviteUserList;
		}

		public void SetParameter()
		{
			GatheringInviteUserListTaskParam gatheringInviteUserListTaskParam = new GatheringInviteUserListTaskParam();
			// Page and oldest_time are always sent as 0.
			gatheringInviteUserListTaskParam.page = 0;
			gatheringInviteUserListTaskParam.oldest_time = 0;
			base.Params = gatheringInviteUserListTaskParam;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			_inviteIdDictionary = new Dictionary<int, string>();
			InviteUserInfoList = new List<InviteUserInfo>();
			JsonData jsonData = base.ResponseData["data"]["invite_list"];
			for (int i = 0; i < jsonData.Count; i++)
			{
				InviteUserInfo item = new InviteUserInfo(jsonData[i]);
				InviteUserInfoList.Add(item);
				_inviteIdDictionary[item.userInfo.ViewerId] = item.InviteId;
			}
			return result;
		}

		/// <summary>
		/// Needs a successful Parse and a viewer id that appeared in the list. Otherwise the
		/// dictionary is null or lacks the key, and the lookup throws.
		/// </summary>
		public string GetInviteIdFromViewerId(int viewerId)
		{
			return _inviteIdDictionary[viewerId];
		}
	}
}
