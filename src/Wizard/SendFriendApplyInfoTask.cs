/*
 * Fetches sent friend applications into the shared Data.SendFriendApplyInfo. On success, Parse
 * reinitializes it and adds one FriendApply per send_applies entry in order.
 */
using System;
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class SendFriendApplyInfoTask : BaseTask {
		public class SendFriendApplyInfoTaskParam : BaseParam
		{
		}

		public SendFriendApplyInfoTask () {
			type = ApiType.Type.SendFriendApplyInfo;
		}

		public Wizard.UIFriend.Friend.MissionSchedule MissionSchedule { get; private set; }

		public void SetParameter() {
			var p = new SendFriendApplyInfoTaskParam ();
			this.Params = p;
		}

		protected override int Parse () {
            int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

            Data.SendFriendApplyInfo.Initizalize ();
			JsonData applyList = ResponseData ["data"]["send_applies"];
			for (int i = 0; i < applyList.Count; i++) {		
				FriendApply apply = new FriendApply(applyList[i]);
                Data.SendFriendApplyInfo.data.applyList.Add (apply);
			}
            // Both counts come straight from the reply, together with the servertime from
            // data_headers, and are not checked against applyList.
            Data.SendFriendApplyInfo.data.remainingApplyCount = (int)ResponseData ["data"]["remaining_apply_count"];
            Data.SendFriendApplyInfo.data.sendApplyMaxCount = (int)ResponseData ["data"]["send_apply_max_count"];
			
            Data.SendFriendApplyInfo.servertime = ResponseData ["data_headers"] ["servertime"].ToInt();

            // mission_schedule is optional, and MissionSchedule stays null when the key is absent.
            // DateTime.Parse uses the current culture for begin_time and end_time and throws on
            // text it cannot read.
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
