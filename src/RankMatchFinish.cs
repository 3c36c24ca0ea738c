/// <summary>
/// HeaderData subclass carrying a RankMatchFinishDetail payload in its data field.
/// </summary>
public class RankMatchFinish : HeaderData
{
	public RankMatchFinishDetail data;
}
