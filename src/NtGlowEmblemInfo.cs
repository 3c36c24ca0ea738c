/// <summary>
/// Pairs an emblem id with a glow emblem id and a cost.
/// </summary>
public class NtGlowEmblemInfo
{
	public long emblem_id;

	public long glow_emblem_id;

	public int cost;
}
