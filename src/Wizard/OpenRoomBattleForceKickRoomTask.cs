/*
 * Sends a force-kick request for the current room through the endpoint that matches the
 * controller's kind, chosen at construction. IsSuccess is set when the server returns room_result
 * 1.
 */
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoomBattleForceKickRoomTask : BaseTask
    {
        public bool IsSuccess { get; private set; }

        public OpenRoomBattleForceKickRoomTask(RoomConnectController roomConnectController)
        {
            // Convention is checked first, so a controller flagged as both convention and
            // gathering uses the event endpoint. A controller with neither flag uses the open-room
            // endpoint.
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomBattleForceKickRoom;
            }
            else if (roomConnectController.IsGathering)
            {
                // RoomUIClass is read only for gathering rooms, so it must be set on those
                // controllers before this task is built.
                if (roomConnectController.RoomUIClass.IsTournament == true)
                {
                    type = ApiType.Type.GatheringRoomForceKickRoomForTournament;
                }
                else
                {
                    type = ApiType.Type.GatheringRoomForceKickRoom;
                }
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleForceKickRoom;
            }
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                // IsSuccess starts false and becomes true only here. A non-success result, or any
                // room_result other than 1, leaves it false.
                if (ResponseData["data"]["room_result"].ToInt() == 1)
                {
                    IsSuccess = true;
                }
            }

            return result;
        }
    }
}
