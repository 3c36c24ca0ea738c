using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// How good a virtual field is for the ally side.
	/// </summary>
	public partial class AIVirtualField
	{
		/// <summary>The worth of a field where the opposing leader is dead.</summary>
		public const float LETHAL_VALUE = 100000f;

		/// <summary>What it costs when the opponent can kill the ally leader next turn.</summary>
		private const float LETHAL_THREAT_PENALTY = 60f;

		/// <summary>
		/// The worth of the field for the ally: the cards in play on each side, both leaders' life,
		/// the hand and what the simulated actions added.
		/// </summary>
		public float Evaluate(List<int> playPtn)
		{
			if (AllyClass.Life <= 0)
			{
				return -LETHAL_VALUE;
			}
			if (EnemyClass.Life <= 0)
			{
				return LETHAL_VALUE + AllyClass.Life;
			}
			float value = SimulationExtraBonus;
			for (int i = 0; i < AllyInplayCards.Count; i++)
			{
				value += AllyInplayCards[i].EvaluateValueOnField(playPtn, true, true, true, true);
			}
			int enemyAttack = 0;
			for (int i = 0; i < EnemyInplayCards.Count; i++)
			{
				AIVirtualCard card = EnemyInplayCards[i];
				value -= card.EvaluateValueOnField(playPtn, true, true, true, false);
				if (card.IsUnit && !card.IsCantAttack)
				{
					enemyAttack += card.Attack * Mathf.Max(1, card.MaxAttackableCount);
				}
			}
			value += AILeaderLifeEvaluationUtility.GetLifeValue(AllyClass.Life);
			value -= AILeaderLifeEvaluationUtility.GetLifeValue(EnemyClass.Life);
			if (enemyAttack >= AllyClass.Life && !HasAllyGuard())
			{
				value -= LETHAL_THREAT_PENALTY;
			}
			for (int i = 0; i < AllyHandCards.Count; i++)
			{
				AIVirtualCard card = AllyHandCards[i];
				if (!card.IsInHand)
				{
					continue;
				}
				var handBonus = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.HandBonus) as HandBonusTagCollection;
				value += handBonus.GetHandBonus(card, playPtn, null, false);
			}
			return value;
		}

		private bool HasAllyGuard()
		{
			for (int i = 0; i < AllyInplayCards.Count; i++)
			{
				if (AllyInplayCards[i].IsGuard && !AllyInplayCards[i].IsDead)
				{
					return true;
				}
			}
			return false;
		}
	}
}
