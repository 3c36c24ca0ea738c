namespace Wizard
{
/// <summary>
/// A row of the Zenvalor item master: an item's type, name, images and where it is had
/// (outputPath, the text shown as its source).
/// </summary>
public class ZenvalorItemData : ZenvalorCommonData
{
	public int id;
	public int type;
	public long item_id;
	public string item_name;
	public string thumbnail_path;
	public string currency_path;
	public string outputPath;

	/// <summary>
	/// Columns: id, type, item id, name, thumbnail path, currency path, source text.
	/// </summary>
	public ZenvalorItemData(string[] columns)
	{
		int index = 0;
		id = int.Parse(columns[index++]);
		type = SafeConvertInt(columns[index++]);
		item_id = long.Parse(columns[index++]);
		item_name = columns[index++];
		thumbnail_path = columns[index++];
		currency_path = columns[index++];
		outputPath = columns[index++];
	}
}
}
