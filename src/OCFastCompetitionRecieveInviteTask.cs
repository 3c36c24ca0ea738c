/// <summary>
/// Sends an owner id and a room id to the receive-invite API. On a result code of 1, it rebuilds
/// OCFastCompetitionManager's room from the response. Parse copies the room settings first, then
/// re-initialises the competition when member_info_list is present, and finally adds one competitor
/// per member entry with rank progress worked out from RankInfoList. Any other result code returns
/// before the manager is touched.
/// </summary>
public class OCFastCompetitionRecieveInviteTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionRecieveInvite;

    public OCFastCompetitionRecieveInviteTask()
        : base()
    {
    }

    public override string Url
    {
        get
        {
            return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[this.apiType]);
        }
    }

    public void SetParameter(int ownerID, int roomID)
    {
        var param = new OCFastCompetitionRecieveInviteTaskParam();
        param.owner_id = ownerID;
        param.room_id = roomID;
        Params = param;
    }

    protected override int Parse()
    {
        int resultCode = base.Parse();
        if (resultCode != 1)
        {
            return resultCode;
        }

        var manager = OCFastCompetitionManager.GetInstance();
        var dataJson = this.ResponseData["data"];
        var room_info = dataJson["room_info"];
        manager.OCFastRoomId = room_info["room_id"].ToInt();
        // CompetitionType is always set to 0 here, whatever the response holds.
        manager.CompetitionType = 0;
        manager.CompetitionRule = room_info["room_type"].ToInt();
        manager.MaxCompetitor = room_info["join_number"].ToInt();
        // A can_friend_watch value of exactly 1 turns CanTalkOnScreen on; any other value turns it
        // off.
        manager.CanTalkOnScreen = (room_info["can_friend_watch"].ToInt() == 1) ? true : false;
        var member_info_list = dataJson["member_info_list"];
        // InitCompetition runs only when a member list exists, after CurCompetitor is set to that
        // list's length.
        if (member_info_list != null)
        {
            manager.CurCompetitor = member_info_list.Count;
            manager.InitCompetition(manager.MaxCompetitor, manager.CompetitionType, manager.CompetitionRule, manager.CanTalkOnScreen);
        }

        for (int index = 0; member_info_list != null && index < member_info_list.Count; ++index)
        {
            var member_info = member_info_list[index];
            int viewer_id = member_info["viewer_id"].ToInt();
            string user_name = member_info["user_name"].ToString();
            int degree_id = member_info["degree_id"].ToInt();
            int rank = member_info["rank"].ToInt();
            int order = member_info["state"].ToInt();
            // A null country_code becomes an empty string.
            string country_code = (member_info["country_code"] == null) ? "" : member_info["country_code"].ToString();
            // Server positions are zero-based and become one-based here: position 0 becomes 1.
            int position = member_info["position"].ToInt() + 1;
            int emblem_id = member_info["emblem_id"].ToInt();
            int battle_point = member_info["battle_point"].ToInt();
            // For rank 3 with battle_point 620, RankInfoList[1].accumulate_point 500 and
            // RankInfoList[2].necessary_point 200, rank_point is 120 and need_points is 80. Rank 1
            // or lower uses 0 as the base, and rank must be at least 1 because RankInfoList[rank -
            // 1] is read.
            int rank_necessary_point = (rank <= 1) ? 0 : Wizard.Data.Load.data.RankInfoList[rank - 2].accumulate_point;
            int rank_point = battle_point - rank_necessary_point;
            int need_points = UnityEngine.Mathf.Max(0, Wizard.Data.Load.data.RankInfoList[rank - 1].necessary_point - rank_point);
            // The member's state minus one is passed as the competitor's order.
            OCFastCompetitor competitor = new OCFastCompetitor(viewer_id, user_name, degree_id, rank, order - 1, country_code, position, emblem_id, battle_point, rank_point, need_points, 0, 0);
            manager.AddCompetitor(competitor.SeatID, competitor);
        }


        return resultCode;
    }

    private void Log(string msg)
    {
    }

    public class OCFastCompetitionRecieveInviteTaskParam : Wizard.BaseParam
    {
        public int owner_id;
        public int room_id;
    }
}
