/// <summary>
/// Sends the login channel, app channel and platform strings to the pre-sign-up check API; Parse
/// adds nothing to the base result code.
/// </summary>
public class PreSignUpCheckTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.PreSignUpCheck;

    public PreSignUpCheckTask()
        : base()
    {
    }

    /// <summary>
    /// The fields start as empty strings, and passing null replaces that default with null.
    /// </summary>
    public void SetParameter(string loginChannel, string appChannel, string platform)
    {
        var param = new PreSignUpCheckTaskParam();
        param.login_channel = loginChannel;
        param.app_channel = appChannel;
        param.platform = platform;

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

        return resultCode;
    }
    private void Log(string msg)
    {
    }

    public class PreSignUpCheckTaskParam : Wizard.BaseParam
    {
        public string login_channel = "";
        public string app_channel = "";
        public string platform = "";
    }
}
