/*
 * Fetches a nonce from the server and keeps it in the static Nonce property after a successful
 * parse, where other code can read it.
 */
namespace Cute
{
    public class GetFacebookNonceTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GetFacebookNonce;

        public static string Nonce { get; private set; } = "";

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != 1)
            {
                return result;
            }
            // An empty data object leaves Nonce as it was; its initial value is an empty string.
            if (ResponseData["data"].Count > 0)
            {
                Nonce = ResponseData["data"]["nonce"].ToString();
            }
            return result;
        }
    }
}
