/// <summary>
/// HeaderData subclass carrying a RoomBattleMatchingDetail payload in its data field.
/// </summary>
public class RoomBattleMatching : HeaderData
{
	public RoomBattleMatchingDetail data;
}
