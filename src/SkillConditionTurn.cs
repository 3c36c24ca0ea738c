/*
 * Met when whether it is the self side's turn equals a flag fixed at construction. "true", "self"
 * or "me" make the flag true, and any other text, null included, makes it false. The pre-play
 * check gives the same answer as IsRight.
 */
using Wizard;

/// <summary>
/// Whose turn it must be: the owner's ("self" or "true") or the other side's.
/// </summary>
public class SkillConditionTurn : ISkillConditionChecker
{
	private readonly BattleCardBase _ownerCard;

	public bool judgeFlg { get; private set; }

	public SkillConditionTurn(BattleCardBase ownerCard, string flg)
	{
		_ownerCard = ownerCard;
		judgeFlg = flg == "true" || flg == SkillFilterCreator.ContentKeyword.self.ToStringCustom() || flg == SkillFilterCreator.ContentKeyword.me.ToStringCustom();
	}

	public bool IsRight(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
	{
		// With "op" as the flag, judgeFlg is false, so the condition holds only while it is not
		// the self side's turn.
		return playerInfoPair.ReadOnlySelf.IsSelfTurn == judgeFlg;
	}

	public bool IsRightPrePlay(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
	{
		return IsRight(playerInfoPair, option);
	}
}
