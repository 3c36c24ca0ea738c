using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
	/// <summary>
	/// Opens card packs: pays for them the way the chosen gacha sells them and keeps the cards
	/// drawn in Data.PackOpen for the opening to show.
	/// </summary>
	public class PackOpenTask : BaseTask
	{
		public class PackOpenTaskParam : BaseParam
		{
			public int pack_id;
			public int gacha_id;
			public int gacha_type;
			public int pack_num;
			public int[] exclude_card_ids;
		}

		/// <summary>The pack being opened.</summary>
		public PackConfig PackConfig { get; private set; }

		public PackOpenTask(bool isTutorial, PackConfig packConfig)
		{
			type = isTutorial ? ApiType.Type.PackOpenTutorial : ApiType.Type.PackOpen;
			PackConfig = packConfig;
		}

		public void SetParameter(int packId, int gachaId, int gachaType, int packNum, int[] excludeCardIds)
		{
			PackOpenTaskParam param = new PackOpenTaskParam();
			param.pack_id = packId;
			param.gacha_id = gachaId;
			param.gacha_type = gachaType;
			param.pack_num = packNum;
			param.exclude_card_ids = excludeCardIds ?? new int[0];
			Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != Result.SUCCESS)
			{
				return result;
			}
			JsonData data = ResponseData["data"];
			PackOpenDetail detail = new PackOpenDetail();
			detail.pack_list = new List<CardPack>();
			detail.reward_list = new List<Reward>();
			JsonData packList = data["pack_list"];
			for (int i = 0; i < packList.Count; i++)
			{
				CardPack card = new CardPack();
				card.card_id = packList[i]["card_id"].ToInt();
				card.base_card_id = packList[i].Keys.Contains("base_card_id") ? packList[i]["base_card_id"].ToInt() : card.card_id;
				card.rarity = packList[i]["rarity"].ToInt();
				card.SleeveId = PackConfig != null ? PackConfig.SleeveId : card.SleeveId;
				detail.pack_list.Add(card);
			}
			Data.PackOpen.data = detail;
			// The price paid and the cards drawn, as the new totals of the goods.
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(data["reward_list"]);
			// the tutorial's pack ends the tutorial: its step as the answer tells it
			Data.Load.data._userTutorial.Update(data);
			return result;
		}
	}
}
