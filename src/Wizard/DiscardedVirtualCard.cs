/*
 * Takes a snapshot of a discarded card as an ally virtual card with no field reference. It keeps
 * whose turn it was and the turn the card was destroyed in, and its follower check ignores the
 * play pattern.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class DiscardedVirtualCard : AIVirtualCard
	{
		public DiscardedVirtualCard(BattleCardBase card)
		{
			IsAlly = true;

			InitializeFromBattleCardBase(card);
		}

		public override bool IsFollower(List<int> playPtn)
		{
			return IsUnit;
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			InitializeFromBattleCardBaseBasic(origin);

			Cost = origin.Cost;
			CardName = origin.BaseParameter.CardName;
			BaseId = origin.BaseParameter.BaseCardId;
			IsPlayer = origin.IsPlayer;
			IsLeader = false;
			IsSelfTurn = origin.IsSelfTurn;
			DestroyedTurn = origin.DestroyedTurn;
		}
	}
}
