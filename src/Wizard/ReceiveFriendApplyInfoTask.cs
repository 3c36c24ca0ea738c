/*
 * Fetches received friend applications into the shared Data.ReceiveFriendApplyInfo. On success,
 * Parse reinitializes it, adds one FriendApply per receive_applies entry in order, and stores
 * approve_apply_count and the servertime from data_headers.
 */
using System;
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class ReceiveFriendApplyInfoTask : BaseTask {
		public class ReceiveFriendApplyInfoTaskParam : BaseParam
		{
		}

		public ReceiveFriendApplyInfoTask () {
			type = ApiType.Type.ReceiveFriendApplyInfo;
		}

		public Wizard.UIFriend.Friend.MissionSchedule MissionSchedule { get; private set; }

		public void SetParameter() {
			var p = new ReceiveFriendApplyInfoTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
            int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

            Data.ReceiveFriendApplyInfo.Initizalize ();
			JsonData applyList = ResponseData ["data"]["receive_applies"];
			for (int i = 0; i < applyList.Count; i++) {		
				FriendApply apply = new FriendApply(applyList[i]);
                Data.ReceiveFriendApplyInfo.data.applyList.Add (apply);
			}
            Data.ReceiveFriendApplyInfo.data.approveApplyCount = (int)ResponseData ["data"]["approve_apply_count"];
			
            Data.ReceiveFriendApplyInfo.servertime = ResponseData ["data_headers"] ["servertime"].ToInt();

            // mission_schedule is optional. When it is present, MissionSchedule is built from
            // begin_time and end_time; otherwise it stays null. DateTime.Parse reads these strings
            // with the current culture and throws on text it cannot read.
            if(ResponseData ["data"].Keys.Contains ("mission_schedule") ) {
                JsonData missionScheduleData = ResponseData ["data"] ["mission_schedule"];
                DateTime beginTime = DateTime.Parse (missionScheduleData ["begin_time"].ToString ());
                DateTime endTime = DateTime.Parse (missionScheduleData ["end_time"].ToString ());

                MissionSchedule = new UIFriend.Friend.MissionSchedule (beginTime, endTime);
            }

			return result;
		}
	}
}
