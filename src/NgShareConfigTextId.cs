/// <summary>
/// Share text ids numbered from 1, so Ranking is 1 and ContestQuizzes is 21.
/// </summary>
public enum NgShareConfigTextId
{
	Ranking = 1,
	CardEdit,
	BattleReplay,
	Arena,
	Profile,
	CardPack,
	GaCha,
	CardList,
	BattleResult,
	BattleResultStatics,
	OffLine,
	CardDetail,
	TwoPickWin0,
	TwoPickWin1,
	TwoPickWin2,
	TwoPickWin3,
	TwoPickWin4,
	TwoPickWin5,
	FriendCode,
	FriendRecruit,
	ContestQuizzes
}
