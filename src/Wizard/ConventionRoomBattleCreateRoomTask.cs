/*
 * Creates a tournament room. SetParameter fills the request, and Parse writes the room ids into
 * the supplied RoomConnectController and saves the node server URL. BattleID comes from the base
 * class.
 */
using System;
using LitJson;
using Wizard.RoomMatch;

namespace Wizard
{
    public class ConventionRoomBattleCreateRoomTask : BaseRoomBattleCreateRoomTask
    {
        public class ConvantionRoomBattleCreateRoomTaskParam : BaseParam
        {
            public int room_type;
            public int can_friend_watch;
            public int is_retry_battle;
            public string tournament_id;
        }

        /// <summary>
        /// This controller receives the room ids when parsing. It is given to the constructor and
        /// must not be null by the time Parse runs.
        /// </summary>
        protected RoomConnectController _room;

        public ConventionRoomBattleCreateRoomTask(RoomConnectController room)
        {
            type = ApiType.Type.EventRoomBattleCreateRoom;
            _room = room;
        }

        public void SetParameter(string conventionId, int roomType, int can_friend_watch, bool enableRematch)
        {
            ConvantionRoomBattleCreateRoomTaskParam param = new ConvantionRoomBattleCreateRoomTaskParam();
            param.tournament_id = conventionId;
            param.room_type = roomType;
            param.can_friend_watch = can_friend_watch;
            // The request carries the rematch flag as 1 or 0.
            param.is_retry_battle = enableRematch ? 1 : 0;
            this.Params = param;
        }

        protected override int Parse()
        {
            int eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;
            
            // room_id and node_server_url must be present. display_room_id is optional, and when
            // it is absent the controller's earlier DisplayRoomID is left unchanged.
            _room.RoomID = ResponseData["data"]["room_id"].ToString();
            if (ResponseData["data"].Keys.Contains("display_room_id"))
            {
                _room.DisplayRoomID = ResponseData["data"]["display_room_id"].ToString();
            }
            Cute.CustomPreference.SetNodeServerURL(ResponseData["data"]["node_server_url"].ToString());
            return eResult;
        }
    }
}
