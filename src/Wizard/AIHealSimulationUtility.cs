using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Healing as the AI weighs and counts it.
	/// </summary>
	public static class AIHealSimulationUtility
	{
		/// <summary>
		/// How much of the heal the card would take.
		/// </summary>
		public static float CalcEvalHealAfterAttack(AIVirtualCard target, int healValue)
		{
			if (target == null || target.IsDead)
			{
				return 0f;
			}
			return Mathf.Min(healValue, target.MaxLife - target.Life);
		}

		private static int GetTurn(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType turnType)
		{
			if (turnType != AIScriptTokenArgType.TURN || field.AI == null)
			{
				return -1;
			}
			return owner.IsAlly ? field.AI.TurnCount : field.AI.OPPONENT.Turn;
		}

		/// <summary>
		/// How many cards the owner's side healed (this turn, or in the game) that pass the filters.
		/// </summary>
		public static int GetSelfTurnHealCountAll(AIVirtualCard owner, AIVirtualField field, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, AIScriptTokenArgType turnType)
		{
			List<AIVirtualCard> healed = field.HealRecorderCollection.GetHealedCards(owner.IsAlly, GetTurn(owner, field, turnType));
			return AIFilteringUtility.MultipleFiltering(healed, filters, owner, playPtn, situation, false).Count;
		}

		/// <summary>
		/// Like GetSelfTurnHealCountAll, counting only the healed cards of the kind the count type
		/// names (FOLLOWER, CLASS, ...); ALL counts every card.
		/// </summary>
		public static int GetSelfTurnHealCountAtCountType(AIVirtualCard owner, AIVirtualField field, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, AIScriptTokenArgType turnType, AIScriptTokenArgType countType)
		{
			var typedFilters = new List<AIScriptTokenBase>(filters);
			if (countType != AIScriptTokenArgType.ALL)
			{
				typedFilters.Add(new AIScriptArgumentToken(countType, false));
			}
			return GetSelfTurnHealCountAll(owner, field, typedFilters, playPtn, situation, turnType);
		}
	}
}
