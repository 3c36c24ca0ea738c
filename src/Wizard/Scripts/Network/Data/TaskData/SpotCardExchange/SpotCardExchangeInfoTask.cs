/*
 * Request task for spot card exchange data. On success, Parse stores the player's spot point count
 * globally and builds a per-clan list of exchangeable cards grouped under pack ids. It then reads
 * the id of the card set that cycles out soon and wraps the prerelease limits in
 * PrereleaseExchangeInfo.
 */
using LitJson;
using System.Collections.Generic;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Data.TaskData.SpotCardExchange
{
	/// <summary>
	/// スポットカード交換情報取得
	/// </summary>
	public class SpotCardExchangeInfoTask : BaseTask
	{
		public Dictionary<CardBasePrm.ClanType, List<SpotCardExchangeInfo>> ExchangeableSpotCardListInClassDict { get; private set; }

		/// <summary>
		/// 次期出典のパックid
		/// </summary>
		public int NextCycleOutPackId { get; private set; }

		/// <summary>
		/// プレリリース情報
		/// </summary>
		public PrereleaseExchangeInfo PrereleaseInfo { get; private set; }

		#region 

		/// <summary>
		/// プレリリース情報
		/// </summary>
		public class PrereleaseExchangeInfo
		{
			/// <summary>
			/// プレリリースの期間中かどうか
			/// </summary>
			public bool IsPrerelease { get; private set; }

			/// <summary>
			/// 交換できるプレリリースカードの上限
			/// </summary>
			private int _exchangeablePrereleaseCardLimit;

			/// <summary>
			/// 交換済みのプレリリースカードの枚数
			/// </summary>
			private int _exchangedPrereleaseCardCount;

			public PrereleaseExchangeInfo(LitJson.JsonData jsonData)
			{
				IsPrerelease = jsonData["is_pre_release"].ToBoolean();
				_exchangeablePrereleaseCardLimit = jsonData["pre_release_spot_card_exchange_limit"].ToInt();
				_exchangedPrereleaseCardCount = jsonData["pre_release_spot_card_exchange_count"].ToInt();
			}

			/// <summary>
			/// 残りプレリリースカード交換可能な枚数
			/// </summary>
			public int RemainingExchangeableCount
			{
				get
				{
					// While in prerelease, the remaining count is the limit minus the number
					// exchanged; for example, a limit of 10 with 3 exchanged gives 7. Outside
					// prerelease it is 0 whatever the stored numbers are.
					if (IsPrerelease)
					{
						return _exchangeablePrereleaseCardLimit - _exchangedPrereleaseCardCount;
					}
					else
					{
						return 0;
					}
				}
			}
		}
		#endregion
		public SpotCardExchangeInfoTask()
		{
			// タスクの識別
			type = ApiType.Type.SpotCardInfo;
		}

		protected override int Parse()
		{
			// 親の処理を呼び出してレスポンスデータを作成
			int ret = base.Parse();

			// 以下はレスポンスデータのパースです
			if (ret != Result.SUCCESS)
			{
				return ret;
			}

			JsonData data = this.ResponseData["data"];

			PlayerStaticData.UserSpotCardPointCount = data["spot_point"].ToInt();

			ExchangeableSpotCardListInClassDict = new Dictionary<CardBasePrm.ClanType, List<SpotCardExchangeInfo>>();

			// Every ClanType from ALL up to, but not including, NUM gets a list, read from
			// exchangeable_card_list at the clan's integer value.
			for (CardBasePrm.ClanType clanType = CardBasePrm.ClanType.ALL; clanType < CardBasePrm.ClanType.NUM; clanType++)
			{
				ExchangeableSpotCardListInClassDict[clanType] = new List<SpotCardExchangeInfo>();

				JsonData spotCardDataInClassAll = data["exchangeable_card_list"][(int)clanType];

				List<string> keyList = new List<string>(spotCardDataInClassAll.Keys);

				for (int i = 0; i < keyList.Count; i++)
				{
					JsonData spotCardDataInCycleOutPack = spotCardDataInClassAll[keyList[i]];

					for (int j = 0; j < spotCardDataInCycleOutPack.Count; j++)
					{
						// Each property name is a pack id and its value is an array of cards;
						// int.Parse throws a FormatException if a name is not an integer.
						SpotCardExchangeInfo tempInfo = new SpotCardExchangeInfo(spotCardDataInCycleOutPack[j], int.Parse(keyList[i]));

						ExchangeableSpotCardListInClassDict[clanType].Add(tempInfo);
					}
				}
			}

			int tempId;
			// TryParse on the value's text form leaves tempId at 0 when that text is not an
			// integer, and NextCycleOutPackId is then 0.
			int.TryParse(data["soon_cycle_out_card_set_id"].ToString(), out tempId);
			NextCycleOutPackId = tempId;
			PrereleaseInfo = new PrereleaseExchangeInfo(data["pre_relase_info"]);
			return ret;
		}
	}
}
