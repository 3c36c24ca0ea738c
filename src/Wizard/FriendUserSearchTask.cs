/*
 * Looks up one user by search_viewer_id and puts the result into the shared Data.SearchUserInfo
 * after resetting it with Initizalize.
 */
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendUserSearchTask : BaseTask {
		public class FriendUserSearchTaskParam : BaseParam
		{
			public int search_viewer_id;
		}

		public FriendUserSearchTask () {
			type = ApiType.Type.FriendUserSearch;
		}
		
		public void SetParameter(int search_viewer_id) {
			var p = new FriendUserSearchTaskParam ();
			p.search_viewer_id = search_viewer_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

			Data.SearchUserInfo.Initizalize ();
			JsonData resultData = ResponseData ["data"]["user_info"];
			// An empty user_info object leaves data.user as Initizalize left it; only a non-empty
			// one sets a UserFriend.
			if (resultData.Count > 0) {
				Data.SearchUserInfo.data.user = new UserFriend(resultData);
			}
			return result;
		}
	}
}
