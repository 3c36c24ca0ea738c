/*
 * Requests a location token and stores it in the ZenvalorLocationMgr instance. SetParameter sends
 * an empty NtPhoneQueryBindingParam. After base.Parse returns 1, Parse passes the data node's
 * string form to SetToken.
 */
using Cute;
using LitJson;
using Location;
using UnityEngine;
using cn = ConvertNumber;

namespace Wizard
{
    public class ZenvalorLocationTokenTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.LocationTokenTask;

        public void SetParameter(string[] parmArray)
        {
            NtPhoneQueryBindingParam param = new NtPhoneQueryBindingParam();

            Params = param;
        }

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        protected override int Parse()
        {
            // The log line is built only when both data_headers and data are present, before
            // base.Parse runs.
            if (ResponseData.Keys.Contains("data_headers") && ResponseData.Keys.Contains("data"))
            {
                Log("ZenvalorLocationTokenTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
            }

            int rv = base.Parse();
            if (rv != 1)
            {
                return rv;
            }

            // SetToken is reached only on success and only when a data key exists; otherwise it is
            // not called.
            if (ResponseData.Keys.Contains("data"))
            {
                ZenvalorLocationMgr.GetInstance().SetToken(ResponseData["data"].ToString());
            }

            return rv;
        }

        private void Log(string msg)
        {
        }

        public class NtPhoneQueryBindingParam : BaseParam
        {
        }
    }
}
