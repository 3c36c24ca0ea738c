/// <summary>
/// HeaderData subclass carrying a RankingInfoDetail payload in its data field.
/// </summary>
public class RankingInfo : HeaderData
{
	public RankingInfoDetail data;
}
