using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A bonus for playing a card that passes the filters: filters, the value, and optionally
	/// USE_MIN (the smallest such value counts instead of the sum).
	/// </summary>
	public class AIOtherPlayBonus : AIUseMinArgument
	{
		private AIPolishConvertedExpression _value;

		public List<AIScriptTokenBase> Filters { get; private set; }

		public AIOtherPlayBonus(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			int valueOffset = IsUseMin ? USE_MIN_INDEX_OFFSET + 1 : 1;
			_value = _exprList.Count >= valueOffset ? _exprList[_exprList.Count - valueOffset] : null;
			Filters = GetFilters(_exprList.GetRange(0, System.Math.Max(0, _exprList.Count - valueOffset)));
		}

		public float GetEvaluateValue(AIVirtualCard owner, List<int> playPtn, AISituationInfo situation)
		{
			return _value == null ? 0f : _value.EvalArg(owner, playPtn, owner.SelfField, situation);
		}
	}
}
