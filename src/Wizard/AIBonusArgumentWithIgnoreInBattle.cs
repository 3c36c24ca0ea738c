using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A bonus value, optionally followed by IGNORE_IN_BATTLE (or IGNORE_IN_FUSION): such a bonus
	/// is not counted while a battle (or fusion) is being weighed.
	/// </summary>
	public class AIBonusArgumentWithIgnoreInBattle : AIScriptArgumentExpressions
	{
		protected AIPolishConvertedExpression _bonusValueArg;

		/// <summary>
		/// How many expressions at the end of the list are the value and its flag.
		/// </summary>
		protected int _valueIndexOffset = 1;

		public bool IsIgnoreInBattle { get; private set; }

		public AIBonusArgumentWithIgnoreInBattle(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			IsIgnoreInBattle = false;
			_valueIndexOffset = 1;
			AIScriptTokenArgType argType;
			if (_exprList.Count >= 2 && GetSingleArgType(_exprList[_exprList.Count - 1], out argType)
				&& (argType == AIScriptTokenArgType.IGNORE_IN_BATTLE || argType == AIScriptTokenArgType.IGNORE_IN_FUSION))
			{
				IsIgnoreInBattle = true;
				_valueIndexOffset = 2;
			}
			_bonusValueArg = _exprList.Count >= _valueIndexOffset ? _exprList[_exprList.Count - _valueIndexOffset] : null;
		}

		public float GetBonusValue(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool useIgnoreInBattle)
		{
			if ((useIgnoreInBattle && IsIgnoreInBattle) || _bonusValueArg == null)
			{
				return 0f;
			}
			return _bonusValueArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField, situation);
		}
	}
}
