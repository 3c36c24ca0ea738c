/*
 * Carries a list of ClassCharaDetail rows plus one more set of the same string fields, on top of
 * the inherited header fields.
 */
using System.Collections.Generic;

public class ClassCharaMaster : HeaderData
{
	public List<ClassCharaDetail> data;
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
