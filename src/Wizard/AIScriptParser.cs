/*
 * Turns the text of AI data into values: table cells into ints, floats and enum members, and
 * expression strings into token lists. ConvertToPolish runs two stages in order. First, Tokenize
 * scans characters left to right into tokens in written order, resolving words through three name
 * tables built once from the function, variable and argument enums. Then ToPolish reorders those
 * tokens by shunting-yard, so operands come before their operators and every call is emitted after
 * its arguments with its argument count set. SplitArguments cuts a comma list at top level so each
 * part can be converted on its own. The read-only name tables are the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Wizard
{
	/// <summary>
	/// Reads the AI data: numbers of the setting tables, and the expressions of tags and policies.
	/// An expression is written in infix form (numbers, + - * / %, comparisons, &amp;&amp; ||,
	/// brackets, MAX(a,b) MIN(a,b), functions NAME(args), variables, keywords with an optional
	/// leading '!' and ':bound', and ids as #number) and is converted to Polish (postfix) order.
	/// </summary>
	public static class AIScriptParser
	{
		/// <summary>
		/// Filled once, when the class is first used, with enum member names as keys.
		/// CreateNamedToken searches them with the upper-cased word, so a word only finds a member
		/// whose name is itself written in upper case.
		/// </summary>
		private static readonly Dictionary<string, AIScriptTokenVariableType> _variables = CreateNameTable<AIScriptTokenVariableType>();
		private static readonly Dictionary<string, AIScriptTokenFuncType> _functions = CreateNameTable<AIScriptTokenFuncType>();
		private static readonly Dictionary<string, AIScriptTokenArgType> _arguments = CreateNameTable<AIScriptTokenArgType>();

		private static Dictionary<string, T> CreateNameTable<T>() where T : struct
		{
			var table = new Dictionary<string, T>();
			foreach (T value in Enum.GetValues(typeof(T)))
			{
				table[value.ToString()] = value;
			}
			return table;
		}

		/// <summary>
		/// A whole number of a table cell; an empty or unreadable cell is 0.
		/// </summary>
		public static int ParseInt(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			int value;
			if (int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			float fValue;
			return float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? (int)fValue : 0;
		}

		/// <summary>
		/// Null, empty or unreadable text gives 0, the same default as ParseInt. Surrounding spaces
		/// are trimmed, and '.' is the decimal point whatever the machine's culture.
		/// </summary>
		public static float ParseFloat(string text)
		{
			float value;
			if (string.IsNullOrEmpty(text) || !float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return 0f;
			}
			return value;
		}

		/// <summary>
		/// Matching is case-sensitive. Enum.TryParse also accepts a number such as "999", so
		/// IsDefined is checked to refuse values that have no named member. Null or empty text
		/// returns false.
		/// </summary>
		public static bool TryParseEnum<T>(string text, out T value) where T : struct
		{
			value = default(T);
			return !string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), false, out value) && Enum.IsDefined(typeof(T), value);
		}

		/// <summary>
		/// Splits a list of expressions at the commas that are not inside brackets.
		/// </summary>
		public static List<string> SplitArguments(string text)
		{
			var result = new List<string>();
			if (text == null)
			{
				return result;
			}
			// Depth counts open brackets so that only top-level commas split: "MAX(a,b), c" gives
			// "MAX(a,b)" and "c", each trimmed.
			int depth = 0;
			var current = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
				}
				if (c == ',' && depth == 0)
				{
					result.Add(current.ToString().Trim());
					current.Length = 0;
					continue;
				}
				current.Append(c);
			}
			// The text after the last comma is always added, so "" yields one empty part and "a,"
			// yields "a" and an empty part. Only null gives an empty list.
			result.Add(current.ToString().Trim());
			return result;
		}

		/// <summary>
		/// The tokens of one expression in Polish (postfix) order.
		/// </summary>
		public static List<AIScriptTokenBase> ConvertToPolish(string text)
		{
			return ToPolish(Tokenize(text));
		}

		/// <summary>
		/// The tokens of one expression in the order they are written.
		/// </summary>
		public static List<AIScriptTokenBase> Tokenize(string text)
		{
			var tokens = new List<AIScriptTokenBase>();
			if (string.IsNullOrEmpty(text))
			{
				return tokens;
			}
			// Each branch below consumes one token and moves i past it. Anything that is not
			// whitespace, a number, an id or a word goes to AddSymbol, which returns how many
			// characters it used.
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}
				// A number may start with a digit, or with '.' followed by a digit, so ".5" reads
				// as 0.5. The run then takes every following digit and dot.
				if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					int start = i;
					while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
					{
						i++;
					}
					tokens.Add(new AIScriptNumericToken(ParseFloat(text.Substring(start, i - start))));
					continue;
				}
				// An id is '#' followed by digits: "#12" gives id 12, and a '#' with no digits
				// after it gives id 0 through ParseInt of an empty string.
				if (c == '#')
				{
					int start = ++i;
					while (i < text.Length && char.IsDigit(text[i]))
					{
						i++;
					}
					tokens.Add(new AIScriptIDToken(ParseInt(text.Substring(start, i - start))));
					continue;
				}
				// A word starts with a letter or '_', or with a '!' directly before one. The '!'
				// sets isReverse and is not part of the name.
				if (char.IsLetter(c) || c == '_' || (c == '!' && i + 1 < text.Length && (char.IsLetter(text[i + 1]) || text[i + 1] == '_')))
				{
					bool isReverse = c == '!';
					if (isReverse)
					{
						i++;
					}
					int start = i;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
					{
						i++;
					}
					string name = text.Substring(start, i - start);
					float bound = 0f;
					// An optional ':bound' follows the name directly and may carry a minus:
					// "NAME:-2.5" gives a bound of -2.5, and a bare ':' gives 0. Only argument
					// tokens keep the bound and the '!' flag.
					if (i < text.Length && text[i] == ':')
					{
						int boundStart = ++i;
						if (i < text.Length && text[i] == '-')
						{
							i++;
						}
						while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
						{
							i++;
						}
						bound = ParseFloat(text.Substring(boundStart, i - boundStart));
					}
					tokens.Add(CreateNamedToken(name, isReverse, bound));
					continue;
				}
				i += AddSymbol(text, i, tokens);
			}
			return tokens;
		}

		/// <summary>
		/// Matching ignores case, and the order of checks settles ties. The words MAX, MIN, AND and
		/// OR win over every table, then functions, then variables, then arguments. A function
		/// starts with 0 arguments; ToPolish sets the real count at its closing bracket. A word
		/// found nowhere throws FormatException, so one unknown word fails the whole expression.
		/// </summary>
		private static AIScriptTokenBase CreateNamedToken(string name, bool isReverse, float bound)
		{
			string upper = name.ToUpperInvariant();
			if (upper == "MAX")
			{
				return new AIScriptOperatorSymbolToken(AIScriptTokenType.MAX);
			}
			if (upper == "MIN")
			{
				return new AIScriptOperatorSymbolToken(AIScriptTokenType.MIN);
			}
			if (upper == "AND")
			{
				return new AIScriptOperatorSymbolToken(AIScriptTokenType.AND);
			}
			if (upper == "OR")
			{
				return new AIScriptOperatorSymbolToken(AIScriptTokenType.OR);
			}
			AIScriptTokenFuncType func;
			if (_functions.TryGetValue(upper, out func))
			{
				return new AIScriptFunctionToken(func, 0);
			}
			AIScriptTokenVariableType variable;
			if (_variables.TryGetValue(upper, out variable))
			{
				return new AIScriptVariableToken(variable);
			}
			AIScriptTokenArgType argument;
			if (_arguments.TryGetValue(upper, out argument))
			{
				return new AIScriptArgumentToken(argument, isReverse, bound);
			}
			throw new FormatException("Unknown word in AI script: " + name);
		}

		/// <summary>
		/// Returns the number of characters consumed so Tokenize can advance: two for "&gt;=",
		/// "&lt;=", "==", "&amp;&amp;" and "||", otherwise one. A single '=', '&amp;' or '|' means
		/// the same as its doubled form. Any other character throws FormatException.
		/// </summary>
		private static int AddSymbol(string text, int index, List<AIScriptTokenBase> tokens)
		{
			char c = text[index];
			char next = index + 1 < text.Length ? text[index + 1] : '\0';
			switch (c)
			{
			case '+':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.PLUS));
				return 1;
			case '-':
				// A minus with nothing to its left is a sign: "2*-3" reads as "2*-1*3".
				if (tokens.Count == 0 || IsOpening(tokens[tokens.Count - 1]))
				{
					// The sign becomes multiplication by -1, so ToPolish needs no unary operator.
					// For example, "(-x" turns into "( -1 * x".
					tokens.Add(new AIScriptNumericToken(-1f));
					tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.MULTI));
					return 1;
				}
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.MINUS));
				return 1;
			case '*':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.MULTI));
				return 1;
			case '/':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.DIV));
				return 1;
			case '%':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.REMAIN));
				return 1;
			case '(':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.LEFT_BLACKET));
				return 1;
			case ')':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.RIGHT_BLACKET));
				return 1;
			case ',':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.COMMA));
				return 1;
			case '>':
				tokens.Add(new AIScriptOperatorSymbolToken(next == '=' ? AIScriptTokenType.MORE_EQUAL : AIScriptTokenType.MORE_THAN));
				return next == '=' ? 2 : 1;
			case '<':
				tokens.Add(new AIScriptOperatorSymbolToken(next == '=' ? AIScriptTokenType.LESS_EQUAL : AIScriptTokenType.LESS_THAN));
				return next == '=' ? 2 : 1;
			case '=':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.EQUAL));
				return next == '=' ? 2 : 1;
			case '&':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.AND));
				return next == '&' ? 2 : 1;
			case '|':
				tokens.Add(new AIScriptOperatorSymbolToken(AIScriptTokenType.OR));
				return next == '|' ? 2 : 1;
			default:
				throw new FormatException("Unknown symbol in AI script: " + c);
			}
		}

		/// <summary>
		/// True for any operator symbol other than ')', including '(' and ','. So a minus after a
		/// number, id, variable, argument, function or ')' is read as subtraction.
		/// </summary>
		private static bool IsOpening(AIScriptTokenBase token)
		{
			var symbol = token as AIScriptOperatorSymbolToken;
			return symbol != null && (symbol.Type != AIScriptTokenType.RIGHT_BLACKET);
		}

		/// <summary>
		/// MAX and MIN are operator tokens but are written like calls, so both kinds are treated
		/// alike when brackets are matched.
		/// </summary>
		private static bool IsFunctionLike(AIScriptTokenBase token)
		{
			return token is AIScriptFunctionToken || token.Type == AIScriptTokenType.MAX || token.Type == AIScriptTokenType.MIN;
		}

		/// <summary>
		/// Shunting-yard: operands keep their order, operators follow their operands, and a
		/// function follows its arguments knowing how many it took.
		/// </summary>
		public static List<AIScriptTokenBase> ToPolish(List<AIScriptTokenBase> tokens)
		{
			var output = new List<AIScriptTokenBase>();
			var operators = new Stack<AIScriptTokenBase>();
			// Holds one counter per open bracket, pushed at '(' and popped at ')', so it stays
			// paired with the brackets on the operator stack. A bracket that opens a call starts
			// at 1 unless it is an empty "()", and each top-level comma adds 1.
			var argumentCounts = new Stack<int>();
			for (int i = 0; i < tokens.Count; i++)
			{
				AIScriptTokenBase token = tokens[i];
				bool nextIsBracket = i + 1 < tokens.Count && tokens[i + 1].Type == AIScriptTokenType.LEFT_BLACKET;
				// A function, MAX or MIN directly before '(' waits on the stack under its bracket.
				// A function without a bracket instead reaches the FUNC case and is output as an
				// operand.
				if (IsFunctionLike(token) && nextIsBracket)
				{
					operators.Push(token);
					continue;
				}
				switch (token.Type)
				{
				case AIScriptTokenType.LEFT_BLACKET:
					operators.Push(token);
					// IsCallBracket looks at the token under the bracket just pushed; Count > 1
					// ensures such a token exists.
					bool isCall = operators.Count > 1 && IsCallBracket(operators);
					argumentCounts.Push(isCall && !(i + 1 < tokens.Count && tokens[i + 1].Type == AIScriptTokenType.RIGHT_BLACKET) ? 1 : 0);
					break;
				case AIScriptTokenType.COMMA:
					// A comma ends one argument, so every operator inside that argument is emitted
					// before the count grows.
					while (operators.Count > 0 && operators.Peek().Type != AIScriptTokenType.LEFT_BLACKET)
					{
						output.Add(operators.Pop());
					}
					if (argumentCounts.Count > 0)
					{
						argumentCounts.Push(argumentCounts.Pop() + 1);
					}
					break;
				case AIScriptTokenType.RIGHT_BLACKET:
					while (operators.Count > 0 && operators.Peek().Type != AIScriptTokenType.LEFT_BLACKET)
					{
						output.Add(operators.Pop());
					}
					if (operators.Count > 0)
					{
						operators.Pop();
					}
					int count = argumentCounts.Count > 0 ? argumentCounts.Pop() : 0;
					// Trace of MAX(a,b): MAX and '(' are pushed with a count of 1, a is output,
					// the comma raises the count to 2, and b is output. Then ')' drops the bracket
					// and emits MAX, giving a b MAX.
					if (operators.Count > 0 && IsFunctionLike(operators.Peek()))
					{
						AIScriptTokenBase func = operators.Pop();
						var funcToken = func as AIScriptFunctionToken;
						if (funcToken != null)
						{
							// Only AIScriptFunctionToken records the count; MAX and MIN carry
							// none.
							funcToken.ArgumentCount = count;
						}
						output.Add(func);
					}
					break;
				case AIScriptTokenType.NUMERIC:
				case AIScriptTokenType.ARG:
				case AIScriptTokenType.ID:
				case AIScriptTokenType.VARIABLE:
				case AIScriptTokenType.FUNC:
					output.Add(token);
					break;
				default:
					// Pops while the top has equal or higher priority, so operators of equal
					// priority group from the left: "a-b-c" becomes a b - c -. The loop never pops
					// past a '(' or a waiting function token.
					while (operators.Count > 0 && operators.Peek().Type != AIScriptTokenType.LEFT_BLACKET && !IsPendingFunction(operators.Peek()) && operators.Peek().Priority >= token.Priority)
					{
						output.Add(operators.Pop());
					}
					operators.Push(token);
					break;
				}
			}
			// Operators still on the stack are emitted in stack order, and any '(' that was never
			// closed is dropped without error.
			while (operators.Count > 0)
			{
				AIScriptTokenBase token = operators.Pop();
				if (token.Type != AIScriptTokenType.LEFT_BLACKET)
				{
					output.Add(token);
				}
			}
			return output;
		}

		/// <summary>
		/// Takes the '(' off briefly to see the token beneath it, then pushes it back, so the stack
		/// is left as it was.
		/// </summary>
		private static bool IsCallBracket(Stack<AIScriptTokenBase> operators)
		{
			AIScriptTokenBase bracket = operators.Pop();
			bool isCall = operators.Count > 0 && IsFunctionLike(operators.Peek());
			operators.Push(bracket);
			return isCall;
		}

		private static bool IsPendingFunction(AIScriptTokenBase token)
		{
			return token is AIScriptFunctionToken;
		}
	}
}
