namespace Wizard
{
	/// <summary>
	/// A number in an AI script expression.
	/// </summary>
	public class AIScriptNumericToken : AIScriptTokenBase
	{
		public AIScriptNumericToken(float value)
			: base(AIScriptTokenType.NUMERIC, value)
		{
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptNumericToken(Value);
		}
	}
}
