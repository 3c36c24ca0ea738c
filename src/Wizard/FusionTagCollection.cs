using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// How the owner fuses in hand: filters for the ingredients, then how much the fusion is worth
	/// doing first.
	/// </summary>
	public class FusionTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[] { AIPlayTagType.Fusion, AIPlayTagType.FusionBonus };

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public FusionTagCollection() { }

		private FusionTagCollection(FusionTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new FusionTagCollection(this);
		}

		/// <summary>
		/// The hand cards the owner may take as ingredients.
		/// </summary>
		public List<AIVirtualCard> GetSelectableCards(AIVirtualCard actor, AIVirtualField field, List<AIVirtualCard> handCards, List<int> playPtn)
		{
			List<AIVirtualCard> result = null;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (tag.Type != AIPlayTagType.Fusion || !tag.CheckCondition(actor, playPtn, field, null))
				{
					continue;
				}
				var filters = tag.ArgumentExpressions as AIFiltersArgument;
				List<AIVirtualCard> candidates = handCards.FindAll(c => !c.IsSameCard(actor));
				List<AIVirtualCard> selectable = filters != null ? filters.GetFilteredTargets(candidates, actor, playPtn, null, true) : candidates;
				result = AIParamQuery.AddRangeToList(selectable, result, true);
			}
			return result ?? new List<AIVirtualCard>();
		}

		/// <summary>
		/// How much doing the fusion is worth: the sum of the FusionBonus tags that hold.
		/// </summary>
		public float GetPriority(AIVirtualCard actor, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			float priority = 0f;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (tag.Type == AIPlayTagType.FusionBonus && tag.CheckCondition(actor, playPtn, field, situation))
				{
					priority += tag.EvalArg(actor, playPtn, field, situation, 0);
				}
			}
			return priority;
		}
	}
}
