/*
 * Fetches which sleeves can be exchanged for glowing versions and their costs, picking the
 * endpoint by type. On success, Parse rebuilds Wizard.Data.MyPage.data.glowSleeveInfos in response
 * order.
 */
using Wizard.Template.Data;
using System;
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtGlowSleeveListTask : Wizard.BaseTask
	{
		public NtGlowSleeveListTask() 
			: base()
		{
			this.type = ApiType.Type.GlowSleeveList;
		}

		// レスポンスパース処理
		// 成功時は1(Cute.CuteNetworkDefine.ParseResult.Success)
		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			// The old list is discarded only on success. An empty data array leaves an empty list.
			Wizard.Data.MyPage.data.glowSleeveInfos = new List<NtGlowSleeveInfo>();
			JsonData ja = ResponseData["data"];

			for (int i = 0; i < ja.Count; i++)
			{
				NtGlowSleeveInfo info = new NtGlowSleeveInfo();
				info.sleeve_id = ja[i]["sleeve_id"].ToLong();
				info.glow_sleeve_id = ja[i]["glow_sleeve_id"].ToLong();
				info.cost = ja[i]["cost"].ToInt();
				Wizard.Data.MyPage.data.glowSleeveInfos.Add(info);
			}

			return result;
		}
	}
}
