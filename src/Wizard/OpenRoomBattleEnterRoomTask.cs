/*
 * Builds the request to join an existing open battle room by its id. Sending and parsing are left
 * to BaseRoomBattleEnterRoomTask, because this class overrides neither.
 */
namespace Wizard
{
    public class OpenRoomBattleEnterRoomTask : BaseRoomBattleEnterRoomTask
    {
        public OpenRoomBattleEnterRoomTask() :
            base()
        {
            type = ApiType.Type.OpenRoomBattleEnterRoom;
        }

        public void SetParameter(string room_id)
        {
            var param = new OpenRoomBattleEnterRoomTaskParam();
            param.room_id = room_id;
            Params = param;
        }

        public class OpenRoomBattleEnterRoomTaskParam : BaseParam
        {
            public string room_id;
        }
    }
}
