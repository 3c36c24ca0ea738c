/*
 * Looks up game data by a viewer id and a transfer password, then stores a summary for display.
 * SetParameter fills a TransitionCodeParams body. Parse then fills ChainedPlayDatas with the
 * linked account's viewer id, password, name and ranks, and fills the Now properties from now_name
 * and now_rank, with ranks shown through Wizard.Data.SystemText. Each constructor call replaces
 * ChainedPlayDatas with a new object, so a reference taken before a new task is built stops
 * receiving updates.
 */
using LitJson;

namespace Cute
{
    public class GetGameDataByTransitionCode : NetworkTask
    {
        public static ChainedPlayData ChainedPlayDatas { get; private set; }
        public static string NowUserName { get; private set; }
        public static string NowUserRankRotation { get; private set; }
        public static string NowUserRankUnlimited { get; private set; }

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GetGameDataByTransitionCode;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        public GetGameDataByTransitionCode()
        {
            ChainedPlayDatas = new ChainedPlayData();
        }

        public void SetParameter(string input_viewer_id, string password)
        {
            TransitionCodeParams transitionCodeParams = new TransitionCodeParams();
            transitionCodeParams.input_viewer_id = input_viewer_id;
            transitionCodeParams.password = password;
            Params = transitionCodeParams;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            // Fields are reset before reading: ChainedViewerId and Password to empty strings, the
            // rest to " - ". As a result, anything absent from the response never shows values
            // from an earlier lookup.
            ChainedPlayDatas.ChainedViewerId = "";
            ChainedPlayDatas.Password = "";
            ChainedPlayDatas.UserName = " - ";
            ChainedPlayDatas.UserRankRotation = " - ";
            ChainedPlayDatas.UserRankUnlimited = " - ";
            NowUserName = " - ";
            NowUserRankRotation = " - ";
            NowUserRankUnlimited = " - ";

            JsonData data = ResponseData["data"];
            if (data.Count > 0)
            {
                if (data.Keys.Contains("chained_viewer_id") && data["chained_viewer_id"] != null && data["chained_viewer_id"].ToString() != "")
                {
                    ChainedPlayDatas.ChainedViewerId = data["chained_viewer_id"].ToString();
                }
                // The password follows the same rule as the other optional fields: it is copied
                // only when present, not null and not empty, and it is stored as the response
                // gives it.
                if (data.Keys.Contains("password") && data["password"] != null && data["password"].ToString() != "")
                {
                    ChainedPlayDatas.Password = data["password"].ToString();
                }
                if (data.Keys.Contains("name") && data["name"] != null && data["name"].ToString() != "")
                {
                    ChainedPlayDatas.UserName = data["name"].ToString();
                }

                // Rank keys "1" and "2" work as in GetGameDataBySocialAccountTask, and a missing
                // key leaves the " - " placeholder.
                string rotationKey = "1";
                string unlimitedKey = "2";
                Wizard.SystemText systemText = Wizard.Data.SystemText;

                if (data.Keys.Contains("rank") && data["rank"] != null)
                {
                    JsonData rank = data["rank"];
                    if (rank.Keys.Contains(rotationKey))
                    {
                        ChainedPlayDatas.UserRankRotation = systemText.Get(rank[rotationKey].ToString());
                    }
                    if (rank.Keys.Contains(unlimitedKey))
                    {
                        ChainedPlayDatas.UserRankUnlimited = systemText.Get(rank[unlimitedKey].ToString());
                    }
                }

                // These keys have no presence checks, so any non-empty data object must include
                // now_name and now_rank with both rank keys.
                NowUserName = data["now_name"].ToString();
                JsonData nowRank = data["now_rank"];
                NowUserRankRotation = systemText.Get(nowRank[rotationKey].ToString());
                NowUserRankUnlimited = systemText.Get(nowRank[unlimitedKey].ToString());
            }
            return result;
        }

        public class ChainedPlayData
        {
            public string ChainedViewerId { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
            public string UserRankRotation { get; set; }
            public string UserRankUnlimited { get; set; }
        }
    }

    /// <summary>
    /// Post body for the transition lookup. It is declared at namespace level as internal, so any
    /// class in the assembly can use it.
    /// </summary>
    internal class TransitionCodeParams : PostParams
    {
        public string input_viewer_id = "";
        public string password = "";
    }
}
