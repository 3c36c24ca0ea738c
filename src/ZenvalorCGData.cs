/// <summary>
/// Fills one record from sixteen columns, read strictly in field order from index 0. id,
/// mission_id, section_id, chara_id, chapter_id, item_type and item_id go through int.Parse, which
/// throws on non-integer text; the rest are kept as raw strings. An array shorter than sixteen
/// throws IndexOutOfRangeException, and extra columns are ignored.
/// </summary>
public class ZenvalorCGData
{
    public ZenvalorCGData(string[] columns)
    {
        int index = 0;
        this.id = int.Parse(columns[index++]);
        this.mission_id = int.Parse(columns[index++]);
        this.name = columns[index++];
        this.section_id = int.Parse(columns[index++]);
        this.chara_id = int.Parse(columns[index++]);
        this.chapter_id = int.Parse(columns[index++]);
        this.chara_name = columns[index++];
        this.chara_effect = columns[index++];
        this.bg_name = columns[index++];
        this.bg_effect = columns[index++];
        this.path = columns[index++];
        this.nt_bg = columns[index++];
        this.nt_effect = columns[index++];
        this.nt_notice = columns[index++];
        this.item_type = int.Parse(columns[index++]);
        this.item_id = int.Parse(columns[index++]);
    }

    public int id;

    public int mission_id;

    public string name;

    public int section_id;

    public int chara_id;

    public int chapter_id;

    public string chara_name;

    public string chara_effect;

    public string bg_name;

    public string bg_effect;

    public string path;

    public string nt_bg;

    public string nt_effect;

    public string nt_notice;

    public int item_type;

    public int item_id;
}
