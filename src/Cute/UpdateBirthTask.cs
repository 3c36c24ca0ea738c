/*
 * Sends a birth date string and, on success, records the server time from the response header
 * together with the local time elapsed since startup.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
	/// <summary>誕生日設定</summary>
    public class UpdateBirthTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.BirthUpdate;

        public override string Url
        {
            get
            {
                return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
            }
        }

        /// <summary>生年月日</summary>
        public void SetParameter(string birth)
        {
            UpdateBirthPostParams param = new UpdateBirthPostParams ();
            param.birth = birth;

            // The birth value is sent exactly as given, with no format check here.
            Params = param;
        }

		protected override int Parse()
		{
			int resultCode = base.Parse ();
			if(resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK  )
			{
				return resultCode;
			}

			//設定できる現在時間保持
			Wizard.CreateItemList.BirthDayUpdateServerTime = ResponseData ["data_headers"]["servertime"].ToInt ();
			// The two values describe the same instant. If servertime is 1000 at realtime 12.5,
			// then at realtime 72.5 sixty seconds have passed since that server time.
			Wizard.CreateItemList.BirthDayUpdateRealTime = Time.realtimeSinceStartup;

			return resultCode;
		}

        private class UpdateBirthPostParams : PostParams
        {
            public string birth = ""; //生年月日 
        }
    }
}
