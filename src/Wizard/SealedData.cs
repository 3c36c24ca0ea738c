using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Wizard
{
	/// <summary>A sealed card: the card it is, and whether it is a phantom card.</summary>
	public class SealedCardInfo
	{
		public int SealedCardId { get; private set; }
		public int OriginalCardId { get; private set; }
		public bool IsPhantom { get; private set; }
		public int Number { get; private set; }

		public SealedCardInfo(int originalCardId, bool isPhantom, int number)
		{
			OriginalCardId = originalCardId;
			IsPhantom = isPhantom;
			Number = number;
			SealedCardId = SealedData.ConvertToSealedCardId(originalCardId, isPhantom);
		}
	}

	/// <summary>
	/// The player's sealed run, as the sealed tasks read it: the entry, the class chosen, the cards
	/// the packs of the run drew and the supplies given, the sealed cards owned and the deck built
	/// of them, the battle results, the retirement and the rewards at the end.
	/// A sealed card has its own id: SEALED_CARD_ID_OFFSET over the card's, negative for a
	/// phantom card, so that the same card drawn and given as a phantom stay apart.
	/// </summary>
	public class SealedData
	{
		public const int SEALED_CARD_ID_OFFSET = 1000000000;

		private readonly Dictionary<int, SealedCardInfo> _sealedCards = new Dictionary<int, SealedCardInfo>();

		public bool IsJoin { get; private set; }
		public bool? IsRetired { get; private set; }
		/// <summary>The cards a sealed deck holds, once the entry has said.</summary>
		public int? DeckCardNumMax { get; private set; }
		public int SelectedClassId { get; private set; }
		public List<CardPack> GachaCardList { get; private set; }
		public List<ReceivedReward> GachaSupplyList { get; private set; }
		public DeckData DeckData { get; private set; }
		public bool IsDeckCompleted { get; private set; }
		public int WinCount { get; private set; }
		public int LoseCount { get; private set; }
		public List<int> RewardCardCandidates { get; private set; }
		public List<ReceivedReward> RewardList { get; private set; }

		/// <summary>Each sealed card owned, once a copy, in the lists' order.</summary>
		public List<int> SortedOwnSealedCardList
		{
			get
			{
				List<int> ids = _sealedCards.Values.SelectMany(card => Enumerable.Repeat(card.SealedCardId, card.Number)).ToList();
				return ids.OrderBy(id => CardMaster.GetInstance().GetCardParameterFromId(GetSealedCardInfo(id).OriginalCardId).Cost).ThenBy(id => id).ToList();
			}
		}

		public SealedData()
		{
			RewardCardCandidates = new List<int>();
			RewardList = new List<ReceivedReward>();
			DeckData = new DeckData(Format.Sealed);
		}

		public static int ConvertToSealedCardId(int cardId, bool isPhantom = false)
		{
			int sealedId = SEALED_CARD_ID_OFFSET + cardId;
			return isPhantom ? -sealedId : sealedId;
		}

		/// <summary>The sealed card of the id, from those owned, else read from the id itself.</summary>
		public SealedCardInfo GetSealedCardInfo(int sealedCardId)
		{
			SealedCardInfo info;
			if (_sealedCards.TryGetValue(sealedCardId, out info))
			{
				return info;
			}
			return new SealedCardInfo(System.Math.Abs(sealedCardId) - SEALED_CARD_ID_OFFSET, sealedCardId < 0, 0);
		}

		/// <summary>is_join, is_retire and deck_card_num_max of the entry.</summary>
		public void SetEntryInfo(JsonData data)
		{
			IsJoin = data.GetValueOrDefault<bool>("is_join", false);
			IsRetired = data.GetValueOrDefault<bool>("is_retire", false);
			JsonData max;
			if (data.TryGetValue("deck_card_num_max", out max) && max != null)
			{
				DeckCardNumMax = max.ToInt();
			}
		}

		public void SetClassInfo(JsonData data)
		{
			SelectedClassId = data.GetValueOrDefault<int>("class_id", 0);
		}

		public void SetSelectedClassId(int classId)
		{
			SelectedClassId = classId;
		}

		/// <summary>The cards the run's packs drew (gacha_card_list of card_id and rarity).</summary>
		public void SetGachaCardInfo(JsonData data)
		{
			JsonData list;
			if (!data.TryGetValue("gacha_card_list", out list) || list == null)
			{
				GachaCardList = null;
				return;
			}
			GachaCardList = new List<CardPack>();
			for (int i = 0; i < list.Count; i++)
			{
				CardPack card = new CardPack();
				card.card_id = list[i]["card_id"].ToInt();
				card.base_card_id = list[i].GetValueOrDefault<int>("base_card_id", card.card_id);
				card.rarity = list[i].GetValueOrDefault<int>("rarity", 0);
				GachaCardList.Add(card);
			}
		}

		/// <summary>The supplies given with the packs (supply_list of rewards).</summary>
		public void SetGachaSupplyInfo(JsonData data)
		{
			GachaSupplyList = ReadRewards(data, "supply_list");
		}

		/// <summary>The cards drawn and the supplies, once shown: dropped, so that they show once.</summary>
		public void ClearGachaInfo()
		{
			GachaCardList = null;
			GachaSupplyList = null;
		}

		/// <summary>
		/// The sealed cards owned (sealed_card_list of card_id, number and is_phantom); with
		/// isSetDeck the deck (deck_card_list of sealed card ids) is read too.
		/// </summary>
		public void SetSealedCardInfo(JsonData data, bool isSetDeck)
		{
			JsonData list;
			if (data.TryGetValue("sealed_card_list", out list) && list != null)
			{
				_sealedCards.Clear();
				for (int i = 0; i < list.Count; i++)
				{
					SealedCardInfo card = new SealedCardInfo(list[i]["card_id"].ToInt(), list[i].GetValueOrDefault<bool>("is_phantom", false), list[i].GetValueOrDefault<int>("number", 1));
					_sealedCards[card.SealedCardId] = card;
				}
				SetSealedCardMaster();
			}
			JsonData deck;
			if (isSetDeck && data.TryGetValue("deck_card_list", out deck) && deck != null)
			{
				List<int> cardIds = new List<int>();
				for (int i = 0; i < deck.Count; i++)
				{
					cardIds.Add(deck[i].ToInt());
				}
				DeckData = new DeckData(Format.Sealed);
				DeckData.SetDeckClassID(SelectedClassId);
				DeckData.SetCardIdList(cardIds, false);
			}
		}

		/// <summary>The sealed card master: the default cards and the sealed cards owned under their sealed ids.</summary>
		private void SetSealedCardMaster()
		{
			CardMaster master = CardMaster.GetInstance();
			List<CardParameter> copies = new List<CardParameter>();
			foreach (SealedCardInfo card in _sealedCards.Values)
			{
				CardParameter parameter = master.GetCardParameterFromId(card.OriginalCardId);
				if (parameter != null)
				{
					copies.Add(parameter.CopyAs(card.SealedCardId, card.IsPhantom));
				}
			}
			CardMaster.SetInstance(CardMaster.CardMasterId.Sealed, new CardMaster(master, copies));
		}

		/// <summary>The copies of the sealed card owned.</summary>
		public int GetOwnSealedCardNum(int sealedCardId)
		{
			SealedCardInfo info;
			return _sealedCards.TryGetValue(sealedCardId, out info) ? info.Number : 0;
		}

		public void SetDeckCompleted(JsonData data)
		{
			IsDeckCompleted = data.GetValueOrDefault<bool>("is_deck_completed", false);
		}

		public void SetBattleResultInfo(JsonData data)
		{
			WinCount = data.GetValueOrDefault<int>("win_count", 0);
			LoseCount = data.GetValueOrDefault<int>("lose_count", 0);
		}

		public void SetRetired(bool isRetired)
		{
			IsRetired = isRetired;
		}

		/// <summary>The cards one of which the end of the run offers (reward_card_candidate_list).</summary>
		public void SetRewardCardCandidates(JsonData data)
		{
			RewardCardCandidates = new List<int>();
			JsonData list;
			if (data.TryGetValue("reward_card_candidate_list", out list) && list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					RewardCardCandidates.Add(list[i].ToInt());
				}
			}
		}

		/// <summary>The rewards the run gave (rewards).</summary>
		public void SetRewardInfo(JsonData data)
		{
			RewardList = ReadRewards(data, "rewards") ?? new List<ReceivedReward>();
		}

		/// <summary>The goods held after the request, as new totals (reward_list).</summary>
		public void UpdateHaveUserGoodsNum(JsonData data)
		{
			JsonData list;
			if (data.TryGetValue("reward_list", out list))
			{
				PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(list);
			}
		}

		private static List<ReceivedReward> ReadRewards(JsonData data, string key)
		{
			JsonData list;
			if (!data.TryGetValue(key, out list) || list == null || !list.IsArray)
			{
				return null;
			}
			List<ReceivedReward> rewards = new List<ReceivedReward>();
			for (int i = 0; i < list.Count; i++)
			{
				rewards.Add(new ReceivedReward(list[i]));
			}
			return rewards;
		}
	}
}
