using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard.Sealed.ObjectModel;

namespace Wizard
{
	/// <summary>
	/// The player's sealed run as the sealed tasks read it from the server: the entry, the
	/// classes and the chosen one, the packs opened and the supplies, the cards owned and the
	/// deck, the battles, and the rewards of the end.
	/// </summary>
	public class SealedData
	{
		/// <summary>
		/// Sealed card ids lie above every card id: the offset plus the card id, plus one for a
		/// phantom card (card ids end in 0).
		/// </summary>
		public const int SEALED_CARD_ID_OFFSET = 1000000000;
		private const int PHANTOM_CARD_ID_FLAG = 1;

		private readonly Dictionary<int, SealedCardInfo> _ownCardTable = new Dictionary<int, SealedCardInfo>();

		public bool IsJoin { get; private set; }

		/// <summary>Null until the entry is read.</summary>
		public bool? IsRetired { get; private set; }

		/// <summary>The cards a finished deck has; null until the entry is read.</summary>
		public int? DeckCardNumMax { get; private set; }

		public int SelectedClassId { get; private set; }

		public List<SealedClassInfo> ClassInfoList { get; private set; }

		/// <summary>The cards of the packs just opened; null when none were opened.</summary>
		public List<CardPack> GachaCardList { get; private set; }

		/// <summary>The supplies given with the packs; null when there were none.</summary>
		public List<ReceivedReward> GachaSupplyList { get; private set; }

		/// <summary>Every owned card once per copy, in sealed card ids, by cost and card.</summary>
		public List<int> SortedOwnSealedCardList { get; private set; }

		public DeckData DeckData { get; private set; }

		public bool IsDeckCompleted { get; private set; }

		public int WinCount { get; private set; }

		public int LoseCount { get; private set; }

		/// <summary>The cards one of which is chosen as the run's reward.</summary>
		public List<int> RewardCardCandidateList { get; private set; }

		public List<ReceivedReward> RewardList { get; private set; }

		public SealedData()
		{
			ClassInfoList = new List<SealedClassInfo>();
			SortedOwnSealedCardList = new List<int>();
			DeckData = new DeckData(Format.Sealed);
			RewardCardCandidateList = new List<int>();
			RewardList = new List<ReceivedReward>();
		}

		public static int ConvertToSealedCardId(int cardId, bool isPhantom = false)
		{
			return SEALED_CARD_ID_OFFSET + cardId + (isPhantom ? PHANTOM_CARD_ID_FLAG : 0);
		}

		public static bool IsSealedCardId(int cardId)
		{
			return cardId >= SEALED_CARD_ID_OFFSET;
		}

		/// <summary>The owned card of a sealed card id, or one made from the id when it is not owned.</summary>
		public SealedCardInfo GetSealedCardInfo(int sealedCardId)
		{
			SealedCardInfo info;
			if (_ownCardTable.TryGetValue(sealedCardId, out info))
			{
				return info;
			}
			int cardId = sealedCardId - SEALED_CARD_ID_OFFSET;
			return new SealedCardInfo(cardId / 10 * 10, cardId % 10 == PHANTOM_CARD_ID_FLAG, 0);
		}

		/// <summary>is_join, is_retire, deck_card_num_max and selected_class_id, where the answer has them.</summary>
		public void SetEntryInfo(JsonData data)
		{
			if (Has(data, "is_join"))
			{
				IsJoin = data["is_join"].ToBoolean();
			}
			if (Has(data, "is_retire"))
			{
				IsRetired = data["is_retire"].ToBoolean();
			}
			if (Has(data, "deck_card_num_max"))
			{
				DeckCardNumMax = data["deck_card_num_max"].ToInt();
			}
			if (Has(data, "selected_class_id"))
			{
				SetSelectedClassId(data["selected_class_id"].ToInt());
			}
		}

		/// <summary>The classes offered, each with the cards shown for it (class_info_list).</summary>
		public void SetClassInfo(JsonData data)
		{
			if (!Has(data, "class_info_list"))
			{
				return;
			}
			ClassInfoList = new List<SealedClassInfo>();
			JsonData classList = data["class_info_list"];
			for (int i = 0; i < classList.Count; i++)
			{
				var cards = new List<SealedCardInfo>();
				if (Has(classList[i], "published_card_list"))
				{
					JsonData cardList = classList[i]["published_card_list"];
					for (int j = 0; j < cardList.Count; j++)
					{
						cards.Add(new SealedCardInfo(cardList[j]));
					}
				}
				ClassInfoList.Add(new SealedClassInfo(classList[i]["class_id"].ToInt(), cards));
			}
		}

