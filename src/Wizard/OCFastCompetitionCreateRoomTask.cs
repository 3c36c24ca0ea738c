/*
 * Creates an online competition room and records how to reach it in the OCFastCompetitionManager
 * singleton. SetParameter fills the room settings, and Parse stores the room ID, node address and
 * token. When the server says the player is being sent to an earlier room, Parse can also store
 * details for rejoining a battle in progress. Later room tasks read these manager fields.
 */
using System;
using Cute;

namespace Wizard
{
	public class OCFastCompetitionCreateRoomTask : Wizard.BaseTask
	{
		public class OCFastCompetitionCreateRoomTaskParam : Wizard.BaseParam
		{
			public string name;
			public int room_type;
			public int watch_type;
			public bool can_comment;
			public int max_player_num;
			public string passwd;
			public int deck_format;
		}
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionCreateRoom;

		public const int WATCH_TYPE_BOTH_NOT = 0;
		public const int WATCH_TYPE_BOTH_VISIBLE = 1;
		public const int WATCH_TYPE_ONE_VISIBLE = 2;

		public const int STATE_USER_BEINVITED = 1;
		public const int STATE_USER_JOIN = 2;

		public void SetParameter(int roomType, int watch_type, bool can_comment, int max_player_num, string name, string passwd, int deck_format)
		{
			var param = new OCFastCompetitionCreateRoomTaskParam();
			param.room_type = roomType;
			param.watch_type = watch_type;
			param.can_comment = can_comment;
			param.max_player_num = max_player_num;
			param.name = name;
			param.passwd = passwd;
			param.deck_format = deck_format;
			// The arguments are copied field by field into a new parameter object. The first
			// argument, roomType, becomes room_type.
			this.Params = param;
		}

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }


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
			// Reset before the optional key is read, so a flag left over from an earlier room
			// never survives a reply that omits is_old.
			ocfcManager.OCFastRoomIs_Old = false;
			if (data.Keys.Contains("is_old"))
			{
				ocfcManager.OCFastRoomIs_Old = data["is_old"].ToBoolean();

				//接続部屋が過去部屋だとき、復帰できるかどうか、
				if (ocfcManager.OCFastRoomIs_Old && data.Keys.Contains("battle_room_info") && !data["battle_room_info"].IsArray)
				{
					//0 は室号空、盤面がないからです
					var battleInfo = data["battle_room_info"];

					// A room_id of 0 means no battle to return to, so the recovery fields keep
					// their earlier values.
					if (battleInfo.Keys.Contains("room_id") && battleInfo["room_id"].ToInt() != 0)//室号の復帰情報を有るの場合に
					{
						ocfcManager.RecoverJpRoomId = battleInfo["room_id"].ToInt();
						ocfcManager.RecoverJpRoomNodeUrl = battleInfo["address"].ToString();

						// is_owner 0 gives VISITOR, and any other value gives OWNER. For example,
						// is_owner 1 or 2 both give OWNER.
						if (battleInfo["is_owner"].ToInt() == 0)
							ocfcManager.RecoverJpRoomMode = Wizard.RoomMatch.RoomConnectController.PositionMode.VISITOR;
						else
							ocfcManager.RecoverJpRoomMode = Wizard.RoomMatch.RoomConnectController.PositionMode.OWNER;
                        
						ocfcManager.RecoverJpRoomIsCanWatch = battleInfo["can_watch"].ToBoolean();
                    }
				}
			}
			

			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
