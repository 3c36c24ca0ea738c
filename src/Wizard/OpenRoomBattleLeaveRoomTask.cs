/*
 * Sends a leave-room request for a convention, gathering or open room. Gatherings have separate
 * endpoints for tournament and non-tournament gatherings. SetParameter supplies the room id. Parse
 * records result_reason in ResultReason and sets IsSuccess when room_result equals ResultType.OK.
 * Both keep their starting values of INVALID_VALUE and false when base parsing fails or the keys
 * are absent.
 */
using System;
using RoomMatch = Wizard.RoomMatch;

namespace Wizard
{
    public class OpenRoomBattleLeaveRoomTask : BaseTask
    {
        #region classes
        public class OpenRoomBattleLeaveRoomTaskParam : BaseParam
        {
            public string room_id;
        }
        #endregion

        #region enums
        /// <summary>
        /// result_reason の種類
        /// </summary>
        public enum ResultReasonType
        {
            /// <summary>
            /// Starting value set by the constructor. It remains when the response has no
            /// result_reason.
            /// </summary>
            INVALID_VALUE = -1,
            CLOSED_ROOM = 9,
        }
        #endregion

        #region members
        public ResultReasonType ResultReason { get; set; }
        public bool IsSuccess { get; private set; }
        #endregion

        #region methods
        public OpenRoomBattleLeaveRoomTask(RoomMatch.RoomConnectController roomConnectController)
        {
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomBattleLeaveRoom;
            }
            else if (roomConnectController.IsGathering)
            {
                // The endpoint is fixed here at construction, so the tournament check uses the
                // controller's state at that moment.
                if (IsTournamentGathering(roomConnectController))
                {
                    type = ApiType.Type.GatheringRoomLeaveRoomForTournament;
                }
                else
                {
                    type = ApiType.Type.GatheringRoomLeaveRoom;
                }
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleLeaveRoom;
            }

            // Resets the reason so an absent result_reason reads as INVALID_VALUE.
            ResultReason = ResultReasonType.INVALID_VALUE;
        }

        /// <summary>
        /// 集会がトーナメント集会か 
        /// </summary>
        private bool IsTournamentGathering(RoomMatch.RoomConnectController roomConnectController)
        {
            // RoomUIClass is checked first. When it is null or reports no tournament, the
            // auto-join rule decides, and false is returned when neither source says tournament.
            GatheringAutoJoinTaskInfo gatheringAutoJoinTask = roomConnectController.GatheringAutoJoinTaskInfo;
            // フルアウター時にはgatheringAutoJoinTaskがnullになる。
            // roomUIには、GatheringDetailCondition等が残っているのでそちらを見る。
            if (roomConnectController.RoomUIClass != null && roomConnectController.RoomUIClass.IsTournament)
            {
                return roomConnectController.RoomUIClass.IsTournament;
            }
            else if (gatheringAutoJoinTask != null && gatheringAutoJoinTask.GatheringInfo.Rule.Type == GatheringRule.eType.TOURNAMENT)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Each call replaces Params with a new object holding only the room id.
        /// </summary>
        public void SetParameter(string room_id)
        {
            var param = new OpenRoomBattleLeaveRoomTaskParam();
            param.room_id = room_id;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != (int)Result.OK)
                return result;

            if (ResponseData.Keys.Contains("data"))
            {
                // result_reason is cast without a range check, so values other than -1 and 9
                // become unnamed ResultReasonType values.
                LitJson.JsonData roomResultData = ResponseData["data"];
                // room_result is read whether or not result_reason is present. Without room_result
                // IsSuccess stays false.
                if (roomResultData.Keys.Contains("result_reason"))
                {
                    // result_reason : INVALID_VALUE or CLOSED_ROOM を判定する
                    ResultReason = (ResultReasonType)roomResultData["result_reason"].ToInt();
                }

                // room_result : 1 成功, 0 失敗
                if (roomResultData.Keys.Contains("room_result") && ResponseData["data"]["room_result"].ToInt() == (int)ResultType.OK)
                {
                    IsSuccess = true;
                }
            }

            return result;
        }
        #endregion
    }
}
