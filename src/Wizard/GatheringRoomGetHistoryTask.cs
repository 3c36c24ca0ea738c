/*
 * Builds a request for the gathering-room history API that carries only the room id. Sending and
 * parsing come unchanged from RoomBattleGetHistoryTaskBase, because this class overrides neither.
 */
using LitJson;
namespace Wizard
{
    public class GatheringRoomGetHistoryTask : RoomBattleGetHistoryTaskBase
    {
        public GatheringRoomGetHistoryTask()
        {
            type = ApiType.Type.GatheringRoomGetHistory;
        }

        public void SetParameter(string roomId)
        {
            var param = new GatheringRoomGetHistoryTaskParam();
            param.room_id = roomId;
            Params = param;
        }

        public class GatheringRoomGetHistoryTaskParam : BaseParam
        {
            public string room_id;
        }
    }
}
