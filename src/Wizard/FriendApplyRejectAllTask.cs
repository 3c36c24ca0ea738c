/*
 * Sends a FriendApplyRejectAll request with an empty parameter object, and Parse passes the base
 * result through without reading any data.
 */
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class FriendApplyRejectAllTask : BaseTask {
		public class FriendApplyRejectAllTaskParam : BaseParam
		{
		}

		public FriendApplyRejectAllTask () {
			type = ApiType.Type.FriendApplyRejectAll;
		}
		
		public void SetParameter() {
			var p = new FriendApplyRejectAllTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			return result;
		}
	}
}
