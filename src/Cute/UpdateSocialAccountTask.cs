/*
 * Links or unlinks a social account for the current user, with one request builder for general
 * accounts and one for Apple ID tokens. On success, Parse may switch the viewer id to a chained
 * account, stores the achieved info, applies rewards outside the title scene, and updates
 * GameStartCheckTask's set of account types by the connect type the server returns. Connecting
 * removes the account type from that set and disconnecting adds it back. Any other connect type,
 * or an account type outside the four checked, leaves the set unchanged.
 */
using LitJson;
using System.Collections.Generic;

namespace Cute
{
    /// <summary>SNSアカウント連携API</summary>
    public class UpdateSocialAccountTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.AccountMigration;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>アチーブ済みのEXトレジャーとシリアルダウンロードの紹介文</summary>
        public AchievedInfo AchievedInfo { get; private set; }

        /// <summary>連携タイプ、SNS ID、SNSタイプ </summary>
        public void SetParameter(int type, string socialAccountId, int socialAccountType , string AuthenticationToken= "")
        {
            SocialAccountParams param = new SocialAccountParams();
            param.connect_type = type;
            param.social_account_id = socialAccountId;
            param.social_account_type = socialAccountType;
            // Both builders send this device's unique identifier.
            param.device_id = Toolbox.DeviceManager.GetDeviceUniqueIdentifier();
			param.authentication_token = AuthenticationToken;

            Params = param;
        }

        public void SetParameterAppleId(int type, string tokenId)
        {
            SocialAccountParams param = new SocialAccountParams();
            param.connect_type = type;
            param.sns_token = tokenId;
            // Sets a fixed account type and sends the token as sns_token. social_account_id and
            // authentication_token stay empty.
            param.social_account_type = (int)CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID;
            param.device_id = Toolbox.DeviceManager.GetDeviceUniqueIdentifier();

            Params = param;
        }

        protected override int Parse()
        {
            int resultCode = base.Parse();
            if (resultCode != (int)CuteNetworkDefine.ApiResultCode.OK)
            {
                return resultCode;
            }
            JsonData data = ResponseData["data"];

            //別のＩＤでSNS連携した場合
            if (string.IsNullOrEmpty(data["chained_viewer_id"].ToString()) == false)
            {
                Certification.ViewerId = data["chained_viewer_id"].ToInt();
            }

            // Built from every successful response, replacing any earlier value.
            AchievedInfo = new AchievedInfo(data["achieved_info"]);

            // On the title scene the reward list is not applied to the held goods counts.
            if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title)
            {
                Wizard.PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            }

            // 起動時チェック機能、ODRデータ引継ぎフラグの切り替え
            if (ResponseData["data"]["connect_type"].ToInt() == (int)ConnectType.Connect)
            {
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
                {
                    // For example, connecting Google Play removes GOOGLE_PLAY from the set, and a
                    // later disconnect adds it back.
                    GameStartCheckTask.IsSocialAccountDataTransSet.Remove(CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Remove(CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Remove(CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Remove(CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID);
                }
            }
            else if (ResponseData["data"]["connect_type"].ToInt() == (int)ConnectType.Disconnect)
            {
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.GOOGLE_PLAY);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.GAME_CENTER);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.FACEBOOK);
                }
                if (ResponseData["data"]["social_account_type"].ToInt() == (int)CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID)
                {
                    GameStartCheckTask.IsSocialAccountDataTransSet.Add(CuteNetworkDefine.ACCOUNT_TYPE.APPLE_ID);
                }
            }

            // The result code is returned only after all of the state updates above have run.
            return resultCode;
        }

        //パラメータ
        private class SocialAccountParams : PostParams
        {
            /// <summary>
            /// Holds the type passed to either SetParameter method.
            /// </summary>
            public int connect_type;
            public int social_account_type;
            public string social_account_id = "";
            public string device_id = "";
            public string sns_token = "";
			public string authentication_token = "";
        }
    }
}
