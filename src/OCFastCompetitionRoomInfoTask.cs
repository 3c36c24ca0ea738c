/// <summary>
/// Fetches one room's details and, on a result code of 1, replaces
/// OCFastCompetitionRoomDetail.CurRoomDetail with them. When the response carries a comment_list,
/// the comments go to OCFastCompetitionManager.AddDanmakuFromJson in a UIManager coroutine, with
/// IsCompetior passed along. OCBattleDanmakuSocketManager polls this task with IsCompetior set and
/// mode Update.
/// </summary>
public class OCFastCompetitionRoomInfoTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionRoomInfo;
    /// <summary>
    /// Passed unchanged to AddDanmakuFromJson, so it must be set before the response is parsed.
    /// </summary>
    public bool IsCompetior;

    public OCFastCompetitionRoomInfoTask()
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

    /// <summary>The is_first_time sent: a repeated poll of the room, or a member coming into it.</summary>
    public enum RoomInfoMode
    {
        Update = 0,
        Member = 1,
    }

    /// <summary>
    /// Without a second argument, the request sends RoomInfoMode.Update.
    /// </summary>
    public void SetParameter(int roomID, int is_first_time = (int)RoomInfoMode.Update)
    {
        var param = new OCFastCompetitionRoomInfoTaskParam();
        param.room_id = roomID;
        param.is_first_time = is_first_time;
        Params = param;
    }

    protected override int Parse()
    {
        int resultCode = base.Parse();
        if (resultCode != 1)
        {
            return resultCode;
        }
        OCFastCompetitionRoomDetail.CurRoomDetail = OCFastCompetitionRoomDetail.ParseFromJson(this.ResponseData["data"]["room_info"]);
        // The comment list is optional; without it, only the room detail changes.
        if (this.ResponseData["data"].Keys.Contains("comment_list"))
        {
            Wizard.ToolboxGame.UIManager.StartCoroutine(OCFastCompetitionManager.GetInstance().AddDanmakuFromJson(this.ResponseData["data"]["comment_list"], this.IsCompetior));
        }
        return resultCode;
    }

    private void Log(string msg)
    {
    }

    public class OCFastCompetitionRoomInfoTaskParam : Wizard.BaseParam
    {
        public int room_id;
        public int is_first_time;
    }
}
