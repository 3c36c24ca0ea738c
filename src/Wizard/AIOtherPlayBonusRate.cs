using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A rate the worth of playing a card is multiplied by when the card passes the filters:
	/// filters, then the rate.
	/// </summary>
	public class AIOtherPlayBonusRate : AIScriptArgumentExpressions
	{
		private AIPolishConvertedExpression _rate;

		public List<AIScriptTokenBase> Filters { get; private set; }

		public AIOtherPlayBonusRate(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			_rate = _exprList.Count > 0 ? _exprList[_exprList.Count - 1] : null;
			Filters = GetFilters(_exprList.GetRange(0, System.Math.Max(0, _exprList.Count - 1)));
		}

		/// <summary>
		/// The rate for the played card, or 1 when it does not pass the filters.
		/// </summary>
		public float GetBonusRate(AIVirtualCard owner, AIVirtualCard playCard, List<int> playPtn, AISituationInfo situation)
		{
			if (_rate == null || !AIFilteringUtility.CheckMatchTargetFiltering(playCard, null, Filters, playPtn, owner, situation))
			{
				return 1f;
			}
			return _rate.EvalArg(owner, playPtn, owner.SelfField, situation);
		}
	}
}
