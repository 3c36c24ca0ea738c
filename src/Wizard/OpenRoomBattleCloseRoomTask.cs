/*
 * Closes the current room through the endpoint that matches the room's kind. The kind is read from
 * the controller when the task is created. The request has no fields and the response body is not
 * read.
 */
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoomBattleCloseRoomTask : BaseTask
    {
        public OpenRoomBattleCloseRoomTask(RoomConnectController roomConnectController)
        {
            // Convention is checked before gathering, so a controller flagged as both uses the
            // event endpoint. A controller with neither flag uses the open-room endpoint.
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomBattleCloseRoom;
            }
            else if (roomConnectController.IsGathering)
            {
                type = ApiType.Type.GatheringRoomCloseRoom;
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleCloseRoom;
            }
        }

        public void SetParameter()
        {
            var param = new OpenRoomBattleCloseRoomTaskParam();
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }

        public class OpenRoomBattleCloseRoomTaskParam : BaseParam
        {
        }
    }
}
