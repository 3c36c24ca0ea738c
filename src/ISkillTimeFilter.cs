using Wizard;

/// <summary>
/// Chooses whether a condition is judged on the present state or on the state kept from before.
/// </summary>
public interface ISkillTimeFilter
{
	BattlePlayerReadOnlyInfoPair Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair);
}
