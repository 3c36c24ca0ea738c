using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A policy a card gives the AI's style: the timing (a WHEN_ keyword), then the words of the
	/// policy (name | condition | argument).
	/// </summary>
	public class AIAttachStyle : AIScriptArgumentExpressions
	{
		public AIScriptTokenArgType Timing { get; private set; }

		public AIPolicyData Policy { get; private set; }

		public AIAttachStyle(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			List<string> words = AIPlayTagInitializingUtility.SplitTagText(text);
			base.InitExpressions(words[0]);
			AIScriptTokenArgType timing;
			Timing = _exprList.Count > 0 && IsTimingTokenArgType(_exprList[0], out timing) ? timing : AIScriptTokenArgType.NONE;
			AIPolicyType policyType;
			if (words.Count > AIPlayTag.TAG_WORDS_LENTGH && AIScriptParser.TryParseEnum(words[1], out policyType) && policyType != AIPolicyType.None)
			{
				Policy = new AIPolicyData(policyType, words[2], words[3]);
			}
		}
	}
}
