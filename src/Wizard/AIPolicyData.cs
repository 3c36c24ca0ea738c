using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One policy of an AI style: a way of weighing plays (Type), when it holds and its argument.
	/// </summary>
	public class AIPolicyData
	{
		public AIPolicyType PolicyType { get; private set; }

		public AIConditionExpressions Condition { get; private set; }

		public AIScriptArgumentExpressions Argument { get; private set; }

		public AIPolicyData(AIPolicyType policyType, string condition, string argument)
		{
			PolicyType = policyType;
			Condition = new AIConditionExpressions(condition);
			Argument = AIPlayTagInitializingUtility.CreatePolicyArgument(policyType, argument);
		}

		public bool CheckCondition(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			return Condition.CheckCondition(owner, playPtn, field, situation);
		}

		/// <summary>
		/// The value of the policy's first argument for the owner.
		/// </summary>
		public float EvalArg(AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation = null)
		{
			AIPolishConvertedExpression expression = Argument.GetExpression(0);
			return expression == null ? 0f : expression.EvalArg(owner, playPtn, field, situation);
		}
	}
}
