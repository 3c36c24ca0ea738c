using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Filters for the cards whose stats count at a rate while a play pattern is weighed, then the
	/// rate in percent.
	/// </summary>
	public class AIPlayptnBaseStatsRate : AIFiltersArgument
	{
		private AIPolishConvertedExpression _rate;

		public AIPlayptnBaseStatsRate(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			InitExprList(text);
			_rate = _exprList.Count > 0 ? _exprList[_exprList.Count - 1] : null;
			Filters = GetFilters(_exprList.GetRange(0, System.Math.Max(0, _exprList.Count - 1)));
		}

		public int GetRateValue(AIVirtualCard owner, AIVirtualField field, List<int> playPtn)
		{
			return _rate == null ? 100 : (int)_rate.EvalArg(owner, playPtn, field);
		}
	}
}
