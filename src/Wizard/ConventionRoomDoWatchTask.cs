
/*
 * Tournament watch request. It only builds the room and tournament parameters, and the parsing is
 * left to RoomDoWatchTaskBase.
 */
namespace Wizard
{
    public class ConventionRoomDoWatchTask : RoomDoWatchTaskBase
    {
        public class ConventionRoomDoWatchTaskParam : BaseParam
        {
            public string room_id;
            public string tournament_id;
        }
        public ConventionRoomDoWatchTask()
        {
            type = ApiType.Type.ConventionDoWatch;
        }

        public void SetParameter(string roomId, string conventionId)
        {
            ConventionRoomDoWatchTaskParam param = new ConventionRoomDoWatchTaskParam();
            param.room_id = roomId;
            param.tournament_id = conventionId;
            this.Params = param;
        }
    }
}
