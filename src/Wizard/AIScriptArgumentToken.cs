namespace Wizard
{
	/// <summary>
	/// A keyword argument (side, card kind, select type, bound...) in an AI script. Its value is
	/// the keyword's number, so an expression made of one keyword evaluates to that keyword.
	/// </summary>
	public class AIScriptArgumentToken : AIScriptTokenBase
	{
		public AIScriptTokenArgType ArgumentType { get; private set; }

		/// <summary>
		/// Written with a leading '!': a filter that matches what the keyword does not.
		/// </summary>
		public bool IsReverse { get; private set; }

		/// <summary>
		/// The number a bound keyword compares with, written after a ':' (LIFE_INF:3).
		/// </summary>
		public float BoundValue { get; private set; }

		public AIScriptArgumentToken(AIScriptTokenArgType argumentType, bool isReverse, float boundValue = 0f)
			: base(AIScriptTokenType.ARG, (int)argumentType)
		{
			ArgumentType = argumentType;
			IsReverse = isReverse;
			BoundValue = boundValue;
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptArgumentToken(ArgumentType, IsReverse, BoundValue);
		}

		public override bool IsEqual(AIScriptTokenBase token)
		{
			var other = token as AIScriptArgumentToken;
			return other != null && other.ArgumentType == ArgumentType && other.IsReverse == IsReverse && other.BoundValue == BoundValue;
		}
	}
}
