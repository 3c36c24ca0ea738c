/*
 * Sends a FriendApplySend request with the friend_id given to SetParameter; the reply is not read
 * beyond the base result code.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendApplySendTask : BaseTask {
		public class FriendApplySendTaskParam : BaseParam
		{
			public int friend_id;
		}

		public FriendApplySendTask () {
			type = ApiType.Type.FriendApplySend;
		}

		public void SetParameter(int friend_id) {
			var p = new FriendApplySendTaskParam ();
			p.friend_id = friend_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
