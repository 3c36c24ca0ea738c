/*
 * Refreshes the list of room invitations held by OCFastCompetitionManager. The manager's existing
 * list object is cleared and refilled in place, so code holding that list sees the new contents.
 */
using Cute;

namespace Wizard
{
	public class OCFastCompetitionInviteListTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionInviteList;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var inviteList = OCFastCompetitionManager.GetInstance().OCFastCompetitionInviteList;
			// Cleared before data is read, so a reply with no invitations leaves the list empty.
			inviteList.Clear();

			var data = ResponseData["data"];
			var inviteData = data["invite_list"];
			if (inviteData.Count > 0)
			{
				var keys = inviteData.Keys;
				// invite_list is an object keyed by room ID. An entry under key "12" becomes an
				// invitor with room_id 12. int.Parse throws if a key is not numeric.
				foreach(var key in keys)
				{
					var invitor = OCFastCompetitionInvitor.ParseFromJson(inviteData[key] as LitJson.JsonData);
					invitor.room_id = int.Parse(key);
					inviteList.Add(invitor);
				}
			}

			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
