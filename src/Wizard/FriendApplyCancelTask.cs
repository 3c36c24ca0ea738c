/*
 * Sends a FriendApplyCancel request carrying the one apply_id given to SetParameter; Parse returns
 * only the base result code and stores nothing.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendApplyCancelTask : BaseTask {
		public class FriendApplyCancelTaskParam : BaseParam
		{
			public int apply_id;
		}

		public FriendApplyCancelTask () {
			type = ApiType.Type.FriendApplyCancel;
		}

		public void SetParameter(int apply_id) {
			var p = new FriendApplyCancelTaskParam ();
			p.apply_id = apply_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
