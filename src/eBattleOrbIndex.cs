/// <summary>
/// The parts of one battle orb of the arena screens: its effect objects and its labels.
/// </summary>
public enum eBattleOrbObjIndex
{
	BATTLE_EFF_OBJ_INDEX_WIN = 0,
	BATTLE_EFF_OBJ_INDEX_LOSE = 1,
}

public enum eBattleOrbTextIndex
{
	BATTLE_NUM = 0,
	BATTLE_WIN_END = 1,
	BATTLE_LOSE_END = 2,
}
