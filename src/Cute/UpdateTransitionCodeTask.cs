/*
 * Moves the account to another viewer by sending a connect type, the viewer id that was entered
 * and a password. On success, Parse replaces Certification.ViewerId with the chained viewer id
 * returned by the server.
 */
using LitJson;
using Wizard;

namespace Cute
{
	/// <summary>引継ぎコード使ってのサーバー引継ぎタスク </summary>
	public class UpdateTransitionCodeTask : NetworkTask
	{
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.TransitionCodeMigration;

        public override string Url
		{
			get
			{
				return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
			}
		}

		/// <summary>引継ぎコード</summary>
		public void SetParameter(int type, string input_viewer_id , string password )
		{
			TransitionCodeParams param = new TransitionCodeParams ();
			param.connect_type = type;
			param.input_viewer_id = input_viewer_id;
			param.password = password;

			// Params must be set before sending, since it is the posted body.
			Params = param;
		}

		protected override int Parse()
		{
			int resultCode = base.Parse ();
			if(resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK  )
			{
				return resultCode;
			}

			// Runs only after an OK result, so a failed transfer keeps the current viewer id.
			Certification.ViewerId = ResponseData["data"]["chained_viewer_id"].ToInt();

			return resultCode;
		}


		private class TransitionCodeParams : PostParams
		{
			public int connect_type;
			/// <summary>
			/// The viewer id is sent as the string that was entered, not as an integer.
			/// </summary>
			public string input_viewer_id = "";
			public string password = "";
		}
	}
}
