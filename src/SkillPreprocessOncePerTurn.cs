/*
 * Lets a skill run at most once per turn: Execute stores both players' turn counters, and
 * CanExecute refuses while both still match.
 */
using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The skill runs at most once in a turn.
/// </summary>
public class SkillPreprocessOncePerTurn : SkillPreprocessBase
{
	/// <summary>
	/// Both start at -1, so nothing counts as executed until Execute stores real counters.
	/// </summary>
	private int _executedSelfTurn = -1;
	private int _executedOpponentTurn = -1;

	public SkillPreprocessOncePerTurn(SkillBase skill) : base(skill)
	{
	}

	/// <summary>
	/// Both counters must match, so a change in either player's turn counter counts as a new turn.
	/// </summary>
	private bool IsExecutedThisTurn()
	{
		return _executedSelfTurn == _skill.SkillPrm.selfBattlePlayer.Turn && _executedOpponentTurn == _skill.SkillPrm.opponentBattlePlayer.Turn;
	}

	public override bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		return !IsExecutedThisTurn();
	}

	public override VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		_executedSelfTurn = _skill.SkillPrm.selfBattlePlayer.Turn;
		_executedOpponentTurn = _skill.SkillPrm.opponentBattlePlayer.Turn;
		return NullVfx.GetInstance();
	}
}
