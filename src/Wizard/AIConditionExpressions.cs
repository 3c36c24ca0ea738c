using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The condition of a tag or policy: comma-separated expressions that must all hold (be above
	/// zero). An empty condition always holds.
	/// </summary>
	public class AIConditionExpressions
	{
		private readonly List<AIPolishConvertedExpression> _expressions = new List<AIPolishConvertedExpression>();

		public string Text { get; private set; }

		public bool IsEmpty
		{
			get { return _expressions.Count == 0; }
		}

		public AIConditionExpressions(string text)
		{
			Text = text ?? string.Empty;
			List<string> parts = AIScriptParser.SplitArguments(Text);
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i].Length > 0)
				{
					_expressions.Add(new AIPolishConvertedExpression(parts[i]));
				}
			}
		}

		public bool CheckCondition(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			for (int i = 0; i < _expressions.Count; i++)
			{
				if (!(_expressions[i].EvalArg(owner, playPtn, field, situation) > 0f))
				{
					return false;
				}
			}
			return true;
		}
	}
}
