/*
 * Creates a gathering room. On success it writes the room id, the display id and the guild invite
 * flag into the given RoomConnectController, and it saves the node server URL.
 */
using System;
using Wizard.RoomMatch;

namespace Wizard
{
    public class GatheringRoomCreateRoomTask : BaseRoomBattleCreateRoomTask
    {
        protected RoomConnectController _room;

        public GatheringRoomCreateRoomTask(RoomConnectController room)
        {
            type = ApiType.Type.GatheringRoomCreateRoom;
            _room = room;
        }

        protected override int Parse()
        {
            int eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;
            
            var responseData = ResponseData["data"];
            // All four keys are required here, including display_room_id, unlike in the tournament
            // create task.
            _room.RoomID = responseData["room_id"].ToString();
            _room.DisplayRoomID = responseData["display_room_id"].ToString();
            _room.IsEnableGuildInviteButton = responseData["is_invitation_user"].ToBoolean();
            Cute.CustomPreference.SetNodeServerURL(responseData["node_server_url"].ToString());
            return eResult;
        }
    }
}
