namespace Wizard
{
	/// <summary>
	/// A function call of an AI script; in the converted expression it follows its arguments.
	/// </summary>
	public class AIScriptFunctionToken : AIScriptTokenBase
	{
		public AIScriptTokenFuncType FuncType { get; private set; }

		public int ArgumentCount { get; set; }

		public AIScriptFunctionToken(AIScriptTokenFuncType funcType, int argumentCount)
			: base(AIScriptTokenType.FUNC, 0f)
		{
			FuncType = funcType;
			ArgumentCount = argumentCount;
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptFunctionToken(FuncType, ArgumentCount);
		}

		public override bool IsEqual(AIScriptTokenBase token)
		{
			var other = token as AIScriptFunctionToken;
			return other != null && other.FuncType == FuncType && other.ArgumentCount == ArgumentCount;
		}
	}
}
