namespace BrivoRix.Unity3d
{
    public partial class SdkU3d
    {
        /// <summary>
        /// The code the SDK's login callback carries.
        /// </summary>
        public enum NtLoginResultCode
        {
            SUCCEED = 0,
            CANCEL = 1,
            WRONG_PASSWD = 2,
            NET_UNAVAILABLE = 3,
            SDK_SERV_ERR = 4,
            NET_TIME_OUT = 5,
            SDK_NOT_INIT = 6,
            NEED_RELOGIN = 7,
        }
    }
}
