/// <summary>
/// The card rarities by the master's numbers: bronze (N) 1 to legend (RR) 4.
/// </summary>
public static class BuffConverter
{
	public enum Rarity
	{
		N = 1,
		R = 2,
		SR = 3,
		RR = 4,
	}
}
