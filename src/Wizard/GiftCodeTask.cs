/*
 * Posts a gift code to the gift code endpoint and returns the base parse result unchanged. No
 * reward data is read from the reply here, so the caller acts on the result code.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
	public class GiftCodeTask : NetworkTask
	{
		private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.GiftCode;

		public class GiftCodeTaskParam : BaseParam
		{
			public string code;
		}

		public void SetParameter(string inCode)
		{
			GiftCodeTaskParam param = new GiftCodeTaskParam ();
			param.code = inCode;
			Params = param;
		}

		public override string Url
		{
			get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
		}

		protected override int Parse()
		{
			int result_code = base.Parse();
			return result_code;
		}
	}
}
