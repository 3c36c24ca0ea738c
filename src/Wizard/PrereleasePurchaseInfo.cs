/*
 * Parses a prerelease purchase response into purchase counts, point totals, ticket-and-rupy open
 * counts, a remaining-time object and reward tiers. The derived properties compare each limit with
 * its current count to give how many more purchases are left.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;

namespace Wizard
{
	public class PrereleasePurchaseInfo
	{
		//購入数表示
		public int CurrentCount { get; private set; }
		public int LimitCount { get; private set; }

		// プレリリース限定ポイント数
		public int PreReleasePointCurent { get; private set; }
		public int PreReleasePointLimit { get; private set; }

		public int TicketRupyCountCurrent { get; private set; }
		public int TicketRupyCountLimit { get; private set; }
		/// <summary>
		/// Gives the smaller of the two headrooms: with LimitCount 10, CurrentCount 4,
		/// TicketRupyCountLimit 5 and TicketRupyCountCurrent 3 it returns min(6, 2) = 2.
		/// </summary>
		public int TicketRupyCountRemain
		{
			get
			{
				int limit1 = LimitCount - CurrentCount;
				int limit2 = TicketRupyCountLimit - TicketRupyCountCurrent;

				return Mathf.Min(limit1, limit2);
			}
		}

		//制限時間表示
		public RemainTime RemainTime { get; private set; }

		//買い切り報酬一覧
		public List<PurchaseRewardInfo> RewardsList { get; private set; }

		public bool IsCountLimitedPrerelease
		{
			get
			{
				// A limit of 0 is read as no purchase limit.
				return LimitCount != 0;
			}
		}

		public PrereleasePurchaseInfo(JsonData json, double serverTime)
		{
			CurrentCount = json["purchase_count"].ToInt();
			LimitCount = json["purchase_limit_count"].ToInt();
			PreReleasePointCurent = json["pre_release_point"].ToInt();
			PreReleasePointLimit = json["pre_release_point_limit"].ToInt();
			TicketRupyCountCurrent = json["open_count_by_ticket_and_rupy"].ToInt();
			TicketRupyCountLimit = json["open_count_limit_by_ticket_and_rupy"].ToInt();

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
				// Tiers are parsed as in the special purchase info, but labelled with a different
				// system text key and with no running total.
				r.PurchaseNthText = Data.SystemText.Get("Shop_0205", purchaseCount.ToString());
				r.IsGet = j1["is_received"].ToBoolean();
			
				RewardsList.Add(r);
			}
		}

		public int GetAbleBuyPackNum()
		{
			// Only the purchase headroom; unlike TicketRupyCountRemain, the ticket-and-rupy limit
			// is not considered.
			return LimitCount - CurrentCount;
		}
	}
}
