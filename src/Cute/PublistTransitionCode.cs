/*
 * Requests a transition code from the server, sending a password as the only parameter. The
 * response is handled only by the base class.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
	/// <summary>引継ぎ発行情報獲得 </summary>
    public class PublistTransitionCode : NetworkTask
	{
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GetTransitionCode;

        public override string Url
		{
			get
			{
				return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
			}
		}

		public void SetParameter(string password )
		{
            // The parameter class is named Email, but the only value it carries is the password.
            Email param = new Email ();
			param.password = password;
            Params = param;
		}

        protected override int Parse()
        {
            // Returns the base result code without reading any data.
            return base.Parse ();
        }

        /// <summary>パスワードパラメータ </summary>
        public class  Email : PostParams
        {
            public string password { get; set; }
        }
    }
}
