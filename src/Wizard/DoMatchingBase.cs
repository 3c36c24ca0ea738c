using LitJson;

namespace Wizard
{
    /// <summary>
    /// A do_matching request of any battle kind: sends the deck and whether the server should make
    /// a new matching room, and keeps the answer (matching state, battle id, node server) in
    /// Data.DoMatchingDetail.
    /// </summary>
    public class DoMatchingBase : BaseTask
    {
        public class DoMatchingParam : BaseParam
        {
            public int deck_no;
            public int need_init;
            public int log;
        }

        public virtual void SetParameter(int deck_no, int need_init, int log)
        {
            DoMatchingParam param = new DoMatchingParam();
            param.deck_no = deck_no;
            param.need_init = need_init;
            param.log = log;
            Params = param;
        }

        protected override int Parse()
        {
            return base.Parse();
        }

        /// <summary>Stores the answer's matching state and where the battle is to be joined.</summary>
        protected void SettingDoMatchingData()
        {
            if (Data.DoMatchingDetail == null)
            {
                Data.DoMatchingDetail = new DoMatchingData();
            }
            DoMatchingDetail detail = new DoMatchingDetail();
            Data.DoMatchingDetail.data = detail;
            if (!IsResponseDataExist(ResponseData))
            {
                return;
            }
            JsonData data = ResponseData["data"];
            detail.matchingState = ReadInt(data, "matching_state", 0);
            detail.timeoutPeriod = ReadInt(data, "timeout_period", detail.timeoutPeriod);
            detail.retryPeriod = ReadInt(data, "retry_period", detail.retryPeriod);
            detail.charaId = ReadInt(data, "chara_id", detail.charaId);
            detail.finishLoadTask_MatchingState = detail.matchingState;
            if (data.Keys.Contains("battle_id") && data["battle_id"] != null)
            {
                detail.battleId = data["battle_id"].ToString();
            }
            if (data.Keys.Contains("node_server_url") && data["node_server_url"] != null)
            {
                detail.nodeServerUrl = data["node_server_url"].ToString();
            }
        }

        private static int ReadInt(JsonData data, string key, int fallback)
        {
            int result;
            return data.Keys.Contains(key) && data[key] != null && int.TryParse(data[key].ToString(), out result) ? result : fallback;
        }
    }
}
