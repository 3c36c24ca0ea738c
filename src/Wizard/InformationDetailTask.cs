/*
 * Sets up the top-page information detail request with an empty parameter object. Parse adds no
 * handling and returns the base result unchanged whether or not it is 1.
 */
using Cute;
using LitJson;
using System;
using UnityEngine;
using Wizard;

namespace Wizard
{
	/// <summary>
	/// トップお知らせ詳細情報取得
	/// </summary>
	public class InformationDetailTask : BaseTask
	{
		public InformationDetailTask()
		{
			type = ApiType.Type.InformationDetail;
		}

		public void SetParameter()
		{
			var param = new InformationDetailTaskParam();
			Params = param;
		}

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != 1) { return result; }
			return result;
		}

		public class InformationDetailTaskParam : BaseParam
		{

		}

	}
}
