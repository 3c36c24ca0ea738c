/// <summary>
/// The offline fast competition room's states by the names the code gives them: entry is the
/// room still taking its players, before the count down.
/// </summary>
public static class OCFastState
{
	public const OCFastCompetitionManager.RoomStateType entry = OCFastCompetitionManager.RoomStateType.ROOM_STATE_INIT;
}
