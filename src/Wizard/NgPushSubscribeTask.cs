/*
 * Sends a push registration ID together with the permission flag. SetParam fills both fields
 * before the request goes out. Nothing from the response is stored beyond the base handling.
 */
using Cute;

namespace Wizard
{
    //プッシュ設定を送信するタスク(プッシュ通知の登録IDをアプリケーションサーバーに通知)
    public class NgPushSubscribeTask:Cute.NetworkTask
    {
        // Url
        Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.Subscribe;
        public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

        public NgPushSubscribeTask():base()
        {
            // Registers the same result code 98301 as NgPushPushOpenTask does, so both push calls
            // share that setting.
            this.AddSkipCuteCheckResultCode(98301);
        }
        public class SubscribeParam : Wizard.BaseParam
        {
            /// <summary>
            /// Stored and sent exactly as the caller passed it to SetParam.
            /// </summary>
            public string regid;
            public int allow_push;  //プッシュ通知を許可するかどうか(1: 許可する。0: 許可しない。)
        }
        public void SetParam(string _regid, int _allowPush)
        {
            SubscribeParam param = new SubscribeParam();
            param.regid = _regid;
            param.allow_push = _allowPush;
            this.Params = param;
        }
    }
}
