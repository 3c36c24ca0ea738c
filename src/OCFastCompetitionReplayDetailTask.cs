/// <summary>
/// Requests replay details for one battle as seen by a given viewer. On a result code of 1, it
/// stores a ReplayDetailInfo built from the response data in Wizard.Data.ReplayBattleInfo. On any
/// other code the previous ReplayBattleInfo stays.
/// </summary>
public class OCFastCompetitionReplayDetailTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionReplayDetail;

    public OCFastCompetitionReplayDetailTask()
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

    /// <summary>
    /// The viewer id is sent as watcher_id, and the battle id is sent as a long.
    /// </summary>
    public void SetParameter(int viewerId, long battleId)
    {
        var param = new OCFastCompetitionReplayDetailTaskParam();
        param.watcher_id = viewerId;
        param.battle_id = battleId;
        Params = param;
    }

    protected override int Parse()
    {
        int resultCode = base.Parse();

        if (resultCode != 1)
        {
            return resultCode;
        }

        Wizard.Data.ReplayBattleInfo = new ReplayDetailInfo(this.ResponseData["data"]);

        return resultCode;
    }

    public class OCFastCompetitionReplayDetailTaskParam : Wizard.BaseParam
    {
        public int watcher_id;
        public long battle_id;
    }
}