		public void SetSelectedClassId(int classId)
		{
			SelectedClassId = classId;
			DeckData.SetDeckClassID(classId);
		}

		public void SetGachaCardInfo(JsonData data)
		{
			GachaCardList = null;
			if (!Has(data, "gacha_card_list"))
			{
				return;
			}
			GachaCardList = new List<CardPack>();
			JsonData cardList = data["gacha_card_list"];
			for (int i = 0; i < cardList.Count; i++)
			{
				JsonData card = cardList[i];
				int cardId = card["card_id"].ToInt();
				GachaCardList.Add(new CardPack
				{
					card_id = cardId,
					base_card_id = Has(card, "base_card_id") ? card["base_card_id"].ToInt() : cardId,
					rarity = Has(card, "rarity") ? card["rarity"].ToInt() : 0,
				});
			}
		}

		public void SetGachaSupplyInfo(JsonData data)
		{
			GachaSupplyList = Has(data, "gacha_supply_list") ? ReadRewards(data["gacha_supply_list"]) : null;
		}

		/// <summary>
		/// The owned cards (sealed_card_list) and the deck (deck_card_list, in sealed card ids). With
		/// isReplace a list the answer leaves out is emptied; otherwise it is kept.
		/// </summary>
		public void SetSealedCardInfo(JsonData data, bool isReplace)
		{
			if (Has(data, "sealed_card_list") || isReplace)
			{
				_ownCardTable.Clear();
				if (Has(data, "sealed_card_list"))
				{
					JsonData cardList = data["sealed_card_list"];
					for (int i = 0; i < cardList.Count; i++)
					{
						var info = new SealedCardInfo(cardList[i]);
						_ownCardTable[info.SealedCardId] = info;
					}
				}
				CardMaster master = CardMaster.GetInstance(CardMaster.CardMasterId.Default);
				SortedOwnSealedCardList = _ownCardTable.Values
					.OrderBy(info => { var parameter = master.GetCardParameterFromId(info.OriginalCardId); return parameter != null ? parameter.Cost : 0; })
					.ThenBy(info => info.OriginalCardId)
					.ThenBy(info => info.IsPhantom)
					.SelectMany(info => Enumerable.Repeat(info.SealedCardId, info.Num))
					.ToList();
			}
			if (Has(data, "deck_card_list") || isReplace)
			{
				var deckCards = new List<int>();
				if (Has(data, "deck_card_list"))
				{
					JsonData cardList = data["deck_card_list"];
					for (int i = 0; i < cardList.Count; i++)
					{
						deckCards.Add(cardList[i].ToInt());
					}
				}
				DeckData.SetCardIdList(deckCards);
			}
		}

		public void SetDeckCompleted(JsonData data)
		{
			if (Has(data, "is_deck_completed"))
			{
				IsDeckCompleted = data["is_deck_completed"].ToBoolean();
				DeckData.SetDeckIsComplete(IsDeckCompleted);
			}
		}

		public void SetBattleResultInfo(JsonData data)
		{
			if (Has(data, "win_count"))
			{
				WinCount = data["win_count"].ToInt();
			}
			if (Has(data, "lose_count"))
			{
				LoseCount = data["lose_count"].ToInt();
			}
		}

		public void SetRetired(bool isRetired)
		{
			IsRetired = isRetired;
		}

		public void SetRewardCardCandidates(JsonData data)
		{
			RewardCardCandidateList = new List<int>();
			if (!Has(data, "reward_card_candidate_list"))
			{
				return;
			}
			JsonData cardList = data["reward_card_candidate_list"];
			for (int i = 0; i < cardList.Count; i++)
			{
				RewardCardCandidateList.Add(cardList[i].ToInt());
			}
		}

		public void SetRewardInfo(JsonData data)
		{
			RewardList = Has(data, "reward_list") ? ReadRewards(data["reward_list"]) : new List<ReceivedReward>();
		}

		/// <summary>The player's new totals of the goods the answer touched (have_user_goods_list).</summary>
		public void UpdateHaveUserGoodsNum(JsonData data)
		{
			if (Has(data, "have_user_goods_list"))
			{
				PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(data["have_user_goods_list"]);
			}
		}

		private static List<ReceivedReward> ReadRewards(JsonData rewardList)
		{
			var list = new List<ReceivedReward>();
			for (int i = 0; i < rewardList.Count; i++)
			{
				list.Add(new ReceivedReward(rewardList[i]));
			}
			return list;
		}

		private static bool Has(JsonData data, string key)
		{
			return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
		}
	}
}
