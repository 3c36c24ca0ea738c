/*
 * Registers this device with the server by sending device and app details, and stores the
 * identifiers that come back. Parse reads the header result code and returns early on failure. On
 * success it compares the returned udid with the local one before saving the viewer id and short
 * udid, clears the session id, and also saves the viewer id to the keychain and to PlayerPrefs.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
    /// <summary>アプリ起動 </summary>
    public class SignUpTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.SignUp;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }


        /// <summary>機種名、端末種別、OSバージョン、アプリバージョン、リソースバージョン、キャリアー情報  </summary>
        public void SetParameter()
        {
            LoginPostParams param = new LoginPostParams();
            param.device_name = Toolbox.DeviceManager.GetModelName();
            // The device type value is sent in its string form.
            param.client_type = Toolbox.DeviceManager.GetDeviceType().ToString();
            param.os_version = Toolbox.DeviceManager.GetOsVersion();
            param.app_version = Toolbox.DeviceManager.GetAppVersionName();
            param.resource_version = "00000000";
            param.carrier = Toolbox.DeviceManager.GetCarrier();

            Params = param;
        }

        protected override int Parse()
        {
            JsonData headerData = ResponseData["data_headers"];

            // Read straight from the header rather than through base.Parse.
            resultCode = headerData["result_code"].ToInt();
            if (resultCode != (int)CuteNetworkDefine.ApiResultCode.OK)
            {
                return resultCode;
            }

            int viewerId = headerData["viewer_id"].ToInt();
            int shortUdid = headerData["short_udid"].ToInt();
            string udid = headerData["udid"].ToString();

            // On a mismatch it logs an error and returns, leaving every Certification value
            // unchanged.
            if (Certification.Udid != udid)
            {
                Debug.LogError("udid一致しません。不正のアクセスです。");
                return resultCode;
            }

            Certification.ViewerId = viewerId;
            Certification.ShortUdid = shortUdid;
            // Cleared so no session from before the sign-up stays in use.
            Certification.SessionId = "";

            // キーチェーンにキーを保持しているか
            if (string.IsNullOrEmpty(Certification.GetKeyChainViewerId()))
            {
                // キーチェーン未設定なら設定をする
                // ユーザーIDを格納。
                Certification.SetKeyChainViewerId(Certification.ViewerId.ToString());
            }

            // # ID PlayerPrefにも格納しておく
            PlayerPrefs.SetString("tracking_number", Certification.ViewerId.ToString());

            // The keychain is written only when empty, but PlayerPrefs under tracking_number is
            // overwritten on every successful sign-up.
            return resultCode;
        }

        //パラメータ
        private class LoginPostParams : PostParams
        {
            public string device_name = ""; //機種名 
            public string client_type = ""; //0：ブラウザ、1=IOS,2=Android
            public string os_version = ""; //OSバージョン 4.0など
            public string app_version = ""; //アプリバージョン
            public string resource_version = ""; //リソースバージョン
            public string carrier = ""; //docomo,softbank,au
        }
    }
}
