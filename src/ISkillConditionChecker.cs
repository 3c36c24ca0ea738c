using Wizard;

/// <summary>
/// A condition a skill must meet to run. IsRightPrePlay judges the state before the card is played.
/// </summary>
public interface ISkillConditionChecker
{
	bool IsRight(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false);

	bool IsRightPrePlay(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false);
}
