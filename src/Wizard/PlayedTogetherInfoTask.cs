/*
 * Fetches the histories list and, on success, replaces Data.PlayedTogetherInfo with a new object
 * holding one PlayedTogetherHistory per entry, in reply order.
 */
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class PlayedTogetherInfoTask : BaseTask {
		public class PlayedTogetherInfoTaskParam : BaseParam
		{
		}

		public PlayedTogetherInfoTask () {
			type = ApiType.Type.PlayedTogetherInfo;
		}

		public void SetParameter() {
			var p = new PlayedTogetherInfoTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

			// The shared object is replaced only after a successful reply; a failed one leaves the
			// previous object in place.
			Data.PlayedTogetherInfo = new PlayedTogetherInfo ();
			JsonData list = ResponseData ["data"]["histories"];
			for (int i = 0; i < list.Count; i++) {		
				PlayedTogetherHistory history = new PlayedTogetherHistory(list[i]);
				Data.PlayedTogetherInfo.HistoryList.Add (history);
			}
			return result;
		}
	}
}
