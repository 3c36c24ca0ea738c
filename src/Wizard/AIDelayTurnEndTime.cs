using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// How many seconds the AI waits before ending its turn.
	/// </summary>
	public class AIDelayTurnEndTime : AIScriptArgumentExpressions
	{
		public AIDelayTurnEndTime(string text) : base(text) { }

		public float GetDelayTime(AIVirtualCard owner, List<int> playPtn)
		{
			return _exprList.Count > 0 ? _exprList[0].EvalArg(owner, playPtn, owner.SelfField) : 0f;
		}
	}
}
