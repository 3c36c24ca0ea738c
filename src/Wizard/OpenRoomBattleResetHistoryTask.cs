/*
 * Asks the server to reset the room's battle history, using the convention, gathering or open-room
 * endpoint in that order of precedence. SetParameter sends is_deck_reset as 1 or 0. No response
 * fields are read.
 */
using System;
using RoomMatch = Wizard.RoomMatch;

namespace Wizard
{
    public class OpenRoomBattleResetHistoryTask : BaseTask
    {
        #region classes
        public class OpenRoomBattleResetHistoryTaskParam : BaseParam
        {
            public int is_deck_reset;
        }
        #endregion

        #region methods
        public OpenRoomBattleResetHistoryTask(RoomMatch.RoomConnectController roomConnectController)
        {
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomMultiResetHistory;
            }
            else if (roomConnectController.IsGathering)
            {
                type = ApiType.Type.GatheringRoomInitializeRoomBattleHistory;
            }
            else
            {
                type = ApiType.Type.OpenRoomMultiResetHistory;
            }
        }

        /// <summary>
        /// is_rematch true sends is_deck_reset = 1, and false sends 0. Each call replaces Params.
        /// </summary>
        public void SetParameter(bool is_rematch)
        {
            var param = new OpenRoomBattleResetHistoryTaskParam();
            param.is_deck_reset = is_rematch ? 1 : 0;
            Params = param;
        }
        #endregion

    }
}
