/// <summary>
/// Field-only record of one class character, in which every value, level and life included, is held
/// as a string.
/// </summary>
public class ClassCharaDetail
{
	public string class_chara_id;
	public string class_chara_name;
	public string description;
	public string path;
	public string clan;
	public string char_type;
	public string atk_type;
	public string evo_name;
	public string evo_description;
	public string lv;
	public string life;
	public string create_time;
	public string update_time;
	public string delete_time;
}
