namespace Wizard
{
	/// <summary>
	/// Gives the owner an ability keyword (GUARD, RUSH, QUICK, KILLER, DRAIN...).
	/// </summary>
	public class AIGiveSkill : AIScriptArgumentExpressions
	{
		public AIGiveSkill(string text) : base(text) { }

		public AIScriptTokenArgType GetSkillType()
		{
			return _exprList.Count > 0 ? AIPlayTagInitializingUtility.CreateSingleArgType(_exprList[0], null) : AIScriptTokenArgType.NONE;
		}
	}
}
