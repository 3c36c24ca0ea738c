/*
 * Requests player information for a list of ids and passes the result to the location manager.
 * SetParameter sends the ids as id_list. After base.Parse reports success with 1, Parse gives the
 * data node to UpdatePlayerInfoList on the ZenvalorLocationMgr instance.
 */
using Cute;
using LitJson;
using Location;
using UnityEngine;
using cn = ConvertNumber;

namespace Wizard
{
    public class ZenvalorLocationPlayerInfoTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.LocationPlayerInfoTask;

        public void SetParameter(string[] list)
        {
            ZenvalorLocationPlayerInfoParam param = new ZenvalorLocationPlayerInfoParam();
            param.id_list = list;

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
            // Both keys are checked so that the log line is built only when the headers and the
            // data are both present; this runs before base.Parse.
            if (ResponseData.Keys.Contains("data_headers") && ResponseData.Keys.Contains("data"))
            {
                Log("ZenvalorLocationTokenTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
            }

            int rv = base.Parse();
            if (rv != 1)
            {
                return rv;
            }

            // Without a data key the manager is not called, even though success is still returned.
            if (ResponseData.Keys.Contains("data"))
            {
                ZenvalorLocationMgr.GetInstance().UpdatePlayerInfoList(ResponseData["data"]);
            }

            return rv;
        }

        private void Log(string msg)
        {
        }

        public class ZenvalorLocationPlayerInfoParam : BaseParam
        {
            public string[] id_list;
        }
    }
}
