/// <summary>
/// Plain record. Nothing here fills it, so its fields start at zero or null.
/// </summary>
public class ZenvalorCGData
{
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
