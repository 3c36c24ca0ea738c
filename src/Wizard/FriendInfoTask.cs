/*
 * Fetches the friend list and refills the shared Data.FriendInfo. On success, Parse resets it with
 * Initialize and adds one UserFriend per friends entry, in reply order. It then stores
 * friend_count, friend_max_count and the servertime from data_headers. On failure, the previous
 * contents are left in place.
 */
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendInfoTask : BaseTask {
		public class FriendInfoTaskParam : BaseParam
		{
		}

		public FriendInfoTask () {
			type = ApiType.Type.FriendInfo;
		}

		public void SetParameter() {
			var p = new FriendInfoTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

			Data.FriendInfo.Initialize ();
			JsonData frindList = ResponseData ["data"]["friends"];
			for (int i = 0; i < frindList.Count; i++) {		
				UserFriend friend = new UserFriend(frindList[i]);
				Data.FriendInfo.data.friendList.Add (friend);
			}
			Data.FriendInfo.data.friendCount = (int)ResponseData ["data"]["friend_count"].ToInt();
			Data.FriendInfo.data.friendMaxCount = (int)ResponseData ["data"]["friend_max_count"].ToInt();

			Data.FriendInfo.servertime = ResponseData ["data_headers"] ["servertime"].ToInt();

			return result;
		}
	}
}
