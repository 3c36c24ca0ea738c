using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The arenas of the player's home page: take two, the colosseum, the offline race and
	/// sealed, each with its entry costs and the player's state.
	/// </summary>
	public class ArenaData
	{
		/// <summary>How an entry is paid (the server's consume_item_type).</summary>
		public enum eARENA_PAY
		{
			None = 0,
			Crystal = 1,
			Rupy = 2,
			Ticket = 3,
			Free = 4,
			CaiQuan = 5,
		}

		public ArenaTwoPickData TwoPickData { get; private set; }

		public ArenaColosseum ColosseumData { get; private set; }

		/// <summary>Set by the offline race's sign-up info.</summary>
		public ArenaOfflineRaceData OfflineRaceData { get; set; }

		/// <summary>The player's sealed run, kept by the sealed tasks.</summary>
		public SealedData SealedData { get; private set; }

		public SealedMyPageResponseData SealedMyPageResponseData { get; private set; }

		/// <summary>From the arena info of the home page: two_pick, and the colosseum's costs.</summary>
		public ArenaData(JsonData data)
		{
			TwoPickData = new ArenaTwoPickData(data["two_pick"]);
			ColosseumData = new ArenaColosseum();
			if (data.Keys.Contains("colosseum"))
			{
				JsonData colosseum = data["colosseum"];
				ColosseumData.isJoin = colosseum["is_join"].ToBoolean();
				ColosseumData.crystalCost = colosseum["cost"].ToInt();
				ColosseumData.rupyCost = colosseum["rupy_cost"].ToInt();
				ColosseumData.ticketCost = colosseum["ticket_cost"].ToInt();
			}
			SealedData = new SealedData();
			SealedMyPageResponseData = new SealedMyPageResponseData();
		}

		/// <summary>Starts the sealed run over empty, dropping what the last one kept.</summary>
		public void ResetSealedData()
		{
			SealedData = new SealedData();
		}

		/// <summary>Reads the sealed part of a home page (or recovery) answer, when it has one.</summary>
		public void SetSealedMyPageResponseData(JsonData data)
		{
			if (data.Keys.Contains("sealed_info"))
			{
				SealedMyPageResponseData = new SealedMyPageResponseData(data["sealed_info"]);
			}
		}
	}

	/// <summary>
	/// The sealed arena on the home page: whether it is open, its entry, the card packs it
	/// opens and the page of its rates.
	/// </summary>
	public class SealedMyPageResponseData
	{
		public bool IsReleased { get; private set; }
		public SealedEntryData EntryData { get; private set; }
		public List<string> CardPackIdList { get; private set; }
		public string sealed_rate_url { get; private set; }

		public SealedMyPageResponseData()
		{
			CardPackIdList = new List<string>();
			sealed_rate_url = string.Empty;
		}

		/// <summary>From is_released, the entry (is_join and the costs), card_pack_id_list and sealed_rate_url.</summary>
		public SealedMyPageResponseData(JsonData data) : this()
		{
			IsReleased = data["is_released"].ToBoolean();
			EntryData = new SealedEntryData(data);
			if (data.Keys.Contains("card_pack_id_list"))
			{
				JsonData packs = data["card_pack_id_list"];
				for (int i = 0; i < packs.Count; i++)
				{
					CardPackIdList.Add(packs[i].ToString());
				}
			}
			if (data.Keys.Contains("sealed_rate_url"))
			{
				sealed_rate_url = data["sealed_rate_url"].ToString();
			}
		}
	}
}
