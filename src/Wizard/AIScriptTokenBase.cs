/*
 * A base script token holding a type and a numeric value, with a precedence rank per type, a copy
 * method and equality by type and value.
 */
namespace Wizard
{
	public class AIScriptTokenBase
	{
		public AIScriptTokenType Type { get; private set; }

		/// <summary>
		/// This is virtual so subclasses such as the calculation token can compute the value on
		/// read, in which case the stored value goes unused.
		/// </summary>
		public virtual float Value { get; private set; }

		public int Priority
		{
			get
			{
				// For example, MULTI ranks 2 above PLUS at 0, and comparisons at -1 sit between
				// AND at -2 and the arithmetic operators. Unlisted types share 0 with PLUS and
				// MINUS.
				switch (Type)
				{
				case AIScriptTokenType.OR:
					return -3;
				case AIScriptTokenType.AND:
					return -2;
				case AIScriptTokenType.PLUS:
				case AIScriptTokenType.MINUS:
					return 0;
				case AIScriptTokenType.MULTI:
				case AIScriptTokenType.DIV:
				case AIScriptTokenType.REMAIN:
					return 2;
				case AIScriptTokenType.MORE_THAN:
				case AIScriptTokenType.LESS_THAN:
				case AIScriptTokenType.MORE_EQUAL:
				case AIScriptTokenType.LESS_EQUAL:
				case AIScriptTokenType.EQUAL:
					return -1;
				case AIScriptTokenType.MAX:
				case AIScriptTokenType.MIN:
					return 3;
				case AIScriptTokenType.FUNC:
					return 6;
				default:
					return 0;
				}
			}
		}

		protected AIScriptTokenBase(AIScriptTokenType type, float value)
		{
			Type = type;
			Value = value;
		}

		public virtual AIScriptTokenBase Clone()
		{
			// Always builds a plain base token, so a subclass that does not override this loses
			// its subtype.
			return new AIScriptTokenBase(Type, Value);
		}

		public virtual bool IsEqual(AIScriptTokenBase token)
		{
			// Reads Value through the virtual getter, so a calculation token runs its expression
			// here; a null argument throws.
			return Type == token.Type && Value == token.Value;
		}
	}
}
