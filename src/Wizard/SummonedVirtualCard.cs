/*
 * Virtual card for a summoned card, built through the base constructor. Its override copies
 * identity and tribes, forces the card to be neither a spell nor the leader, and counts any unit
 * as a follower.
 */
using System.Collections.Generic;


namespace Wizard
{
	public class SummonedVirtualCard : AIVirtualCard
	{
		public SummonedVirtualCard(BattleCardBase card, AIVirtualField field) : base(card, field)
		{
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			InitializeFromBattleCardBaseBasic(origin);

			CardName = origin.BaseParameter.CardName;
			BaseId = origin.BaseParameter.BaseCardId;
			// Forced to false whatever the basic initialization read, since a summoned card is
			// placed rather than cast.
			IsSpell = false;
			IsLeader = false;

			if (origin.Tribe != null && origin.Tribe.Count > 0)
			{
				for (int i = 0; i < origin.Tribe.Count; i++)
				{
					AppendTribe(origin.Tribe[i]);
				}
			}
		}

		public override bool IsFollower(List<int> playPtn)
		{
			return IsUnit;
		}
	}
}
