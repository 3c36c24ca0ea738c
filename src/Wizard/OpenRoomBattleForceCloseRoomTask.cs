/*
 * Force-closes a room through an endpoint chosen from the controller's convention, gathering and
 * tournament flags. IsSuccess reports whether the server returned room_result 1.
 */
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoomBattleForceCloseRoomTask : BaseTask
    {
        public bool IsSuccess { get; private set; }

        public OpenRoomBattleForceCloseRoomTask(RoomConnectController roomConnectController)
        {
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomForceClose;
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
                    type = ApiType.Type.GatheringRoomForceCloseRoom;
                }
            }
            else
            {
                type = ApiType.Type.OpenRoomForceClose;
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
