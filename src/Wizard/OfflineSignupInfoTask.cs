/*
 * Fetches offline signup information for one offline id. SetParameter puts the id in the request
 * parameters, and a successful Parse replaces Data.ArenaData.OfflineRaceData with an
 * ArenaOfflineRaceData built from the data node.
 */
using UnityEngine;
using Cute;
using LitJson;

namespace Wizard {
    public class OfflineSignupInfoTask : NetworkTask {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.OfflineSignupInfo;

        public override string Url {
            get {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        public void SetParameter(string offline_id) {
            OfflineSignupInfoTaskParam param = new OfflineSignupInfoTaskParam();
            param.offline_id = offline_id;
            Params = param;
        }

        protected override int Parse() {
            int rv = base.Parse();
            // Any result other than 1 returns early and leaves the previous OfflineRaceData as it
            // was.
            if (rv != 1) {
                return rv;
            }

            JsonData data = ResponseData["data"];

            Data.ArenaData.OfflineRaceData = new ArenaOfflineRaceData(ResponseData["data"]);

            return rv;
        }

        public class OfflineSignupInfoTaskParam : BaseParam {
            public string offline_id;
        }
    }
}
