/// <summary>
/// Submits real-name verification details. On success it sets UnisdkMgr.IsRealNameRegist; on
/// failure it shows the server's message in a dialog.
/// </summary>
public class RealNameVerifyTask : Cute.NetworkTask
{
    private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.RealNameVerify;

    public RealNameVerifyTask()
        : base()
    {
    }

    /// <summary>
    /// parmArray must hold at least five entries in the order realname, mobile region, mobile, id
    /// region, id number; fewer entries throw IndexOutOfRangeException.
    /// </summary>
    public void SetParameter(string[] parmArray)
    {
        var param = new RealNameVerifyTaskParam();
        param.realname = parmArray[0];
        param.mobile_region = parmArray[1];
        param.mobile = parmArray[2];
        param.id_region = parmArray[3];
        param.id_num = parmArray[4];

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

        Log("RealNameVerifyTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
        int resultCode = base.Parse();
        // Any code other than 1 opens a dialog titled with Nt_RealName_003 that shows data.msg at
        // panel depth 6000, and leaves IsRealNameRegist unchanged.
        if (resultCode != 1)
        {
            DialogBase dialog;
            dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_RealName_003"));
            dialog.SetText(this.ResponseData["data"]["msg"].ToString());
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.SetPanelDepth(6000);
            return resultCode;
        }
        // Success only sets the flag to true; nothing here sets it back to false.
        UnisdkMgr.GetInstance().IsRealNameRegist = true;
        return resultCode;
    }

    private void Log(string msg)
    {
    }

    public class RealNameVerifyTaskParam : Wizard.BaseParam
    {
        public string realname = "";
        public string mobile_region = "";
        public string mobile = "";
        public string id_region = "";
        public string id_num = "";

    }
}
