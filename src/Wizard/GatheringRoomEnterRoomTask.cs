/*
 * Enters a gathering room by id. After the base entry parse it reads room_id and display_room_id,
 * and both must be present.
 */
using LitJson;

namespace Wizard
{
    public class GatheringRoomEnterRoomTask : BaseRoomBattleEnterRoomTask
    {
        public class GatheringEnterRoomTaskParam : BaseParam
        {
            public string room_id;
        }

        public string RoomId { get; private set; }
        public string DisplayRoomId { get; private set; }

        public GatheringRoomEnterRoomTask()
        {
            type = ApiType.Type.GatheringRoomEnterRoom;
        }

        public void SetParameter(string roomId)
        {
            GatheringEnterRoomTaskParam param = new GatheringEnterRoomTaskParam();

            param.room_id = roomId;
            
            this.Params = param;
        }

        protected override int Parse()
        {
            int eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;

            // This runs whenever the base returns SUCCESS, including a non-zero result_reason.
            var data = ResponseData["data"];
            RoomId = data["room_id"].ToString();
            DisplayRoomId = data["display_room_id"].ToString();
            
            return eResult;
        }
    }
}
