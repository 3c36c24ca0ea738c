/// <summary>
/// Fills a record from seven columns in declared order; only this constructor can set its
/// properties. stamp_id, stamp_series_id and stamp_job_id go through int.Parse. The private index
/// field is the column cursor, starting at zero and used only during construction.
/// </summary>
public class ZenvalorEmotionData
{
    public int stamp_id { get; private set; }

    public string stamp_name { get; private set; }

    public string chat_path { get; private set; }

    public string list_path { get; private set; }

    public string stamp_description { get; private set; }

    public int stamp_series_id { get; private set; }

    public int stamp_job_id { get; private set; }

    public ZenvalorEmotionData(string[] columns)
    {
        this.stamp_id = int.Parse(columns[this.index++]);
        this.stamp_name = columns[this.index++];
        this.chat_path = columns[this.index++];
        this.list_path = columns[this.index++];
        this.stamp_description = columns[this.index++];
        this.stamp_series_id = int.Parse(columns[this.index++]);
        this.stamp_job_id = int.Parse(columns[this.index++]);
    }

    private int index;
}
