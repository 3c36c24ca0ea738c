using System.Collections.Generic;

/// <summary>
/// What skills have given a card that others read without changing it.
/// </summary>
public interface ISkillApplyInformation
{
	/// <summary>
	/// The skills the card repeats at a timing ("when_play", "when_destroy").
	/// </summary>
	List<RepeatSkillInfo> RepeatSkillTimingList { get; }
}
