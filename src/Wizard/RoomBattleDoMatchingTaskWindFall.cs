/*
 * Open room matching request on the WindFall endpoint; all parsing comes from the base.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleDoMatchingTaskWindFall : RoomBattleDoMatchingTask
    {
        public RoomBattleDoMatchingTaskWindFall() : base(false,false)
        {
            type = ApiType.Type.OpenRoomBattleBattleDoMatchingWindFall;
        }
    }
}
