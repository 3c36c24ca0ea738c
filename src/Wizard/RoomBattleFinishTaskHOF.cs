/*
 * Open room finish request on the HOF endpoint, parsed by the base.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleFinishTaskHOF : RoomBattleFinishTask
    {
        public RoomBattleFinishTaskHOF() : base(false,false)
        {
            type = ApiType.Type.OpenRoomMatchFinishHof;
        }
    }
}
