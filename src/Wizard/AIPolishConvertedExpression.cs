using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One expression of an AI script, kept in Polish (postfix) order and evaluated for a card on a
	/// field.
	/// </summary>
	public class AIPolishConvertedExpression
	{
		public string Text { get; private set; }

		public List<AIScriptTokenBase> TokenList { get; private set; }

		public bool IsEmpty
		{
			get { return TokenList.Count == 0; }
		}

		/// <summary>
		/// Whether the expression calls one of the EVAL_ functions, which simulate effects.
		/// </summary>
		public bool IsHoldingEVAL
		{
			get
			{
				for (int i = 0; i < TokenList.Count; i++)
				{
					var func = TokenList[i] as AIScriptFunctionToken;
					if (func != null && func.FuncType.ToString().StartsWith("EVAL_"))
					{
						return true;
					}
				}
				return false;
			}
		}

		public AIPolishConvertedExpression(string text)
		{
			Text = text ?? string.Empty;
			TokenList = AIScriptParser.ConvertToPolish(Text);
		}

		public AIPolishConvertedExpression(List<AIScriptTokenBase> polishTokens)
		{
			Text = string.Empty;
			TokenList = polishTokens;
		}

		public AIPolishConvertedExpression Clone()
		{
			var tokens = new List<AIScriptTokenBase>(TokenList.Count);
			for (int i = 0; i < TokenList.Count; i++)
			{
				tokens.Add(TokenList[i].Clone());
			}
			return new AIPolishConvertedExpression(tokens) { Text = Text };
		}

		/// <summary>
		/// The value of the expression for the owner on the field. Keywords count as their number
		/// and ids as the id; an empty expression is 0.
		/// </summary>
		public float EvalArg(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			if (TokenList.Count == 0)
			{
				return 0f;
			}
			var stack = new Stack<AIScriptTokenBase>();
			for (int i = 0; i < TokenList.Count; i++)
			{
				AIScriptTokenBase token = TokenList[i];
				switch (token.Type)
				{
				case AIScriptTokenType.NUMERIC:
				case AIScriptTokenType.ARG:
				case AIScriptTokenType.ID:
					stack.Push(token);
					break;
				case AIScriptTokenType.VARIABLE:
					stack.Push(new AIScriptNumericToken(AIScriptEvaluator.GetVariable(((AIScriptVariableToken)token).VariableType, owner, playPtn, field, situation)));
					break;
				case AIScriptTokenType.FUNC:
					stack.Push(new AIScriptNumericToken(CallFunction(token, stack, owner, playPtn, field, situation)));
					break;
				default:
					var symbol = token as AIScriptOperatorSymbolToken;
					if (symbol == null || stack.Count == 0)
					{
						break;
					}
					float right = stack.Pop().Value;
					float left = stack.Count > 0 ? stack.Pop().Value : 0f;
					stack.Push(new AIScriptNumericToken(symbol.Calculate(left, right)));
					break;
				}
			}
			return stack.Count > 0 ? stack.Peek().Value : 0f;
		}

		private static float CallFunction(AIScriptTokenBase token, Stack<AIScriptTokenBase> stack, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			var func = token as AIScriptFunctionToken;
			if (func == null)
			{
				var calculation = token as AIScriptCalculationToken;
				return calculation != null ? calculation.Value : 0f;
			}
			var args = new List<AIScriptTokenBase>(func.ArgumentCount);
			for (int i = 0; i < func.ArgumentCount && stack.Count > 0; i++)
			{
				args.Add(stack.Pop());
			}
			args.Reverse();
			return AIScriptEvaluator.CallFunction(func.FuncType, args, owner, playPtn, field, situation);
		}

		/// <summary>
		/// The id the expression names: the id token it starts with, or else its value.
		/// </summary>
		public int EvalID()
		{
			if (TokenList.Count > 0)
			{
				var id = TokenList[0] as AIScriptIDToken;
				if (id != null)
				{
					return id.ID;
				}
				if (TokenList.Count == 1)
				{
					return (int)TokenList[0].Value;
				}
			}
			return -1;
		}

		/// <summary>
		/// True when the expression computes a number, rather than being a lone keyword or id.
		/// </summary>
		public bool IsMathematicExpress()
		{
			if (TokenList.Count == 0)
			{
				return false;
			}
			if (TokenList.Count == 1)
			{
				return !(TokenList[0] is AIScriptArgumentToken) && !(TokenList[0] is AIScriptIDToken);
			}
			return true;
		}

		/// <summary>
		/// True for an empty expression or the constant 0.
		/// </summary>
		public bool IsZeroOrNone()
		{
			return TokenList.Count == 0 || (TokenList.Count == 1 && TokenList[0] is AIScriptNumericToken && TokenList[0].Value == 0f);
		}
	}
}
