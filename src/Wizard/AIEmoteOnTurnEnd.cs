namespace Wizard
{
	/// <summary>
	/// An emote sent at a turn's end: whose turn (ALLY, OPPONENT or BOTH) and the emote id.
	/// </summary>
	public class AIEmoteOnTurnEnd : AIScriptArgumentExpressions
	{
		private AIScriptTokenArgType _side = AIScriptTokenArgType.BOTH;
		private int _emoteId = -1;

		public AIEmoteOnTurnEnd(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			AIScriptTokenArgType side;
			int valueIndex = 0;
			if (_exprList.Count > 0 && IsSideTokenArgType(_exprList[0], out side))
			{
				_side = side;
				valueIndex = 1;
			}
			_emoteId = _exprList.Count > valueIndex ? (int)_exprList[valueIndex].EvalArg(null, null, null) : -1;
		}

		/// <summary>
		/// The emote id when it is sent at the end of this side's turn, otherwise -1.
		/// </summary>
		public int GetEmoteIdIfSideIsCorrect(bool isAllyTurn)
		{
			switch (_side)
			{
			case AIScriptTokenArgType.ALLY:
				return isAllyTurn ? _emoteId : -1;
			case AIScriptTokenArgType.OPPONENT:
				return isAllyTurn ? -1 : _emoteId;
			default:
				return _emoteId;
			}
		}
	}
}
