namespace Wizard
{
	/// <summary>
	/// How often a skill may still fire: the skill's index, the id of the card that owns the skill,
	/// how often it may fire in a turn (-1 for no limit) and whose turn start resets the count.
	/// </summary>
	public class AIActivateCountTagArgument : AIScriptArgumentExpressions
	{
		protected const int SKILL_INDEX_INDEX = 0;
		protected const int SKILL_OWNER_INDEX = 1;
		protected const int TURN_MAX_INDEX = 2;
		protected const int RESET_SIDE_INDEX = 3;
		protected const int FIXED_ARGUMENT_COUNT = 4;

		public int SkillIndex { get; private set; }

		public int SkillOwnerId { get; private set; }

		public int TurnMaxActivateCount { get; private set; }

		public AIScriptTokenArgType ResetSideType { get; private set; }

		public AIActivateCountTagArgument(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			SkillIndex = _exprList.Count > SKILL_INDEX_INDEX ? (int)_exprList[SKILL_INDEX_INDEX].EvalArg(null, null, null) : 0;
			SkillOwnerId = _exprList.Count > SKILL_OWNER_INDEX ? _exprList[SKILL_OWNER_INDEX].EvalID() : -1;
			TurnMaxActivateCount = _exprList.Count > TURN_MAX_INDEX ? (int)_exprList[TURN_MAX_INDEX].EvalArg(null, null, null) : -1;
			AIScriptTokenArgType side;
			ResetSideType = _exprList.Count > RESET_SIDE_INDEX && IsSideTokenArgType(_exprList[RESET_SIDE_INDEX], out side) ? side : AIScriptTokenArgType.NONE;
		}
	}
}
