using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The worth of cards on the field by their stats alone.
	/// </summary>
	public static class AIReincarnationUtility
	{
		private const float ATTACK_RATE = 1.1f;
		private const float LIFE_RATE = 1f;
		private const float GUARD_BONUS = 1f;
		private const float KILLER_BONUS = 1.5f;
		private const float DRAIN_BONUS = 0.5f;
		private const float EXTRA_ATTACK_RATE = 0.8f;
		private const float AMULET_COST_RATE = 1.2f;

		/// <summary>
		/// A follower's worth by its attack and life and the abilities that make them count more.
		/// </summary>
		public static float EvaluateFollowerPrimaryValue(AIVirtualCard card, List<int> playPtn, bool useStyle)
		{
			if (card == null || card.IsDead)
			{
				return 0f;
			}
			int attack = Mathf.Max(0, card.Attack);
			int life = Mathf.Max(0, card.Life);
			float value = attack * ATTACK_RATE + life * LIFE_RATE;
			if (card.MaxAttackableCount > 1)
			{
				value += attack * EXTRA_ATTACK_RATE * (card.MaxAttackableCount - 1);
			}
			if (card.IsGuard)
			{
				value += GUARD_BONUS;
			}
			if (card.IsKiller || card.IsDestroyWhenAttack)
			{
				value += KILLER_BONUS;
			}
			if (card.IsDrain)
			{
				value += DRAIN_BONUS * attack;
			}
			if (card.IsCantAttack)
			{
				value -= attack * ATTACK_RATE;
			}
			return Mathf.Max(0f, value);
		}

		/// <summary>
		/// An amulet's worth: what was paid for it, the sooner a countdown ends the more.
		/// </summary>
		public static float EvaluateAmuletPrimaryValue(AIVirtualCard card)
		{
			if (card == null || card.IsDead)
			{
				return 0f;
			}
			float value = card.BaseCost * AMULET_COST_RATE;
			if (card.IsCountdownAmulet && card.ChantCount > 0)
			{
				value *= 1f + 1f / (card.ChantCount + 1);
			}
			return value;
		}
	}
}
