using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The owner loses one of its tags when a card passing the trigger filter sets it off: the
	/// trigger filter, the timing (a WHEN_ keyword), then the words of the tag to lose.
	/// </summary>
	public class AIRemoveTag : AITriggerAndTargetFiltersTagBase
	{
		public AIScriptTokenArgType RemoveTiming { get; private set; }

		public AIPlayTag Tag { get; private set; }

		/// <summary>
		/// The filter the trigger card must pass.
		/// </summary>
		public List<AIScriptTokenBase> Filters
		{
			get { return TriggerFilters; }
		}

		protected override int NON_FILTER_FIRST_OFFSET
		{
			get { return 1; }
		}

		public AIRemoveTag(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			List<string> words = AIPlayTagInitializingUtility.SplitTagText(text);
			base.InitExpressions(words[0]);
			AIScriptTokenArgType timing;
			RemoveTiming = _exprList.Count > 0 && IsTimingTokenArgType(_exprList[_exprList.Count - 1], out timing) ? timing : AIScriptTokenArgType.NONE;
			Tag = words.Count > AIPlayTag.TAG_WORDS_LENTGH ? AIPlayTagInitializingUtility.CreateAIPlayTagFromWords(words[1], words[2], words[3]) : null;
		}

		public AIRemovedTagInformation CreateRemovedTagInformation(AIVirtualCard owner)
		{
			return new AIRemovedTagInformation(owner, Tag);
		}

		protected override List<AIVirtualCard> GetTargets(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			return new List<AIVirtualCard> { tagOwner };
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			if (Tag != null)
			{
				AIRemoveTagUtility.RemoveTagWithUpdatingFieldCardList(tagOwner, Tag, field);
			}
		}
	}
}
