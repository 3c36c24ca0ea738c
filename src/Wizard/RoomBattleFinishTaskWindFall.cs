/*
 * Open room finish request sent to the WindFall endpoint, parsed by the base.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleFinishTaskWindFall : RoomBattleFinishTask
    {
        public RoomBattleFinishTaskWindFall() : base(false,false)
        {
            type = ApiType.Type.OpenRoomMatchFinishWindFall;
        }
    }
}
