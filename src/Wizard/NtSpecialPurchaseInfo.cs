/*
 * Builds a view model from a purchase response: the current purchase count, a remaining-time
 * object, and the reward tiers, each with its rewards, label text and received flag. TotalCount
 * ends as the highest tier threshold seen.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

namespace Wizard
{
	public class NtSpecialPurchaseInfo
	{
		//購入数表示
		public int CurrentCount { get; private set; }

		//制限時間表示
		public RemainTime RemainTime { get; private set; }

		//買い切り報酬一覧
		public List<PurchaseRewardInfo> RewardsList { get; private set; }

		/// <summary>
		/// Largest purchase_count among the reward tiers, or 0 when the list is empty. For tiers at
		/// 1, 3 and 5 it ends at 5.
		/// </summary>
		public int TotalCount { get; private set; }

		public NtSpecialPurchaseInfo(JsonData json, double serverTime)
		{
			CurrentCount = json["purchase_count"].ToInt();
			TotalCount = 0;

			// The end time comes from the Prerelease singleton, not from the JSON.
			RemainTime = new RemainTime(Prerelease.Instance.EndTime.ToString(), serverTime);

			RewardsList = new List<PurchaseRewardInfo>();
			JsonData listJson = json["purchase_reward_list"];
			for (int j = 0; j < listJson.Count; j++)
			{
				JsonData j1 = listJson[j];

				var r = new PurchaseRewardInfo();
				var rewardList = j1["reward_list"];

				for(int j1j = 0; j1j < rewardList.Count; j1j++)
				{
					var gift = new ShopCommonRewardInfo();
					gift.Type = rewardList[j1j]["reward_type"].ToInt();
					gift.UserGoodsId = rewardList[j1j]["reward_detail_id"].ToLong();
					gift.Num = rewardList[j1j]["reward_number"].ToInt();
					r.RewardInfoList.Add(gift);
				}

				var purchaseCount = j1["purchase_count"].ToInt();
				r.PurchaseNthText = Data.SystemText.Get("Shop_0182", purchaseCount.ToString());
				r.IsGet = j1["is_received"].ToBoolean();
			
				RewardsList.Add(r);

				if(TotalCount < purchaseCount)
				{
					TotalCount = purchaseCount;
				}
			}
		}
	}
}
