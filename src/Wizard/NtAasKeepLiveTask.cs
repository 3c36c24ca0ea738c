/*
 * Reports online time and applies the server's reply to the shared NtAasManager state. The caller
 * sets online_time through SetParameter. On success, Parse makes sure the manager holds an
 * NtAasInfo, fills it from the response data and copies its wait_interval into the ping component,
 * when one exists.
 */
using Cute;
using NtAas;
using LitJson;

namespace Wizard
{
    //定期的にAASに対して通信しているかを示すタスク(オンライン時間をAASに通知）
    public class NtAasKeepLiveTask : Wizard.BaseTask
    {
        Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.NtAasKeepLive;

        public class NtAasKeepLiveTaskParam : Wizard.BaseParam
        {
            /// <summary>
            /// Sent exactly as passed to SetParameter; no unit conversion happens in this class.
            /// </summary>
            public int online_time;
        }

        public void SetParameter(int time)
        {
            var param = new NtAasKeepLiveTaskParam();
            param.online_time = time;
            this.Params = param;
        }

        public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

        // レスポンスパース処理
        // 成功時は1(Cute.CuteNetworkDefine.ParseResult.Success)
        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Cute.CuteNetworkDefine.ParseResult.Success)
                return result;

            NtAasInfo info = NtAasManager.GetInstance().AASInfo;
            if (info == null)
            {
                // The new info is attached to the manager before it is filled, so the manager and
                // this method share one object.
                info = new NtAasInfo();
                NtAasManager.GetInstance().AASInfo = info;
            }
            info.UpdateInfoFromJson( ResponseData["data"]);
            // Without a ping component the interval is still stored in info, but nothing else
            // picks it up here.
            if (NtAasManager.GetInstance().pingComponent != null)
            {
                NtAasManager.GetInstance().pingComponent.Ping_Interval = info.wait_interval;
            }

            return result;
        }

        private void Log(string msg)
        {
        }
    }
}
