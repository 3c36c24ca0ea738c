/*
 * Collects what changed between two snapshots of a virtual field: cards newly in play with their
 * index, in-play cards whose buff, damaged or heal counts rose, hand cards whose fusion count
 * rose, and cards whose skill hashes differ. Each Add method wraps its inputs and reassigns the
 * matching list from AIParamQuery.AddElementToList. The auto-properties start out null, so a list
 * stays null until its first entry and readers must handle null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class AIFieldDiffSituationInfo : AISituationInfo
	{
		public List< Tuple<AIVirtualCard, int> >	NewAddedInplayCardsWithInplayIndex		{ get; private set; }
		public List< Tuple<AIVirtualCard, int> >	BuffCountChangedInplayCardList			{ get; private set; }
		public List< Tuple<AIVirtualCard, int> >	DamagedCountChangedInplayCardList		{ get; private set; }
		public List< Tuple<AIVirtualCard, int> >	HealCountChangedInplayCardList			{ get; private set; }
		public List< Tuple<AIVirtualCard, int> >	FusionCountIncreasedHandCardList		{ get; private set; }
		public List< CardSkillHashDiff >			SkillChangedCardList					{ get; private set; }

		public AIFieldDiffSituationInfo() : base( null, AIOperationType.UNKNOWN, null )
		{
		}

		/// <summary>
		/// The index is the card's position in the current field's in-play list. The card is also
		/// appended to the inherited SummonCardList, so new in-play cards count as summons there
		/// too.
		/// </summary>
		public void AddNewInplayCard( AIVirtualCard card, int index )
		{
			Tuple< AIVirtualCard, int > item = new Tuple<AIVirtualCard, int>( card, index );
			NewAddedInplayCardsWithInplayIndex	= AIParamQuery.AddElementToList( item, NewAddedInplayCardsWithInplayIndex, false );
			SummonCardList						= AIParamQuery.AddElementToList( card, SummonCardList, false );
		}

		public void AddBuffCountChangedInplayCard( AIVirtualCard card, int diff )
		{
			Tuple< AIVirtualCard, int > item = new Tuple<AIVirtualCard, int>( card, diff );
			BuffCountChangedInplayCardList		= AIParamQuery.AddElementToList( item, BuffCountChangedInplayCardList, false );
		}

		public void AddDamagedCountChangedInplayCard( AIVirtualCard card, int diff )
		{
			Tuple< AIVirtualCard, int > item = new Tuple<AIVirtualCard, int>( card, diff );
			DamagedCountChangedInplayCardList	= AIParamQuery.AddElementToList( item, DamagedCountChangedInplayCardList, false );
		}

		public void AddHealCountChangedInplayCard( AIVirtualCard card, int diff )
		{
			Tuple< AIVirtualCard, int > item = new Tuple<AIVirtualCard, int>( card, diff );
			HealCountChangedInplayCardList		= AIParamQuery.AddElementToList( item, HealCountChangedInplayCardList, false );
		}

		public void AddFusionCountChangedHandCard( AIVirtualCard card, int diff )
		{
			Tuple< AIVirtualCard, int > item = new Tuple<AIVirtualCard, int>( card, diff );
			FusionCountIncreasedHandCardList	= AIParamQuery.AddElementToList( item, FusionCountIncreasedHandCardList, false );
		}

		public void AddSkillChangedCard( CardSkillHashDiff diff )
		{
			SkillChangedCardList				= AIParamQuery.AddElementToList( diff, SkillChangedCardList, false );
		}
	}

	/// <summary>
	/// Holds one card's skill hash changes. Either list may be null when nothing was added or
	/// nothing was lost; the detector creates an instance only when at least one of them is
	/// non-null.
	/// </summary>
	public class CardSkillHashDiff
	{
		public AIVirtualCard		Card;
		public List<string>			NewAddedSkillHashList;		// current card - prev card
		public List<string>			LostSkillHashList;			// prev card - current card

		public CardSkillHashDiff( AIVirtualCard card, List<string> newAddedList, List<string> lostList )
		{
			Card = card;
			NewAddedSkillHashList = newAddedList;
			LostSkillHashList = lostList;
		}

		/// <summary>
		/// Returns false rather than throwing when no skill was added, because the list is null
		/// then.
		/// </summary>
		public bool IsSkillNewAdded( string hash )
		{
			return NewAddedSkillHashList != null && NewAddedSkillHashList.Contains( hash );
		}
	}
}
