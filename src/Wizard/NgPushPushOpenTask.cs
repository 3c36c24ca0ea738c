/*
 * Sends the player's push notification permission to the application server. SetParam must be
 * called before sending to fill allow_push.
 */
using Cute;

namespace Wizard
{
    //プッシュ設定を送信するタスク
    public class NgPushPushOpenTask:Cute.NetworkTask
    {
        // Url
        Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.PushOpen;
        public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

        public NgPushPushOpenTask():base()
        {
            // Result code 98301 is registered through AddSkipCuteCheckResultCode as soon as the
            // task is built. NgPushSubscribeTask registers the same code.
            this.AddSkipCuteCheckResultCode(98301);
        }
        public class PushOpenParam : Wizard.BaseParam
        {
            public int allow_push;  //プッシュ通知を許可するかどうか(1: 許可する。0: 許可しない。)
        }
        public void SetParam(int _allowPush)
        {
            PushOpenParam param = new PushOpenParam();
            param.allow_push = _allowPush;
            // Each call builds a fresh parameter object, so earlier values are discarded.
            this.Params = param;
        }
    }
}
