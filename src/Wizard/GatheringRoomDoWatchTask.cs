/*
 * Gathering room watch request. It only sets room_id, and the parsing is left to
 * RoomDoWatchTaskBase.
 */
using System;
using LitJson;

namespace Wizard
{
    public class GatheringRoomDoWatchTask : RoomDoWatchTaskBase
    {
        public class GatheringRoomDoWatchTaskParam : BaseParam
        {
            public string room_id;
        }

        public GatheringRoomDoWatchTask()
        {
            type = ApiType.Type.GatheringRoomDoWatch;
        }

        public void SetParameter(string roomId)
        {
            GatheringRoomDoWatchTaskParam param = new GatheringRoomDoWatchTaskParam();
            param.room_id = roomId;
            Params = param;
        }
    }
}
