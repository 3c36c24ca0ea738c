/*
 * Auto-joins a vacant gathering room. It builds the auto-join info, retries when that info asks
 * for it, and saves the node server URL only for owners.
 */
using LitJson;

namespace Wizard
{
    public class GatheringRoomEnterVacancyRoomTask : BaseRoomBattleEnterRoomTask
    {
        private GatheringInfo _gatheringInfo;
        public GatheringAutoJoinTaskInfo GatheringAutoJoinTaskInfo { get; private set; }
        
        public GatheringRoomEnterVacancyRoomTask(GatheringInfo gatheringInfo)
        {
            _gatheringInfo = gatheringInfo;
            type = ApiType.Type.GatheringRoomEnterVacancyRoom;
        }

        /// <summary>
        /// Unlike the tournament variant, every owner gets result_reason "-1" whether or not an
        /// opponent is present. Non-owners keep the server value.
        /// </summary>
        protected override int Parse()
        {
            //オーナーのときだけ設定する
            if (JsonDataExtension.TryGetValue(ResponseData, "data", out var data)
                && data.IsObject 
                && JsonDataExtension.TryGetValue(data, "is_owner", out var isOwner)
                && isOwner.ToInt() != 0 && data.Keys.Contains("result_reason"))
            {
                data["result_reason"] = "-1";
            }
            
            int eResult = base.Parse();
            if (eResult != SUCCESS)
                return eResult;

            GatheringAutoJoinTaskInfo = new GatheringAutoJoinTaskInfo(ResponseData, this, _gatheringInfo);
            // When a retry is needed, the method returns before the node URL is saved, so it is
            // only saved for a settled owner.
            if (GatheringAutoJoinTaskInfo.NeedsRetry)
                return eResult;
            
            if (GatheringAutoJoinTaskInfo.IsOwner)
            {
                Cute.CustomPreference.SetNodeServerURL(data["node_server_url"].ToString());
            }
            
            return eResult;
        }
    }
}
