/*
 * Auto-joins a gathering tournament room. Before the base parse, it marks an owner without an
 * opponent so that the opponent fields are skipped. It then builds the auto-join info, and for
 * owners only it saves the node server URL.
 */
using LitJson;

namespace Wizard
{
    public class GatheringRoomEnterTournamentRoomTask : BaseRoomBattleEnterRoomTask
    {
        private GatheringInfo _gatheringInfo;
        public GatheringAutoJoinTaskInfo GatheringAutoJoinTaskInfo { get; private set; }

        public GatheringRoomEnterTournamentRoomTask(GatheringInfo gatheringInfo)
        {
            _gatheringInfo = gatheringInfo;
            type = ApiType.Type.GatheringRoomEnterRoomForTournament;
        }
        
        /// <summary>
        /// The reply is edited before base.Parse. Editing it after would be too late, because the
        /// base reads result_reason and the opponent block at once.
        /// </summary>
        protected override int Parse()
        {
            //オーナーのときだけ設定する
            if (JsonDataExtension.TryGetValue(ResponseData, "data", out var data)
                && data.IsObject 
                && JsonDataExtension.TryGetValue(data, "is_owner", out var isOwner))
            {
                //相手がいない場合はresult_reasonを-1にする
                bool hasOpponent = false;
                if (JsonDataExtension.TryGetValue(data, "oppo_info", out var oppoInfo))
                {
                    // An oppo_info key holding JSON null counts as no opponent.
                    hasOpponent = oppoInfo != null;
                }

                // The base only sees a non-zero result_reason, so it does not read the missing
                // oppo_info. An owner with an opponent, and any non-owner, keep the server's
                // value.
                if (isOwner.ToInt() != 0 && data.Keys.Contains("result_reason") && !hasOpponent)
                {
                    data["result_reason"] = "-1";
                }
            }
            
            int eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;

            GatheringAutoJoinTaskInfo = new GatheringAutoJoinTaskInfo(ResponseData, this, _gatheringInfo);
            if (GatheringAutoJoinTaskInfo.IsOwner)
            {
                // data is the node found by the TryGetValue check above. node_server_url must be
                // present for owners.
                Cute.CustomPreference.SetNodeServerURL(data["node_server_url"].ToString());
            }

            return eResult;
        }
    }
}
