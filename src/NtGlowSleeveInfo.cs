/// <summary>
/// Pairs a sleeve id with a glow sleeve id and a cost.
/// </summary>
public class NtGlowSleeveInfo
{
	public long sleeve_id;

	public long glow_sleeve_id;

	public int cost;
}
