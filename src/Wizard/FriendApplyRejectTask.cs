/*
 * Sends a FriendApplyReject request carrying the one apply_id given to SetParameter; Parse returns
 * only the base result code and stores nothing.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendApplyRejectTask : BaseTask {
		public class FriendApplyRejectTaskParam : BaseParam
		{
			public int apply_id;
		}

		public FriendApplyRejectTask () {
			type = ApiType.Type.FriendApplyReject;
		}

		public void SetParameter(int apply_id) {
			var p = new FriendApplyRejectTaskParam ();
			p.apply_id = apply_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
