/*
 * Asks the server which game data is tied to a social account and stores a summary for display.
 * One of the two parameter methods fills the post body: the account-id path for general account
 * types, or the token path for Apple ID. Parse then fills the shared ChainedPlayData with the
 * linked account's viewer id, name and ranks, and fills the Now properties from now_name and
 * now_rank. Rank values are shown through Wizard.Data.SystemText instead of as raw values.
 */
using LitJson;

namespace Cute
{
    public class GetGameDataBySocialAccountTask : NetworkTask
    {
        /// <summary>
        /// A single instance that every task shares and that each successful parse updates in
        /// place, so a reference held by a caller sees the latest values.
        /// </summary>
        public static readonly ChainPlayData ChainedPlayData = new ChainPlayData();

        public static string NowUserName { get; private set; }
        public static string NowUserRankRotation { get; private set; }
        public static string NowUserRankUnlimited { get; private set; }

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GetGameDataBySocialAccount;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// authentication_token defaults to an empty string, and sns_token stays empty on this
        /// path.
        /// </summary>
        public void SetParameter(string socialAccountId, string socialAccountType, string AuthenticationToken = "")
        {
            SocialAccountParams socialAccountParams = new SocialAccountParams();
            socialAccountParams.social_account_id = socialAccountId;
            socialAccountParams.social_account_type = socialAccountType;
            socialAccountParams.device_id = Toolbox.DeviceManager.GetDeviceUniqueIdentifier();
            socialAccountParams.authentication_token = AuthenticationToken;
            Params = socialAccountParams;
        }

        /// <summary>
        /// Apple ID requests send the token as sns_token with type "6", which matches the Apple ID
        /// code read in GameStartCheckTask. social_account_id and authentication_token stay empty.
        /// </summary>
        public void SetParameterAppleId(string tokenId)
        {
            SocialAccountParams socialAccountParams = new SocialAccountParams();
            socialAccountParams.sns_token = tokenId;
            socialAccountParams.social_account_type = "6";
            socialAccountParams.device_id = Toolbox.DeviceManager.GetDeviceUniqueIdentifier();
            Params = socialAccountParams;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            // Every field is first reset to the placeholder " - ", or to an empty string for the
            // viewer id. This way, optional keys missing from the response show the placeholder
            // instead of data from a previous lookup.
            ChainedPlayData.ChainedViewerId = "";
            ChainedPlayData.UserName = " - ";
            ChainedPlayData.UserRankRotation = " - ";
            ChainedPlayData.UserRankUnlimited = " - ";
            NowUserName = " - ";
            NowUserRankRotation = " - ";
            NowUserRankUnlimited = " - ";

            JsonData data = ResponseData["data"];
            if (data.Count > 0)
            {
                // Optional fields are copied only when the key exists, is not null and is not an
                // empty string.
                if (data.Keys.Contains("chained_viewer_id") && data["chained_viewer_id"] != null && data["chained_viewer_id"].ToString() != "")
                {
                    ChainedPlayData.ChainedViewerId = data["chained_viewer_id"].ToString();
                }
                if (data.Keys.Contains("name") && data["name"] != null && data["name"].ToString() != "")
                {
                    ChainedPlayData.UserName = data["name"].ToString();
                }

                // Rank entries are keyed by the strings "1" and "2", and each value is passed
                // through SystemText.Get. If rank holds only key "1", only the rotation text is
                // replaced and the unlimited text stays " - ".
                string rotationKey = "1";
                string unlimitedKey = "2";
                Wizard.SystemText systemText = Wizard.Data.SystemText;

                if (data.Keys.Contains("rank") && data["rank"] != null)
                {
                    JsonData rank = data["rank"];
                    if (rank.Keys.Contains(rotationKey))
                    {
                        ChainedPlayData.UserRankRotation = systemText.Get(rank[rotationKey].ToString());
                    }
                    if (rank.Keys.Contains(unlimitedKey))
                    {
                        ChainedPlayData.UserRankUnlimited = systemText.Get(rank[unlimitedKey].ToString());
                    }
                }

                // now_name and now_rank, including both rank keys, are read without presence
                // checks, so any non-empty data object must carry them.
                NowUserName = data["now_name"].ToString();
                JsonData nowRank = data["now_rank"];
                NowUserRankRotation = systemText.Get(nowRank[rotationKey].ToString());
                NowUserRankUnlimited = systemText.Get(nowRank[unlimitedKey].ToString());
            }
            return result;
        }

        /// <summary>
        /// Post body shared by both parameter methods. Any field a method does not set is sent as
        /// an empty string.
        /// </summary>
        private class SocialAccountParams : PostParams
        {
            public string social_account_id = "";
            public string social_account_type = "";
            public string device_id = "";
            public string sns_token = "";
            public string authentication_token = "";
        }

        public class ChainPlayData
        {
            public string ChainedViewerId { get; set; }
            public string UserName { get; set; }
            public string UserRankRotation { get; set; }
            public string UserRankUnlimited { get; set; }
        }
    }
}
