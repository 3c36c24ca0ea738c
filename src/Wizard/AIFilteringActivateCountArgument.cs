using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// An activate count that only counts trigger cards passing the filters written after the
	/// count's own arguments.
	/// </summary>
	public class AIFilteringActivateCountArgument : AIActivateCountTagArgument
	{
		public List<AIScriptTokenBase> Filters { get; private set; }

		public AIFilteringActivateCountArgument(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			Filters = _exprList.Count > FIXED_ARGUMENT_COUNT
				? GetFilters(_exprList.GetRange(FIXED_ARGUMENT_COUNT, _exprList.Count - FIXED_ARGUMENT_COUNT))
				: new List<AIScriptTokenBase>();
		}
	}
}
