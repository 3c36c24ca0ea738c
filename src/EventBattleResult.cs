/// <summary>
/// The outcome of a battle: a loss, a win, or no contest.
/// </summary>
public enum EventBattleResult
{
	Lose,
	Win,
	NoContest
}
