/*
 * Reports a share mission to the server and applies any reward it returns. SetParameter sends an
 * empty parameter object. Parse hands a reward_list found in the data node to PlayerStaticData
 * first and then fires Data.ShareTaskCallbackEvent, so listeners run after the owned goods counts
 * are updated.
 */
using Cute;
using LitJson;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using cn = ConvertNumber;

namespace Wizard
{
    public class NtShareMissionTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.NtShareMissionTask;

        public void SetParameter(string[] parmArray)
        {
            NtShareMissionTaskParam param = new NtShareMissionTaskParam();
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
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());

            int rv = base.Parse();

            JsonData jsonData = ResponseData["data"];
            Log("NgShareMissionTask Callback");
            // The reward step is skipped when data is null or has no reward_list key, and the base
            // result is returned in either case.
            if (jsonData != null && jsonData.Keys.Contains("reward_list"))
            {
                Log("NgShareMissionTask Callback22222");
                PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(jsonData["reward_list"]);
                Data.ShareTaskCallbackEvent.Call();
            }

            return rv;
        }

        private void Log(string msg)
        {
        }

        public class NtShareMissionTaskParam : BaseParam
        {
            
        }
    }
}
