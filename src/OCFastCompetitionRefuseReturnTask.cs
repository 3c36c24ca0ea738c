/// <summary>
/// Wizard.BaseTask for the refuse-return API. It sets no parameters, and its Parse returns the base
/// result code unchanged without touching any game state.
/// </summary>
public class OCFastCompetitionRefuseReturnTask : Wizard.BaseTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.OCFastCompetitionRefuseReturn;

    public OCFastCompetitionRefuseReturnTask()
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

    protected override int Parse()
    {
        int resultCode = base.Parse();

        return resultCode;
    }

    private void Log(string msg)
    {
    }
}
