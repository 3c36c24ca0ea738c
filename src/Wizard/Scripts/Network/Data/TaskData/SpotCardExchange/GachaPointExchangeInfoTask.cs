/*
 * Request task that sends a parent gacha id and, on success, groups the returned gacha point
 * rewards by clan. Parse walks every ClanType from ALL up to, but not including, NUM, and reads
 * gacha_point_rewards at the clan's integer value. The response array must therefore be ordered by
 * that enum.
 */
using LitJson;
using System.Collections.Generic;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Data.TaskData.SpotCardExchange
{
	/// <summary>
	/// ガチャポイント交換情報取得
	/// </summary>
	public class GachaPointExchangeInfoTask : BaseTask
	{
		public Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>> ExchangeableRewardListInClassDict { get; private set; }

		public class GachaPointExchangeInfoTaskParam : BaseParam
		{
			/// <summary>
			/// ガチャのマスタデータのid
			/// </summary>
			public int parent_gacha_id;
		}

		public GachaPointExchangeInfoTask()
		{
			// タスクの識別
			type = ApiType.Type.GachaPointInfo;
		}

		public void SetParameter(int parentGachaId)
		{
			// 初期化（リクエスト）パラメータの作成
			GachaPointExchangeInfoTaskParam param = new GachaPointExchangeInfoTaskParam();

			param.parent_gacha_id = parentGachaId;

			//　通信データに添付するパラメータを登録
			base.Params = param;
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

			ExchangeableRewardListInClassDict = new Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>>();

			for (CardBasePrm.ClanType clanType = CardBasePrm.ClanType.ALL; clanType < CardBasePrm.ClanType.NUM; clanType++)
			{
				ExchangeableRewardListInClassDict[clanType] = new List<GachaPointExchangeInfo>();

				JsonData gachaPointDataInClassAll = data["gacha_point_rewards"][(int)clanType];

				// An empty entry still leaves an empty list in the dictionary, so after a
				// successful parse every clan in the range has a key.
				if (gachaPointDataInClassAll.Count == 0)
				{
					continue;
				}

				List<string> keyList = new List<string>(gachaPointDataInClassAll.Keys);

				for (int i = 0; i < keyList.Count; i++)
				{
					string key = keyList[i];

					// Each property name of the clan's object is passed to GachaPointExchangeInfo
					// together with its value and the clan.
					GachaPointExchangeInfo tempInfo = new GachaPointExchangeInfo(gachaPointDataInClassAll[key], key, clanType);

					ExchangeableRewardListInClassDict[clanType].Add(tempInfo);
				}
			}

			return ret;
		}
	}

}
