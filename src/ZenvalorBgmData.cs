/// <summary>
/// Fills one record from five columns in fixed order: id, bgm_id, bgm_name, series_id, series_name.
/// int.Parse throws on a non-integer id or series_id, and fewer than five columns throws.
/// </summary>
public class ZenvalorBgmData
{
    public ZenvalorBgmData(string[] columns)
    {
        int index = 0;
        this.id = int.Parse(columns[index++]);
        this.bgm_id = columns[index++];
        this.bgm_name = columns[index++];
        this.series_id = int.Parse(columns[index++]);
        this.series_name = columns[index++];
    }

    public int id;

    public string bgm_id;

    public string bgm_name;

    public int series_id;

    public string series_name;
}
