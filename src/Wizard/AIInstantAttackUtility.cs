using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What a card that can attack the turn it comes into play is worth for that attack.
	/// </summary>
	public static class AIInstantAttackUtility
	{
		/// <summary>
		/// The best the attacks can do at once: the damage to the opposing leader, or (for rush,
		/// which cannot hit the leader) the worth of the best follower it can kill and live.
		/// </summary>
		public static float EvalInstantAttack(int attack, int life, int attackCount, List<int> playPtn, AIVirtualCard card, bool isRush)
		{
			if (attack <= 0 || attackCount <= 0 || card == null || card.SelfField == null)
			{
				return 0f;
			}
			AIVirtualField field = card.SelfField;
			AIVirtualCard leader = field.GetClass(!card.IsAlly);
			float faceValue = 0f;
			if (!isRush)
			{
				int damage = Mathf.Min(leader.Life, attack * attackCount);
				faceValue = AILeaderLifeEvaluationUtility.GetLifeValue(leader.Life) - AILeaderLifeEvaluationUtility.GetLifeValue(leader.Life - damage);
			}
			float tradeValue = 0f;
			List<AIVirtualCard> enemies = field.GetInplayCards(!card.IsAlly);
			for (int i = 0; i < enemies.Count; i++)
			{
				AIVirtualCard enemy = enemies[i];
				if (enemy.IsDead || !enemy.IsUnit || enemy.Life > attack)
				{
					continue;
				}
				float value = enemy.EvaluateValueOnField(playPtn, true, true, false, false);
				if (enemy.Attack >= life)
				{
					value -= card.EvaluateValueOnField(playPtn, false, false, false, false);
				}
				tradeValue = Mathf.Max(tradeValue, value);
			}
			return Mathf.Max(faceValue, tradeValue);
		}
	}
}
