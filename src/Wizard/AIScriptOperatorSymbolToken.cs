namespace Wizard
{
	/// <summary>
	/// An operator (arithmetic, comparison, AND/OR, MAX/MIN) or a bracket or comma of an AI script.
	/// </summary>
	public class AIScriptOperatorSymbolToken : AIScriptTokenBase
	{
		public AIScriptOperatorSymbolToken(AIScriptTokenType type)
			: base(type, 0f)
		{
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptOperatorSymbolToken(Type);
		}

		public bool IsBracketOrComma
		{
			get { return Type == AIScriptTokenType.LEFT_BLACKET || Type == AIScriptTokenType.RIGHT_BLACKET || Type == AIScriptTokenType.COMMA; }
		}

		/// <summary>
		/// Applies the operator to two values; comparisons and AND/OR give 1 for true and 0 for false.
		/// </summary>
		public float Calculate(float left, float right)
		{
			switch (Type)
			{
			case AIScriptTokenType.PLUS:
				return left + right;
			case AIScriptTokenType.MINUS:
				return left - right;
			case AIScriptTokenType.MULTI:
				return left * right;
			case AIScriptTokenType.DIV:
				return right == 0f ? 0f : left / right;
			case AIScriptTokenType.REMAIN:
				return right == 0f ? 0f : (int)left % (int)right;
			case AIScriptTokenType.MORE_THAN:
				return left > right ? 1f : 0f;
			case AIScriptTokenType.LESS_THAN:
				return left < right ? 1f : 0f;
			case AIScriptTokenType.MORE_EQUAL:
				return left >= right ? 1f : 0f;
			case AIScriptTokenType.LESS_EQUAL:
				return left <= right ? 1f : 0f;
			case AIScriptTokenType.EQUAL:
				return left == right ? 1f : 0f;
			case AIScriptTokenType.MAX:
				return left > right ? left : right;
			case AIScriptTokenType.MIN:
				return left < right ? left : right;
			case AIScriptTokenType.AND:
				return (left > 0f && right > 0f) ? 1f : 0f;
			case AIScriptTokenType.OR:
				return (left > 0f || right > 0f) ? 1f : 0f;
			default:
				return 0f;
			}
		}
	}
}
