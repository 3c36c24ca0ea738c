namespace Wizard
{
	/// <summary>
	/// A named value of the field or of the card an AI script is read for (NOW_TURN, OWN_ATK...).
	/// </summary>
	public class AIScriptVariableToken : AIScriptTokenBase
	{
		public AIScriptTokenVariableType VariableType { get; private set; }

		public AIScriptVariableToken(AIScriptTokenVariableType variableType)
			: base(AIScriptTokenType.VARIABLE, 0f)
		{
			VariableType = variableType;
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptVariableToken(VariableType);
		}

		public override bool IsEqual(AIScriptTokenBase token)
		{
			var other = token as AIScriptVariableToken;
			return other != null && other.VariableType == VariableType;
		}
	}
}
