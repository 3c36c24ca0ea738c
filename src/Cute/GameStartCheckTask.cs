/*
 * Sends the game-start check request and stores what the response says in static members that the
 * rest of the program reads. SetParameter builds the post body from URL-scheme campaign data and
 * two device checks, and Url supplies the endpoint. Once the base parse returns 1, Parse resets
 * and refills the social-transfer flags, may replace Certification.ViewerId, and copies the
 * agreement states and ids into Wizard.PlayerStaticData and Wizard.AcceptAgreementTask. Because
 * all results are static, each new instance and each successful parse replaces what earlier checks
 * left.
 */
using System.Collections.Generic;
using LitJson;

namespace Cute
{
    public class GameStartCheckTask : NetworkTask
    {
        /// <summary>
        /// True only when the response has an empty transition_account_data list and a tutorial
        /// step of 100. It is reset to false on every successful parse.
        /// </summary>
        public static bool IsSocialAccountDataTransNotSetAndTutorialClear;
        public static bool IsTutorialClear;
        /// <summary>
        /// Lists the account types the server reports as linked for data transfer. The constructor
        /// replaces this list with a new one, and Parse clears and refills it, so read the field
        /// itself rather than a reference saved earlier.
        /// </summary>
        public static List<CuteNetworkDefine.ACCOUNT_TYPE> IsSocialAccountDataTransSet = new List<CuteNetworkDefine.ACCOUNT_TYPE>();
        public static bool IsSetTransitionPassword;
        public static int _tosId;
        public static int _privacyPolicyId;

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GameStartCheck;

        public override string Url
        {
            get
            {
                // The server base URL followed by the path registered for GameStartCheck in
                // ApiUrlList.
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        public GameStartCheckTask()
        {
            // Clears the boot network's done flag each time a new check is created. This step is
            // skipped when there is no BootNetwork.
            if (Toolbox.BootNetwork != null)
            {
                Toolbox.BootNetwork.IsDoneGameStartCheck = false;
            }
            IsSocialAccountDataTransSet = new List<CuteNetworkDefine.ACCOUNT_TYPE>();
        }

        public void SetParameter()
        {
            CheckParams checkParams = new CheckParams();
            // Campaign fields are sent only when AppType is nonzero. Otherwise they keep their
            // defaults of 0 and empty strings.
            if (URLScheme.AppType != 0)
            {
                checkParams.campaign_data = URLScheme.CampaignData;
                checkParams.app_type = URLScheme.AppType;
            }
            checkParams.campaign_sign = Toolbox.DeviceManager.getSignature();
            // The low bit of campaign_user carries the root check and the rest of the value is
            // random. Range(0, 100000) gives 0 to 99999, so a draw of 37 becomes 74 on a normal
            // device and 75 on a rooted one, and the result never exceeds 199999.
            int randomValue = UnityEngine.Random.Range(0, 100000);
            if (Toolbox.DeviceManager.isRootUser())
            {
                checkParams.campaign_user = 2 * randomValue + 1;
            }
            else
            {
                checkParams.campaign_user = 2 * randomValue;
            }
            Params = checkParams;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            // Any result other than 1 is returned unchanged and leaves all static state from the
            // previous check untouched.
            if (result != 1)
            {
                return result;
            }

            // These flags are reset before reading so that values from an earlier check cannot
            // remain when keys are absent.
            IsSocialAccountDataTransNotSetAndTutorialClear = false;
            IsSocialAccountDataTransSet.Clear();
            IsSetTransitionPassword = false;

            if (ResponseData["data"].Keys.Contains("transition_account_data"))
            {
                JsonData transitionAccounts = ResponseData["data"]["transition_account_data"];
                for (int i = 0; i < transitionAccounts.Count; i++)
                {
                    int socialAccountType = transitionAccounts[i]["social_account_type"].ToInt();
                    // Server codes map to account types: 1 is Google Play, 2 is Game Center, 3 is
                    // Facebook and 6 is Apple ID. Any other code is skipped.
                    if (socialAccountType == 1)
                    {
                        IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY);
                    }
                    else if (socialAccountType == 2)
                    {
                        IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER);
                    }
                    else if (socialAccountType == 3)
                    {
                        IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK);
                    }
                    else if (socialAccountType == 6)
                    {
                        IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID);
                    }
                }
                // A step of 100 marks a finished tutorial. This method sets IsTutorialClear but
                // never clears it, and it reads the step only when transition_account_data is
                // present.
                if (ResponseData["data"]["now_tutorial_step"].ToInt() == 100)
                {
                    IsTutorialClear = true;
                }
                if (transitionAccounts.Count == 0 && ResponseData["data"]["now_tutorial_step"].ToInt() == 100)
                {
                    IsSocialAccountDataTransNotSetAndTutorialClear = true;
                }
            }

            // When this key is present, the server-supplied id replaces the viewer id held by
            // Certification.
            if (ResponseData["data"].Keys.Contains("rewrite_viewer_id"))
            {
                Certification.ViewerId = ResponseData["data"]["rewrite_viewer_id"].ToInt();
            }

            if (ResponseData["data"].Keys.Contains("is_set_transition_password"))
            {
                IsSetTransitionPassword = ResponseData["data"]["is_set_transition_password"].ToBoolean();
            }

            ParseAgreementData(ResponseData);
            return result;
        }

        /// <summary>
        /// Unlike the keys read above, these six are read without Contains checks, so the response
        /// must carry all of them. The integer states are cast straight to AgreementState with no
        /// range check.
        /// </summary>
        private void ParseAgreementData(JsonData responseData)
        {
            Wizard.PlayerStaticData._tosAgreementState = (Wizard.PlayerStaticData.AgreementState)responseData["data"]["tos_state"].ToInt();
            Wizard.PlayerStaticData._privacyPolicyAgreementState = (Wizard.PlayerStaticData.AgreementState)responseData["data"]["policy_state"].ToInt();
            Wizard.PlayerStaticData.KorAuthorityAgreementState = (Wizard.PlayerStaticData.AgreementState)responseData["data"]["kor_authority_state"].ToInt();
            Wizard.AcceptAgreementTask._tosId = responseData["data"]["tos_id"].ToInt();
            Wizard.AcceptAgreementTask._privacyPolicyId = responseData["data"]["policy_id"].ToInt();
            Wizard.AcceptAgreementTask.KorAuthorityId = responseData["data"]["kor_authority_id"].ToInt();
        }

        /// <summary>
        /// Post body for the check. campaign_data and campaign_sign default to empty strings.
        /// </summary>
        private class CheckParams : PostParams
        {
            public int app_type;
            public int campaign_user;
            public string campaign_data = "";
            public string campaign_sign = "";
        }
    }
}
