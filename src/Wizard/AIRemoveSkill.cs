namespace Wizard
{
	/// <summary>
	/// The owner loses abilities: which (ALL, KILLER...) and when (a WHEN_ keyword).
	/// </summary>
	public class AIRemoveSkill : AIScriptArgumentExpressions
	{
		public AIScriptTokenArgType RemoveSkillType { get; private set; }

		public AIScriptTokenArgType Timing { get; private set; }

		public AIRemoveSkill(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			RemoveSkillType = _exprList.Count > 0 ? AIPlayTagInitializingUtility.CreateSingleArgType(_exprList[0], null) : AIScriptTokenArgType.NONE;
			AIScriptTokenArgType timing;
			Timing = _exprList.Count > 1 && IsTimingTokenArgType(_exprList[1], out timing) ? timing : AIScriptTokenArgType.NONE;
		}
	}
}
