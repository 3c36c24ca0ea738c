/*
 * Sends the room battle matching request and stores the matching and battle states in shared
 * RoomBattleMatching data. The endpoint depends on whether the room is a convention, a gathering
 * or an open room. Timeout, HTTP status and result code popups are all suppressed.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleDoMatchingTask : DoMatchingBase
    {
        public RoomBattleDoMatchingTask(bool isConvention,bool isGathering)
            : base()
        {
            if (isConvention)
            {
                type = ApiType.Type.EventRoomBattleBattleDoMatching;
            }
            else if (isGathering)
            {
                type = ApiType.Type.GatheringRoomBattleDoMatching;
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleBattleDoMatching;
            }

            SkipCuteTimeOutPopup();
            SkipCuteHttpStatusErrorPopup();
            SkipAllCuteResultCodeCheckErrorPopup();
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            // A fresh record replaces the old one on every success, so battle_state reads 0
            // whenever the response omits it, and matching_state must be present.
            Data.RoomBattleMatching.data = new RoomBattleMatchingDetail();
            Data.RoomBattleMatching.data.battle_state = 0;
            Data.RoomBattleMatching.data.matching_state = 0;

            JsonData data = ResponseData["data"];
            Data.RoomBattleMatching.data.matching_state = data["matching_state"].ToInt();
            // matching_stateがあったら決まる
            if (data.Keys.Contains("battle_state")) //対戦前
            {
                Data.RoomBattleMatching.data.battle_state = data["battle_state"].ToInt();
            }

            return ret;
        }
    }
}
