/*
 * Asks the server to kick from the room, choosing the endpoint by room kind: convention first,
 * then gathering, otherwise open room. Parse sets IsSuccess only when base parsing succeeds and
 * room_result equals ResultType.OK.
 */
using System;
using UnityEngine;

namespace Wizard
{
    public class OpenRoomBattleKickRoomTask : BaseTask
    {
        #region members
        public bool IsSuccess { get; private set; }
        #endregion

        #region methods
        public OpenRoomBattleKickRoomTask(RoomMatch.RoomConnectController roomConnectController)
        {
            // Convention is tested first, so it wins when both flags are set.
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomBattleKickRoom;
            }
            else if (roomConnectController.IsGathering)
            {
                type = ApiType.Type.GatheringRoomKickRoom;
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleKickRoom;
            }
        }
        protected override int Parse()
        {
            int result = base.Parse();
            if (result != (int)Result.OK)
                return result;
            // room_result : 1 成功, 0 失敗
            if (ResponseData["data"]["room_result"].ToInt() == (int)ResultType.OK)
            {
                // IsSuccess otherwise stays false, including when base parsing fails.
                IsSuccess = true;
            }
            return result;
        }
        #endregion

    }
}
