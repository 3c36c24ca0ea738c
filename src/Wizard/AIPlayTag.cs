using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One tag of a card's AI data: what kind of help it gives the AI (Type), when it holds
	/// (condition) and its arguments.
	/// </summary>
	public class AIPlayTag
	{
		/// <summary>
		/// A tag is written as this many words: name, condition, arguments.
		/// </summary>
		public const int TAG_WORDS_LENTGH = 3;

		public AIPlayTagType Type { get; private set; }

		public AIConditionExpressions Condition { get; private set; }

		public AIScriptArgumentExpressions ArgumentExpressions { get; private set; }

		public AIPlayTag(AIPlayTagType type, string condition, string argument)
		{
			Type = type;
			Condition = new AIConditionExpressions(condition);
			ArgumentExpressions = AIPlayTagInitializingUtility.CreateArgumentExpressions(type, argument);
		}

		public bool CheckCondition(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			return Condition.CheckCondition(owner, playPtn, field, situation);
		}

		/// <summary>
		/// The value of the argument at the index for the owner.
		/// </summary>
		public float EvalArg(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null, int argIndex = 0)
		{
			AIPolishConvertedExpression expression = ArgumentExpressions.GetExpression(argIndex);
			return expression == null ? 0f : expression.EvalArg(owner, playPtn, field, situation);
		}

		/// <summary>
		/// The id the argument at the index names.
		/// </summary>
		public int EvalID(int argIndex)
		{
			AIPolishConvertedExpression expression = ArgumentExpressions.GetExpression(argIndex);
			return expression == null ? -1 : expression.EvalID();
		}

		/// <summary>
		/// Whether an argument simulates an effect (calls an EVAL_ function).
		/// </summary>
		public bool IsHoldingEVAL()
		{
			for (int i = 0; i < ArgumentExpressions.ExpressionCount; i++)
			{
				if (ArgumentExpressions.GetExpression(i).IsHoldingEVAL)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tags that act when their owner leaves play by destruction.
		/// </summary>
		public bool IsLastwordTag()
		{
			switch (Type)
			{
			case AIPlayTagType.LastwordToken:
			case AIPlayTagType.LastwordBuff:
			case AIPlayTagType.LastwordDestroy:
			case AIPlayTagType.LastwordDamage:
			case AIPlayTagType.LastwordHeal:
			case AIPlayTagType.LastwordMetamorphose:
			case AIPlayTagType.LastwordBanish:
			case AIPlayTagType.LastwordDraw:
			case AIPlayTagType.LastwordAddDeck:
			case AIPlayTagType.LastwordReanimate:
			case AIPlayTagType.LastwordAttachTag:
				return true;
			default:
				return false;
			}
		}

		public bool IsAttachTag()
		{
			return AIPlayTagType.AttachTag_Start < Type && Type < AIPlayTagType.AttachTag_End;
		}
	}
}
