/*
 * Sends a FriendApplyCancelAll request with an empty parameter object, and Parse passes the base
 * result through without reading any data.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendApplyCancelAllTask : BaseTask {
		public class FriendApplyCancelAllTaskParam : BaseParam
		{
		}

		public FriendApplyCancelAllTask () {
			type = ApiType.Type.FriendApplyCancelAll;
		}

		public void SetParameter() {
			var p = new FriendApplyCancelAllTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
