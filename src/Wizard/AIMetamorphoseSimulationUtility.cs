using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Transforming cards in play into another card, on a virtual field.
	/// </summary>
	public static class AIMetamorphoseSimulationUtility
	{
		public static void MetamorphoseAll(AIVirtualField field, List<AIVirtualCard> targets, int cardId, AIVirtualCard owner, AISituationInfo situation)
		{
			var list = new List<AIVirtualCard>(targets);
			for (int i = 0; i < list.Count; i++)
			{
				field.Metamorphose(list[i], cardId, situation);
			}
		}

		/// <summary>
		/// Transforms one of the targets; the simulation takes the one the owner least wants changed.
		/// </summary>
		public static void MetamorphoseRandom(AIVirtualField field, List<AIVirtualCard> targets, int cardId, AIVirtualCard owner, List<int> playPtn, AISituationInfo situation)
		{
			AIVirtualCard target = AISkillSimulationUtility.SelectRandomStandIn(targets, owner);
			if (target != null)
			{
				field.Metamorphose(target, cardId, situation);
			}
		}

		public static void MetamorphoseTarget(AIVirtualField field, List<AIVirtualCard> targets, int cardId, AISituationInfo situation, AIScriptTokenArgType selectType)
		{
			AISelectedTargetInfo chosen = situation == null ? null : situation.GetSituationTarget(selectType);
			if (chosen == null || !chosen.HasTarget)
			{
				return;
			}
			var list = new List<AIVirtualCard>(chosen.Targets);
			for (int i = 0; i < list.Count; i++)
			{
				if (targets.Contains(list[i]))
				{
					field.Metamorphose(list[i], cardId, situation);
				}
			}
		}
	}
}
