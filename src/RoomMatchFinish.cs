/// <summary>
/// HeaderData subclass carrying a RoomMatchFinishDetail payload in its data field.
/// </summary>
public class RoomMatchFinish : HeaderData
{
	public RoomMatchFinishDetail data;
}
