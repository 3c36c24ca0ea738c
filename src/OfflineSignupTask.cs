/*
 * Sends an offline sign-up request carrying offline_id, phone number, SMS code, name and address.
 * The constructor lists three result codes for which the base check is skipped. Parse reports a
 * server message through OfflineRaceData.SignUpTaskBackMsg.
 */
using Wizard;

public class OfflineSignupTask : BaseTask
{
    #region parameter
    public class OfflineSignupTaskParam : BaseParam
    {
        public int offline_id;
        public string mobile_number;
        public string sms_code;
        public string name;
        public string address;
    }
    #endregion

    #region public

    public OfflineSignupTask()
        : base()
    {
        this.type = ApiType.Type.OfflineSignup;
        // チェックを無視するエラーコードをセット
        this.AddSkipCuteCheckResultCode(99704);
        this.AddSkipCuteCheckResultCode(99705);
        this.AddSkipCuteCheckResultCode(98402);
    }

    public void SetParameter(int offline_id, string mobile_number, string sms_code, string name, string address)
    {
        OfflineSignupTaskParam offline_signup_task = new OfflineSignupTaskParam();
        offline_signup_task.offline_id = offline_id;
        offline_signup_task.mobile_number = mobile_number;
        offline_signup_task.sms_code = sms_code;
        offline_signup_task.name = name;
        offline_signup_task.address = address;
        this.Params = offline_signup_task;
    }

    #endregion

    #region override

    protected override int Parse()
    {
        int result = base.Parse();
        // The message is cleared on every parse, so text from an earlier attempt never lingers.
        Data.ArenaData.OfflineRaceData.SignUpTaskBackMsg = "";

        switch (result)
        {
            case AppDefine.CuteApiResutlCodeSuccess:
            // These two skipped codes, like success, leave the message empty; the caller tells
            // them apart only by the returned code.
            case 99704:
            case 99705:
            {
                break;
            }
            // Only this code fills the message, from data.err_msg; any code not listed in the
            // switch also leaves it empty.
            case 98402:
            {
                Data.ArenaData.OfflineRaceData.SignUpTaskBackMsg = ResponseData["data"]
                                                                ["err_msg"].ToString();
                break;
            }
        }
        return result;
    }

    #endregion
}
