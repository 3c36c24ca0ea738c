/*
 * Compares a previous and a current virtual field and returns an AIFieldDiffSituationInfo
 * describing increases between them. Cards are matched across the two snapshots with IsSameCard.
 * Unmatched cards in the current in-play list are reported as new, while matched ones have their
 * buff, damaged and heal counts compared. Matched ally and enemy hand cards have their fusion
 * count and battle skill hashes compared. Hand cards with no earlier match are ignored, and only
 * positive count differences are recorded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public static class AIFieldDifferenceDetector
	{
		public static AIFieldDiffSituationInfo DetectVirtualFieldDifference( AIVirtualField prevField, AIVirtualField currentField )
		{
			// Null snapshots yield null rather than an empty result, so callers must check for it.
			if( prevField == null || currentField == null ) { return null; }

			AIFieldDiffSituationInfo situation = new AIFieldDiffSituationInfo();
			{
				List<AIVirtualCard> inplayCards = currentField.CardListSet.BothClassAndInplayCards;
				for( int i = 0; i < inplayCards.Count; ++i )
				{
					AIVirtualCard currentCard = inplayCards[i];
					// The lookup searches the earlier field's AllReferableCards, a different list
					// from the one iterated here. A card found there is diffed rather than
					// reported as new.
					AIVirtualCard prevCard = FindSameCardFromList( currentCard, prevField.CardListSet.AllReferableCards );

					if( prevCard == null )			{ situation.AddNewInplayCard( currentCard, i ); }
					else							{ CheckExistedInplayCardDiff( prevCard, currentCard, situation ); }
				}
			}

			{
				List<AIVirtualCard> allyHandCards = currentField.AllyHandCards;
				for( int i = 0; i < allyHandCards.Count; ++i )
				{
					AIVirtualCard currentCard = allyHandCards[i];
					AIVirtualCard prevCard = FindSameCardFromList( currentCard, prevField.AllyHandCards );

					if( prevCard != null )			{ CheckExistedHandCardDiff( prevCard, currentCard, currentField, situation ); }
				}
			}

			{
				List<EnemyHandVirtualCard> enemyHandCards = currentField.EnemyHandCards;
				for( int i = 0; i < enemyHandCards.Count; ++i )
				{
					AIVirtualCard currentCard = enemyHandCards[i];
					AIVirtualCard prevCard = FindSameCardFromList( currentCard, prevField.EnemyHandCards );

					if( prevCard != null )			{ CheckExistedHandCardDiff( prevCard, currentCard, currentField, situation ); }
				}
			}

			return situation;
		}

		private static void CheckExistedHandCardDiff( AIVirtualCard prevCard, AIVirtualCard currentCard, AIVirtualField currentField, AIFieldDiffSituationInfo situation )
		{
			if( currentCard.FusionIngredients != null )
			{
				int currentFuionCount = currentCard.FusionIngredients.FusionCount;
				// A card that had no fusion ingredients before counts as 0, so a first FusionCount
				// of 2 records a diff of 2.
				int prevFuionCount = ( prevCard.FusionIngredients == null ) ? 0 : prevCard.FusionIngredients.FusionCount;
				int fusionCountDiff = currentFuionCount - prevFuionCount;

				if( fusionCountDiff > 0 )			{ situation.AddFusionCountChangedHandCard( currentCard, fusionCountDiff ); }
			}

			{
				CardSkillHashDiff skillDiff = GetCardSkillHashDiff( currentCard, prevCard );
				if( skillDiff != null ) { situation.AddSkillChangedCard( skillDiff ); }
			}
		}

		private static void CheckExistedInplayCardDiff( AIVirtualCard prevCard, AIVirtualCard currentCard, AIFieldDiffSituationInfo situation )
		{
			int buffDiff = currentCard.BuffCount - prevCard.BuffCount;
			if( buffDiff > 0 )					{ situation.AddBuffCountChangedInplayCard( currentCard, buffDiff ); }

			// Only the counter for whichever turn the current card is in gets compared. For
			// example, SelfTurnDamagedCount going from 1 to 3 on the card's own turn records a
			// diff of 2.
			int damagedCountDiff = (currentCard.IsSelfTurn) ? currentCard.SelfTurnDamagedCount - prevCard.SelfTurnDamagedCount : currentCard.OpponentTurnDamagedCount - prevCard.OpponentTurnDamagedCount;
			if( damagedCountDiff > 0 )			{ situation.AddDamagedCountChangedInplayCard( currentCard, damagedCountDiff ); }

			if( currentCard.IsAmulet == false )
			{
				int healCountDiff = currentCard.HealCount - prevCard.HealCount;
				if( healCountDiff > 0 )			{ situation.AddHealCountChangedInplayCard( currentCard, healCountDiff ); }
			}
		}

		private static CardSkillHashDiff GetCardSkillHashDiff( AIVirtualCard currentCard, AIVirtualCard prevCard )
		{
			List<string> currentSkillHashList = currentCard.BattleSkillHashList;
			List<string> prevSkillHashList = prevCard.BattleSkillHashList;

			int currSkillCount = ( currentSkillHashList == null ) ? 0 : currentSkillHashList.Count;
			int prevSkillCount = ( prevSkillHashList == null ) ? 0 : prevSkillHashList.Count;

			// Hashes are compared position by position, not as sets. With prev [a,b] and current
			// [a,c,b], index 1 gives added c and lost b, and index 2 gives added b, so added is
			// [c,b] and lost is [b]. String inequality here compares values.
			int maxIndex = Mathf.Max( currSkillCount, prevSkillCount );

			List<string> newAddedList = null;
			List<string> lostList = null;

			for( int i = 0; i < maxIndex; ++i )
			{
				string currentBattleSkillHash = ( i < currSkillCount ) ? currentSkillHashList[i] : null;
				string prevBattleSkillHash = ( i < prevSkillCount ) ? prevSkillHashList[i] : null;

				if( currentBattleSkillHash != prevBattleSkillHash )
				{
					if( currentBattleSkillHash != null )	{ newAddedList = AIParamQuery.AddElementToList( currentBattleSkillHash, newAddedList, false ); }
					if( prevBattleSkillHash != null )		{ lostList = AIParamQuery.AddElementToList( prevBattleSkillHash, lostList, false ); }
				}
			}
			
			// Null means the two hash lists matched at every index.
			if( newAddedList == null && lostList == null ) { return null; }
			else													{ return new CardSkillHashDiff( currentCard, newAddedList, lostList ); }
		}

		/// <summary>
		/// A linear scan that returns the first element for which IsSameCard holds, or null if none
		/// does. It is generic so it accepts List&lt;EnemyHandVirtualCard&gt; as well.
		/// </summary>
		public static AIVirtualCard FindSameCardFromList<T>( AIVirtualCard origin, List<T> list ) where T : AIVirtualCard
		{
			for( int i = 0; i < list.Count; ++i )
			{
				AIVirtualCard card = list[i];
				if( card.IsSameCard( origin ) ) { return card; }
			}

			return null;
		}
	}
}
