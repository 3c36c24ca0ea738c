/*
 * Reads a tag whose first word holds receiver filters ending in a select type and a removal
 * timing, with the following words forming a second tag to attach. CreateReceiverInformation
 * packages what InitExpressions parsed.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A tag given to cards while resonance holds: receiver filters, then the select type, then the
	/// removal timing, followed by the words of the given tag.
	/// </summary>
	public class AIResonanceAttachTag : AITriggerAndTargetFiltersTagBase
	{
		private const int SELECT_TYPE_OFFSET = 2;
		private const int TIMING_OFFSET = 1;

		public AIPlayTag AttachedTag { get; private set; }

		public AIScriptTokenArgType SelectType { get; private set; }

		public AIScriptTokenArgType RemoveTiming { get; private set; }

		protected override int NON_FILTER_FIRST_OFFSET
		{
			get { return SELECT_TYPE_OFFSET; }
		}

		public AIResonanceAttachTag(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			List<string> words = AIPlayTagInitializingUtility.SplitTagText(text);
			base.InitExpressions(words[0]);
			// The select type is the second-to-last expression and the timing is the last one.
			// With five expressions, they are indices 3 and 4. With fewer than two expressions,
			// both keep their default values.
			if (_exprList.Count >= SELECT_TYPE_OFFSET)
			{
				SelectType = AIPlayTagInitializingUtility.CreateSingleArgType(_exprList[_exprList.Count - SELECT_TYPE_OFFSET], null);
				RemoveTiming = AIPlayTagInitializingUtility.CreateSingleArgType(_exprList[_exprList.Count - TIMING_OFFSET], null);
			}
			// The attached tag needs more than TAG_WORDS_LENTGH words. Words 1 to 3 build it;
			// otherwise it is null.
			AttachedTag = words.Count > AIPlayTag.TAG_WORDS_LENTGH ? AIPlayTagInitializingUtility.CreateAIPlayTagFromWords(words[1], words[2], words[3]) : null;
		}

		public AIAttachTagReceiverInformation CreateReceiverInformation()
		{
			// An unset select type falls back to ALL_SELECT.
			AIScriptTokenArgType selectType = SelectType == AIScriptTokenArgType.NONE ? AIScriptTokenArgType.ALL_SELECT : SelectType;
			return new AIAttachTagReceiverInformation(TargetFilters, TriggerFilters, AttachedTag, RemoveTiming, selectType, 1);
		}
	}
}
