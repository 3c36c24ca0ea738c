/*
 * Represents a card still in a deck as a virtual card. It is built through the base constructors,
 * and its override copies identity fields and tribes.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class DeckVirtualCard : AIVirtualCard
	{
		public DeckVirtualCard(BattleCardBase card, AIVirtualField field) : base(card, field)
		{
		}

		public DeckVirtualCard(DeckVirtualCard original, AIVirtualField field) : base(original, field)
		{
		}

		public override bool IsFollower(List<int> playPtn)
		{
			// The play pattern is ignored, so any unit counts as a follower.
			return IsUnit;
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			// CardIndex is assigned before the basic initialization runs.
			CardIndex = origin.Index;
			InitializeFromBattleCardBaseBasic(origin);

			Cost = origin.Cost;
			CardName = origin.BaseParameter.CardName;
			BaseId = origin.BaseParameter.BaseCardId;
			IsPlayer = origin.IsPlayer;

			if (origin.Tribe != null && origin.Tribe.Count > 0)
			{
				for (int i = 0; i < origin.Tribe.Count; i++)
				{
					AppendTribe(origin.Tribe[i]);
				}
			}
		}
	}
}
