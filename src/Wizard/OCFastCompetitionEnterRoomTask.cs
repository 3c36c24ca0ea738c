/*
 * Joins an existing competition room and stores its connection details in
 * OCFastCompetitionManager. SetParameter supplies the room ID, password and invite flag. Parse
 * records the room ID, address and token, plus state and is_old when present.
 */
using System;
using Cute;

namespace Wizard
{
	public class OCFastCompetitionEnterRoomTask : Cute.NetworkTask
	{
		public class OCFastCompetitionEnterRoomTaskParam : Wizard.BaseParam
		{
			public int room_id;
			public string passwd;
			public int is_invited;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionEnterRoom;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

        public void SetParameter(int room_id, string passwd, bool is_invited)
        {
            var param = new OCFastCompetitionEnterRoomTaskParam();
            param.room_id = room_id;
            param.passwd = passwd;
            // The bool is sent as an int: true becomes 1 and false becomes 0.
            param.is_invited = is_invited?1:0;
            this.Params = param;
        }

        protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			var ocfcManager = OCFastCompetitionManager.GetInstance();
			var data = ResponseData["data"];

			ocfcManager.OCFastRoomId = data["room_id"].ToInt();
			ocfcManager.OCFastRoomNodeUrl = data["address"].ToString();
			ocfcManager.OCFastToken = data["token"].ToString();
			// Unlike CreateRoom, a missing state or is_old key leaves the manager's earlier value
			// untouched, with no reset to a default.
			if(data.Keys.Contains("state"))
			{
				ocfcManager.RoomState =  data["state"].ToInt();
			}
			if (data.Keys.Contains("is_old"))
			{
				ocfcManager.OCFastRoomIs_Old = data["is_old"].ToBoolean();
			}
			
			return result;
		}
	}
}
