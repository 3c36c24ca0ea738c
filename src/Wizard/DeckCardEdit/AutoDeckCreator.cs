/*
 * Fills a card list toward 40 cards for one clan, using owned, format-legal, non-maintenance cards
 * of that clan or neutral. It first builds a pool in which each card id appears up to the smaller
 * of its owned count and its per-format copy limit, minus the copies already in the deck. Cards
 * are then added in three passes: shuffled legendaries until five are present, then cards matched
 * to a cost-curve target, then any remaining cards. Every pass enforces the same-base-card limit
 * and returns the id-sorted list once 40 is reached. A non-null deck argument is modified in
 * place.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.DeckCardEdit
{
	public class AutoDeckCreator
	{
		/// <summary>
		/// Target counts per cost bucket: index 0 is cost 2 or less, indexes 1 to 4 are exactly
		/// costs 3 to 6, and index 5 is cost 7 or more; 12+8+6+5+5+4 makes the full 40.
		/// </summary>
		static readonly System.Collections.ObjectModel.ReadOnlyCollection<int> NUM_OF_EACH_COST = Array.AsReadOnly(new int[] {12, 8, 6, 5, 5, 4});

		const int DECK_CARD_NUM_MAX = 40;
		const int LEGEND_CARD_RARITY = 4;
		const int NUM_OF_LEGEND_CARD = 5;
		const int MIN_COST = 2;	// Min Cost: 2

		public static List<int> Create(CardBasePrm.ClanType clan, List<int> deck, Format inFormat, IFormatBehavior formatBehaviour)
		{
			// Copied so the decrements below never change the shared static targets.
			int[] assortment = NUM_OF_EACH_COST.ToArray();

			if (deck == null)
			{
				deck = new List<int>();
			}
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			CardMaster cardMaster = CardMaster.GetInstance(formatBehaviour.CardMasterId);
			List<int> onlyOwendCards = new List<int>();
			foreach (int cardId in formatBehaviour.GetCardPool(true).Keys.ToList())
			{
				//除外カードはスキップ
				if (dataMgr.IsMaintenanceCard(cardId))
				{
					continue;
				}
				CardParameter card = cardMaster.GetCardParameterFromId(cardId);
				CardBasePrm.ClanType cClan = card.Clan;
				if (cClan != CardBasePrm.ClanType.NEUTRAL && cClan != clan)
				{
					continue;
				}
				if (!card.IsAvailableFormat(inFormat))
				{
					continue;
				}
				// デッキに一緒に組み込めるカードの数と
				// このカードで指定フォーマットで採用可能な同名カード数、所持枚数を比較し、少ないほうの数だけリストに追加する
				var sameKindNumMax = card.GetSameKindNumMaxInFormat(inFormat, formatBehaviour);
				// For example, owning 3 copies with a limit of 2 puts the id in the pool twice.
				for (int j = 0, jMax = Mathf.Min(formatBehaviour.GetPossessionCardNum(cardId, true), sameKindNumMax); j < jMax; j++)
				{
					onlyOwendCards.Add(cardId);
				}
			}
			//元からデッキに入っているカードはリストから削除
			for (int i = 0, iMax = deck.Count; i < iMax; i++)
			{
				// Remove deletes one occurrence per deck entry, so one copy in the deck still
				// leaves other owned copies in the pool.
				onlyOwendCards.Remove(deck[i]);
			}
			// Ordering by a fresh Guid shuffles the legendary candidates.
			var randomizedOwnedLegendaryCards = (from cardId in onlyOwendCards where IsLegendCard(cardId, formatBehaviour) orderby Guid.NewGuid() select cardId).ToList();
			// Legendaries already in the deck count toward the limit of five.
			int numberOfLegendCard = deck.Count(cardId => IsLegendCard(cardId, formatBehaviour));
			for (int i = 0; i < randomizedOwnedLegendaryCards.Count; i++)
			{
				// 伝説カードは5枚まで
				if (numberOfLegendCard >= NUM_OF_LEGEND_CARD)
				{
					break;
				}

				int cardId = randomizedOwnedLegendaryCards[i];
				// 同名カードの構築枚数制限
				if (IsMaxSameKindCardNum(deck, cardId, inFormat, formatBehaviour))
				{
					continue;
				}
				//デッキに該当カードがいなかったらカードを追加する
				deck.Add(cardId);
				//指定格数になったら終了
				if (IsDeckCompleted(deck))
				{
					return GetSortedDeck(deck);
				}
				numberOfLegendCard++;
				//追加したカードはリストから削除
				onlyOwendCards.Remove(cardId);
			}

            //Q0が各コスト以下で見たときのコストカードの個数に影響を受けるため、既に入っているカードをcostAssortmentから減らしておく
            for (int i = 0, iMax = deck.Count; i < iMax; i++)
            {
                // Maps a cost to a bucket: cost 2 or less goes to 0, cost 5 to 3, and cost 9 is
                // clamped to 5. Each existing card lowers its bucket's target, never below zero.
                int cost = Mathf.Clamp(GetCost(deck[i], formatBehaviour) - MIN_COST, 0, assortment.Length - 1);
                assortment[cost] = Mathf.Max(0, assortment[cost] - 1);
            }

			//コスト別カード調整
            Func<int, int, bool> filter = null;
            for (var i = 0; i < assortment.Length; i++)
            {
                //コスト別にカード枚数を設定できないなら、下位ビットのカードで補う
                if (i > 0 && assortment[i - 1] > 0)
                {
                    // Any unfilled target from the previous bucket moves into this one. For
                    // example, 3 left over from bucket 0 make bucket 1's target 11, filled from
                    // cost-3 cards. A shortfall in the last bucket is left to the final pass.
                    assortment[i] += assortment[i - 1];
                    assortment[i - 1] = 0;
                }
                // N以下のコストかつコストN毎の枚数が0以上
                if (i == 0)
                {
                    filter = (cost, tag) => cost <= tag;
                }
                // N以上のコストかつコストN毎の枚数が0以上
                else if (i == assortment.Length - 1)
                {
                    filter = (cost, tag) => cost >= tag;
                }
                // コストがN
                else
                {
                    filter = (cost, tag) => cost == tag;
                }
                //コストx提供元 降順かつランダム
                List<int> randomCardList = (from cardId in onlyOwendCards where filter(GetCost(cardId, formatBehaviour), i + MIN_COST) orderby GetClan(cardId, formatBehaviour) descending, Guid.NewGuid() select cardId).ToList();
                for (var j = 0; j < randomCardList.Count; j++)
                {
                    //指定コストのカードの枚数が0以下なら終了
                    if (assortment[i] <= 0)
                    {
                        break;
                    }
                    int cardId = randomCardList[j];
                    // 同名カードの構築枚数制限
                    if (IsMaxSameKindCardNum(deck, cardId, inFormat, formatBehaviour))
                    {
                        continue;
                    }
                    //デッキに該当カードがいなかったらカードを追加する
                    deck.Add(cardId);
                    //指定格数になったら終了
                    if (IsDeckCompleted(deck))
                    {
                        return GetSortedDeck(deck);
                    }
                    // The target drops only when a card was actually added; skipped cards leave it
                    // unchanged.
                    assortment[i]--;
                    //追加したカードはリストから削除
                    onlyOwendCards.Remove(cardId);
                }
            }

			// cardCollectionをランダム化
			var randomAllOwnedCards = (from cardId in onlyOwendCards orderby GetClan(cardId, formatBehaviour) descending, Guid.NewGuid() select cardId).ToList();

			// 残りカードからデッキ40枚すべて埋まるまで順に入れる
			for (int i = 0; i < randomAllOwnedCards.Count; i++)
			{
				int cardId = randomAllOwnedCards[i];
				// 同名カードの構築枚数制限
				if (IsMaxSameKindCardNum(deck, cardId, inFormat, formatBehaviour))
				{
					continue;
				}
				//デッキに該当カードがいなかったらカードを追加する
				deck.Add(cardId);
				//指定格数になったら終了
				if (IsDeckCompleted(deck))
				{
					return GetSortedDeck(deck);
				}
			}
			// Reached when the pool runs out, so the list can have fewer than 40 cards.
			return GetSortedDeck(deck);
		}

		static int GetCost(int cardId, IFormatBehavior formatBehavior)
		{
			return CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId).Cost;
		}

		static CardBasePrm.ClanType GetClan(int cardId, IFormatBehavior formatBehavior)
		{
			return CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId).Clan;
		}

		static int GetRarity(int cardId, IFormatBehavior formatBehavior)
		{
			return CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId).Rarity;
		}

		static bool IsLegendCard(int cardId, IFormatBehavior formatBehavior)
		{
			// Rarity 4 or higher counts as legendary.
			return GetRarity(cardId, formatBehavior) >= LEGEND_CARD_RARITY;
		}

		static int GetBaseID(int cardId, IFormatBehavior formatBehavior)
		{
			return CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId).BaseCardId;
		}

		static bool IsMaxSameKindCardNum(List<int> deck, int cardId, Format inFormat, IFormatBehavior behavior)
		{
			int baseCardId = GetBaseID(cardId, behavior);
			// The limit applies per base id, so cards sharing a base id share one limit.
			int sameKindNumMax = CardObject.SameKindNumMaxFormat(cardId, inFormat, behavior);
			// Counts the deck entries with the same base id; reaching the limit blocks any further
			// copy.
			return deck.Count(entry => GetBaseID(entry, behavior) == baseCardId) >= sameKindNumMax;
		}

		static bool IsDeckCompleted(List<int> deck)
		{
			// A deck that already has 40 or more cards counts as complete, and the passes stop
			// adding at that point.
			return deck.Count >= DECK_CARD_NUM_MAX;
		}

		// deckは数値のIDなのでSortしても意味が無いが互換性のためSort有りで実装して置く
		static List<int> GetSortedDeck(List<int> deck)
		{
			// Returns a new list in ascending id order.
			return (from cardId in deck orderby cardId select cardId).ToList();
		}
	}
}
