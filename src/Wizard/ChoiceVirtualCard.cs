/*
 * Wraps a battle card offered as a choice into an ally virtual card, keeps the source card in
 * VirtualBattleCard, and gives it a content hash built from its stats, cost, clan and tribes.
 */
using System;

namespace Wizard
{
	public class ChoiceVirtualCard : AIVirtualCard
	{
		public BattleCardBase VirtualBattleCard { get; private set; }

		public ChoiceVirtualCard(BattleCardBase card, AIVirtualField field)
		{
			VirtualBattleCard = card;

			IsAlly = true;

			InitializeFromBattleCardBase(card);
		}

		protected override void InitializeFromBattleCardBase(BattleCardBase origin)
		{
			InitializeFromBattleCardBaseBasic(origin);

			Cost = origin.Cost;
			CardIndex = origin.Index;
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

		public override ulong GetHash()
		{
			// The hash is a weighted sum, and ulong arithmetic wraps on overflow. Because it is a
			// sum, tribe order does not matter and duplicate tribes add twice. For example, Attack
			// 2 and Life 3 with other stats 0 give 2*6337 + 3*11383 = 46823 before the clan and
			// tribe terms.
			ulong hash = 0;

			hash += (ulong)Attack * 6337;
			hash += (ulong)Life * 11383;
			hash += (ulong)DefLife * 173;
			hash += (ulong)EvolutionAttack * 1488017;
			hash += (ulong)EvolutionLife * 937477;
			hash += (ulong)Cost * 14401;
			// The modulo keeps the table index within the array for non-negative enum values.
			hash += PRIME_NUMBERS_FOR_CLAN[(int)Clan % PRIME_NUMBERS_FOR_CLAN.Length];

			if (_tribeList != null)
			{
				for (int i = 0; i < _tribeList.Count; i++)
				{
					hash += PRIME_NUMBERS_FOR_TRIBE[(int)_tribeList[i] % PRIME_NUMBERS_FOR_TRIBE.Length];
				}
			}

			return hash;
		}
	}
}
