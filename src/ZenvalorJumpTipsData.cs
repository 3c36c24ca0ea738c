using Zenvalor;

/// <summary>
/// A row of the jump tips master: one route (jump_id) to get a resource the player lacks,
/// listed under the resource's jump type (id) and, for a given item, its detail type and id.
/// </summary>
public class ZenvalorJumpTipsData : ZenvalorCommonData
{
	public int id;
	public int detail_type;
	public int detail_id;
	public string title;
	public string name;
	public string icon;
	public int jump_id;
	public string button_name;
	public string outputPath;
	public string after_info;
	public string url;

	/// <summary>
	/// Columns: jump type, detail type, detail id, dialog title, resource name, icon sprite, route jump id,
	/// button text, route text, text shown when the route cannot be taken, url.
	/// </summary>
	public ZenvalorJumpTipsData(string[] columns)
	{
		int index = 0;
		id = SafeConvertInt(columns[index++]);
		detail_type = SafeConvertInt(columns[index++]);
		detail_id = SafeConvertInt(columns[index++]);
		title = columns[index++];
		name = columns[index++];
		icon = columns[index++];
		jump_id = SafeConvertInt(columns[index++]);
		button_name = columns[index++];
		outputPath = columns[index++];
		after_info = columns[index++];
		url = columns[index++];
	}

	/// <summary>Whether the route leads somewhere: its jump id is one the jump table knows.</summary>
	public bool isCanShow()
	{
		return jump_id != 0 && JumpMgr.GetInstance().Get(jump_id) != null;
	}
}
