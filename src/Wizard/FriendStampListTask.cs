/*
 * Loads the list of stamp item IDs available in friend chat. On success, Parse always resets
 * Wizard.Data.Load.data._emotionList first. A null or empty data array therefore leaves an empty
 * list, not the previous one.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	public class FriendStampListTask : Cute.NetworkTask
	{
		Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.FriendStampList;

		public override string Url { get { return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), Cute.CuteNetworkDefine.ApiUrlList[apiType]); } }

		protected override int Parse()
		{
			var result = base.Parse();
			if (result != Cute.CuteNetworkDefine.ParseResult.Success)
				return result;

			Wizard.Data.Load.data._emotionList = new List<int>();
			JsonData jsonData = ResponseData["data"];

			if(jsonData != null && jsonData.Count > 0)
			{
				for (int index = 0; index < jsonData.Count; index++)
				{
					int item_id = jsonData[index].ToInt();
					// Duplicates are dropped and first-seen order is kept. For example, [3, 5, 3,
					// 7] becomes [3, 5, 7].
					if (!Wizard.Data.Load.data._emotionList.Contains(item_id))
					{
						Wizard.Data.Load.data._emotionList.Add(item_id);
					}
				}
			}
			
			return result;
		}
	}
}
