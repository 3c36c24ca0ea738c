/*
 * Sends a FriendReject request with the one friend_id given to SetParameter; Parse returns the
 * base result code and stores nothing.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendRejectTask : BaseTask {
		public class FriendRejectTaskParam : BaseParam
		{
			public int friend_id;
		}

		public FriendRejectTask () {
			type = ApiType.Type.FriendReject;
		}

		public void SetParameter(int friend_id) {
			var p = new FriendRejectTaskParam ();
			p.friend_id = friend_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
