/*
 * Reads the first expression as a value and every later expression as a filter; the filters are
 * parsed once, when the expressions are set up. GetValue evaluates the first expression against
 * the owner's field and gives 0 when there is none.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A value, then the filters of the cards it applies to.
	/// </summary>
	public class AIFiltersAndValueArgument : AIScriptArgumentExpressions
	{
		public List<AIScriptTokenBase> Filters { get; private set; }

		public AIFiltersAndValueArgument(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			Filters = _exprList.Count > 1 ? GetFilters(_exprList.GetRange(1, _exprList.Count - 1)) : new List<AIScriptTokenBase>();
		}

		public int GetValue(AIVirtualCard owner, List<int> playPtn, AISituationInfo situation)
		{
			// The float result is truncated toward zero, e.g. 2.7 gives 2.
			return _exprList.Count > 0 ? (int)_exprList[0].EvalArg(owner, playPtn, owner.SelfField, situation) : 0;
		}
	}
}
