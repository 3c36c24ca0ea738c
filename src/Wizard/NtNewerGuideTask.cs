/*
 * Loads the newcomer guide missions with their required and current counts into
 * Wizard.Data.MyPage.data.newerGuideInfos. The list is rebuilt on each successful reply and then
 * sorted by mission ID.
 */
using System.Linq;
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtNewerGuideTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.NtNewerGuide;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			Wizard.Data.MyPage.data.newerGuideInfos = new List<NtNewerGuideInfo>();
			JsonData ja = ResponseData["data"];

			for (int i = 0; i < ja.Count; i++)
			{
				NtNewerGuideInfo newerGuideInfo = new NtNewerGuideInfo();
				newerGuideInfo.mission_id = ja[i]["mission_id"].ToInt();
				newerGuideInfo.require_number = ja[i]["require_number"].ToInt();
				newerGuideInfo.total_count = ja[i]["total_count"].ToInt();
				Wizard.Data.MyPage.data.newerGuideInfos.Add(newerGuideInfo);
			}

			// OrderBy is stable, so entries with the same mission_id keep their response order.
			// For example, IDs [5, 2, 5] become [2, 5, 5].
			Wizard.Data.MyPage.data.newerGuideInfos = Wizard.Data.MyPage.data.newerGuideInfos.OrderBy(info => info.mission_id).ToList();

			return result;
		}
	}
}
