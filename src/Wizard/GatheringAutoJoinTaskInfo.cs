/*
 * Reads a gathering room join response into read-only flags and ids, and keeps the task and
 * gathering info it was given. Any field whose key is missing keeps its default: null for strings
 * and false for flags.
 */
using LitJson;


namespace Wizard
{
    public class GatheringAutoJoinTaskInfo
    {
        public BaseRoomBattleEnterRoomTask BaseRoomBattleEnterRoomTask { get; set; }
        public string RoomId { get; private set; }
        public string DisplayRoomId { get; private set; }
        public bool IsOwner { get; private set; }
        public bool NeedsRetry { get; private set; }
        public GatheringInfo GatheringInfo { get; private set; }
        public bool IsEntryRoom { get; private set; }
        public GatheringAutoJoinTaskInfo(JsonData ResponseData, BaseRoomBattleEnterRoomTask baseRoomBattleEnterRoomTask, GatheringInfo gatheringInfo)
        {
            GatheringInfo = gatheringInfo;
            BaseRoomBattleEnterRoomTask = baseRoomBattleEnterRoomTask;
            JsonData data;
            // Every parsed field comes from the "data" object; without a "data" key the
            // constructor only stores the two passed-in objects.
            if (ResponseData.TryGetValue("data", out data))
            {
                JsonData resultReasonData;
                if (data.TryGetValue("result_reason", out resultReasonData))
                {
                    // True only when result_reason equals 12. Any other value, or a missing key,
                    // leaves it false.
                    NeedsRetry = resultReasonData.ToInt() == 12;
                }

                JsonData isOwnerData;
                // Owner, room ids and IsEntryRoom are read only when "data" is an object that
                // contains "is_owner". Example: is_owner 1 gives true, 0 gives false.
                if (data.IsObject && data.TryGetValue("is_owner", out isOwnerData))
                {
                    IsOwner = isOwnerData.ToInt() != 0;
                    JsonData roomIdData;
                    if (data.TryGetValue("room_id", out roomIdData))
                    {
                        RoomId = roomIdData.ToString();
                    }
                    JsonData displayRoomIdData;
                    if (data.TryGetValue("display_room_id", out displayRoomIdData))
                    {
                        DisplayRoomId = displayRoomIdData.ToString();
                    }
                    JsonData oppoInfoData;
                    if (data.TryGetValue("oppo_info", out oppoInfoData))
                    {
                        // True when oppo_info is present and its value is not null.
                        IsEntryRoom = (oppoInfoData != null);
                    }
                }
            }
        }
    }
}
