using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The arguments of a tag or policy: a comma-separated list of expressions. Subclasses give the
	/// expressions their meaning and run the effect on a virtual field.
	/// </summary>
	public class AIScriptArgumentExpressions
	{
		/// <summary>
		/// The keywords that name a kind of damage.
		/// </summary>
		public static readonly List<AIScriptTokenArgType> DAMAGE_TYPE_ARGS = new List<AIScriptTokenArgType>
		{
			AIScriptTokenArgType.ALL,
			AIScriptTokenArgType.SKILL_DAMAGE,
			AIScriptTokenArgType.SPELL,
			AIScriptTokenArgType.ATTACKER,
		};

		private static readonly AIScriptTokenArgType[] SELECT_TYPES = new[]
		{
			AIScriptTokenArgType.RANDOM_SELECT,
			AIScriptTokenArgType.ALL_SELECT,
			AIScriptTokenArgType.TARGET_SELECT,
			AIScriptTokenArgType.RANDOM_MULTI_SELECT,
			AIScriptTokenArgType.SECOND_TARGET_SELECT,
			AIScriptTokenArgType.REVERSE_TARGET,
		};

		protected List<AIPolishConvertedExpression> _exprList = new List<AIPolishConvertedExpression>();

		public string Text { get; private set; }

		/// <summary>
		/// The select types this argument accepts; null accepts every select type.
		/// </summary>
		public AIScriptTokenArgType[] LegalSelecyTypes { get; protected set; }

		public int ExpressionCount
		{
			get { return _exprList.Count; }
		}

		public AIScriptArgumentExpressions(string text)
		{
			Text = text ?? string.Empty;
			CreateLegalSelectTypes();
			InitExpressions(Text);
		}

		protected virtual void CreateLegalSelectTypes()
		{
		}

		protected virtual void InitExpressions(string text)
		{
			InitExprList(text);
		}

		protected void InitExprList(string text)
		{
			_exprList = new List<AIPolishConvertedExpression>();
			List<string> parts = AIScriptParser.SplitArguments(text);
			// A blank argument list has no expressions; a blank place inside a list keeps its slot.
			if (parts.Count == 1 && parts[0].Length == 0)
			{
				return;
			}
			for (int i = 0; i < parts.Count; i++)
			{
				_exprList.Add(new AIPolishConvertedExpression(parts[i]));
			}
		}

		public AIPolishConvertedExpression GetExpression(int index)
		{
			return (0 <= index && index < _exprList.Count) ? _exprList[index] : null;
		}

		/// <summary>
		/// The value of the expression at the index; 0 when there is none.
		/// </summary>
		public float EvalArg(int index, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			AIPolishConvertedExpression expression = GetExpression(index);
			return expression == null ? 0f : expression.EvalArg(owner, playPtn, field, situation);
		}

		/// <summary>
		/// Runs the effect for the owner on the field. An argument list with no effect of its own
		/// changes nothing.
		/// </summary>
		public virtual void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
		}

		/// <summary>
		/// The ids of other cards in play this argument reads; the owner alone needs none.
		/// </summary>
		public virtual List<int> GetReferringOtherInplayIds()
		{
			List<int> ids = null;
			for (int i = 0; i < _exprList.Count; i++)
			{
				List<AIScriptTokenBase> tokens = _exprList[i].TokenList;
				for (int j = 0; j < tokens.Count; j++)
				{
					var id = tokens[j] as AIScriptIDToken;
					if (id != null)
					{
						ids = AIParamQuery.AddElementToList(id.ID, ids, false);
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Filters made of expressions: a single keyword stays a keyword; keywords joined by AND/OR
		/// become one combined filter. Blank expressions give no filter.
		/// </summary>
		protected List<AIScriptTokenBase> GetFilters(List<AIPolishConvertedExpression> expressions)
		{
			var filters = new List<AIScriptTokenBase>();
			if (expressions == null)
			{
				return filters;
			}
			for (int i = 0; i < expressions.Count; i++)
			{
				List<AIScriptTokenBase> tokens = expressions[i].TokenList;
				if (tokens.Count == 0)
				{
					continue;
				}
				if (tokens.Count == 1)
				{
					filters.Add(tokens[0]);
				}
				else
				{
					filters.Add(new AIScriptCalculationToken(tokens));
				}
			}
			return filters;
		}

		protected static bool GetSingleArgType(AIPolishConvertedExpression expression, out AIScriptTokenArgType argType)
		{
			argType = AIScriptTokenArgType.NONE;
			if (expression == null || expression.TokenList.Count != 1)
			{
				return false;
			}
			var token = expression.TokenList[0] as AIScriptArgumentToken;
			if (token == null)
			{
				return false;
			}
			argType = token.ArgumentType;
			return true;
		}

		/// <summary>
		/// ALLY, OPPONENT or BOTH.
		/// </summary>
		protected bool IsSideTokenArgType(AIPolishConvertedExpression expression, out AIScriptTokenArgType argType)
		{
			return GetSingleArgType(expression, out argType)
				&& (argType == AIScriptTokenArgType.ALLY || argType == AIScriptTokenArgType.OPPONENT || argType == AIScriptTokenArgType.BOTH);
		}

		/// <summary>
		/// A WHEN_ keyword: when the effect happens.
		/// </summary>
		protected bool IsTimingTokenArgType(AIPolishConvertedExpression expression, out AIScriptTokenArgType argType)
		{
			return GetSingleArgType(expression, out argType)
				&& AIScriptTokenArgType.WHEN_PLAY <= argType && argType <= AIScriptTokenArgType.WHEN_ATTACH;
		}

		/// <summary>
		/// A select type this argument accepts.
		/// </summary>
		protected bool IsLegalSelectType(AIPolishConvertedExpression expression, out AIScriptTokenArgType argType)
		{
			if (!GetSingleArgType(expression, out argType))
			{
				return false;
			}
			AIScriptTokenArgType[] legal = LegalSelecyTypes ?? SELECT_TYPES;
			for (int i = 0; i < legal.Length; i++)
			{
				if (legal[i] == argType)
				{
					return true;
				}
			}
			argType = AIScriptTokenArgType.NONE;
			return false;
		}
	}
}
