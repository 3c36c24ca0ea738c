/*
 * Fetches which emblems can be exchanged for glowing versions and at what cost. Unlike the
 * URL-based tasks, it picks its endpoint by setting type in the constructor. Parse replaces
 * Wizard.Data.MyPage.data.glowEmblemInfos with one entry per response item, in response order.
 */
using Wizard.Template.Data;
using System;
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtGlowEmblemListTask : Wizard.BaseTask
	{
		public NtGlowEmblemListTask()
			: base()
		{
			this.type = ApiType.Type.GlowEmblemList;
		}

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			// The list is replaced only after a successful base parse, so a failed request keeps
			// the old list.
			Wizard.Data.MyPage.data.glowEmblemInfos = new List<NtGlowEmblemInfo>();
			JsonData ja = ResponseData["data"];

			for (int i = 0; i < ja.Count; i++)
			{
				NtGlowEmblemInfo info = new NtGlowEmblemInfo();
				info.emblem_id = ja[i]["emblem_id"].ToLong();
				info.glow_emblem_id = ja[i]["glow_emblem_id"].ToLong();
				info.cost = ja[i]["cost"].ToInt();
				Wizard.Data.MyPage.data.glowEmblemInfos.Add(info);
			}

			return result;
		}
	}
}
