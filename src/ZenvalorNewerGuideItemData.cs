/// <summary>
/// A plain settable record with no constructor logic or checks. Nothing ties is_complete to
/// require_number, total_count or the star counts, so callers must keep them consistent.
/// </summary>
public class ZenvalorNewerGuideItemData
{
    public int misson_id { get; set; }

    public int misson_type { get; set; }

    public int require_number { get; set; }

    public int total_count { get; set; }

    public string title { get; set; }

    public int reward_type { get; set; }

    public int reward_id { get; set; }

    public int reward_number { get; set; }

    public int chara_id { get; set; }

    public int total_star_number { get; set; }

    public int have_star_number { get; set; }

    public bool is_complete { get; set; }
}
