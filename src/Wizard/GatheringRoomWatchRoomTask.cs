/*
 * Prepares a gathering-room watch request that sends the room id together with the player's stored
 * stage preferences. Parse adds nothing to the base watch-task parsing.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class GatheringRoomWatchRoomTask : RoomBattleWatchTaskBase
    {
        public GatheringInfo GatheringInfo { get; private set; }

        public GatheringRoomWatchRoomTask()
        {
            type = ApiType.Type.GatheringRoomWatchRoom;
        }

        public void SetParameter(string roomId)
        {
            var param = new GatheringRoomWatchRoomTaskParam();
            param.room_id = roomId;
            // The stage exclusion list and the stage-select switch are read from
            // PlayerPrefsWrapper when SetParameter runs. A preference changed after that call is
            // not sent.
            param.excluded_field_id_list = PlayerPrefsWrapper.CreateServerSendStageOffList();
            param.use_stage_select = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.USE_OFF_STAGE);
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }

        public class GatheringRoomWatchRoomTaskParam : BaseParam
        {
            public string room_id;
            public List<int> excluded_field_id_list;
            public int use_stage_select;
        }
    }
}
