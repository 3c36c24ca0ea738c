/*
 * Open room matching request on the HOF endpoint, with base response parsing.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleDoMatchingTaskHOF : RoomBattleDoMatchingTask
    {
        public RoomBattleDoMatchingTaskHOF() : base(false,false)
        {
            type = ApiType.Type.OpenRoomBattleBattleDoMatchingHOF;
        }
    }
}
