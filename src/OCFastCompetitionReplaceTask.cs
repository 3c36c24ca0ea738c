/// <summary>
/// Sends a request to swap two competitors' seats. On a result code of 1, it applies the same swap
/// in OCFastCompetitionManager.
/// </summary>
public class OCFastCompetitionReplaceTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionReplace;

    public OCFastCompetitionReplaceTask()
        : base()
    {
    }

    /// <summary>
    /// Seats are one-based here and sent as zero-based positions: seat 3 is sent as position 2.
    /// </summary>
    public void SetParameter(int viewid1, int seatid1, int viewid2, int seatid2)
    {
        var param = new OCFastCompetitionReplaceTaskParam();
        param.viewer_id1 = viewid1;
        param.position1 = seatid1 - 1;
        param.viewer_id2 = viewid2;
        param.position2 = seatid2 - 1;
        Params = param;

    }

    public override string Url
    {
        get
        {
            return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[this.apiType]);
        }
    }

    protected override int Parse()
    {
        int resultCode = base.Parse();
        if (resultCode != 1)
        {
            return resultCode;
        }
        var manager = OCFastCompetitionManager.GetInstance();
        // Both competitors are looked up by the viewer ids kept in Params, so SetParameter must
        // run before the request.
        var next = manager.GetCompetitor((Params as OCFastCompetitionReplaceTaskParam).viewer_id2);
        var cur = manager.GetCompetitor((Params as OCFastCompetitionReplaceTaskParam).viewer_id1);
        // temp keeps next's old seat, which becomes cur's. With viewer 1 at seat 2 and viewer 2 at
        // seat 5, viewer 2 ends at seat 2 and viewer 1 at seat 5, and each is re-added under its
        // new seat.
        int temp = next.SeatID;
        next.SeatID = cur.SeatID;
        cur.SeatID = temp;
        manager.AddCompetitor(next.SeatID, next);
        manager.AddCompetitor(temp, cur);
        return resultCode;
    }

    private void Log(string msg)
    {
    }
    public class OCFastCompetitionReplaceTaskParam : Wizard.BaseParam
    {
        public int viewer_id1;
        public int position1;
        public int viewer_id2;
        public int position2;
    }
}
