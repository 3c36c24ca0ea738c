/*
 * Builds a request of API type FriendApplySend, the same type FriendApplySendTask uses, with one
 * friend_id; Parse returns the base result unchanged.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendRequestTask : BaseTask {
		public class FriendRequestTaskParam : BaseParam
		{
			public int friend_id;
		}

		public FriendRequestTask () {
			type = ApiType.Type.FriendApplySend;
		}

		public void SetParameter(int friend_id) {
			var p = new FriendRequestTaskParam ();
			p.friend_id = friend_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
