/*
 * A script token whose value comes from a delegate, either passed in or built from a postfix token
 * list. In that list, numeric, argument and ID tokens are operands, and each operator token
 * combines the top two stack entries. Operand values come from VariableProcesses, which must be
 * set before Value is read.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
	public class AIScriptCalculationToken : AIScriptTokenBase
	{
		public Func<float> Expression;

		public Func<AIScriptTokenBase, float> VariableProcesses;

		public override float Value => this.Expression();

		public AIScriptCalculationToken(List<AIScriptTokenBase> tokens)
			: base(AIScriptTokenType.FUNC, 0f)
		{
			this.CreateExpression(tokens);
		}

		public AIScriptCalculationToken(Func<float> expression)
			: base(AIScriptTokenType.FUNC, 0f)
		{
			this.Expression = expression;
		}

		private void CreateExpression(List<AIScriptTokenBase> tokens)
		{
			Stack<AIScriptTokenBase> stack = new Stack<AIScriptTokenBase>();
			for (int i = 0; i < tokens.Count; i++)
			{
				AIScriptTokenBase token = tokens[i];
				if (token is AIScriptNumericToken || token is AIScriptArgumentToken || token is AIScriptIDToken)
				{
					stack.Push(token);
					continue;
				}
				if (!(token is AIScriptOperatorSymbolToken))
				{
					continue;
				}
				// Pops right before left because postfix order pushes the left operand first; with
				// fewer than two entries on the stack, Pop throws.
				AIScriptTokenBase right = stack.Pop();
				AIScriptTokenBase left = stack.Pop();
				Func<float> expression = delegate
				{
					float leftValue = this.VariableProcesses(left);
					float rightValue = this.VariableProcesses(right);
					// Only OR and AND are evaluated, treating values above zero as true and giving
					// 1 or 0; any other operator gives 0.
					return token.Type switch
					{
						AIScriptTokenType.OR => (!(leftValue > 0f) && !(rightValue > 0f)) ? 0f : 1f, 
						AIScriptTokenType.AND => (leftValue > 0f && rightValue > 0f) ? 1f : 0f, 
						_ => 0f, 
					};
				};
				// Pushes the combined result so a later operator can use it as an operand, as in
				// "a b OR c AND".
				stack.Push(new AIScriptCalculationToken(expression));
			}
			// The built expression is kept only when exactly one entry remains and it is a
			// calculation token; otherwise Expression stays unset.
			if (stack.Count <= 1 && stack.Count > 0 && stack.Pop() is AIScriptCalculationToken calculationToken)
			{
				this.Expression = calculationToken.Expression;
			}
		}
	}
}
