using System.Collections.Generic;
using Tutorial;

/// <summary>
/// Base of the rows of the Zenvalor master tables, with the conversions of their cells: an
/// empty or unreadable cell gives zero (None for the tutorial types).
/// </summary>
public class ZenvalorCommonData
{
	/// <summary>
	/// Puts the texts of the table's text in place of their keys where the loader's own
	/// replacement of whole fields does not reach; rows with no such text leave it as it is.
	/// </summary>
	public virtual void InitText(IDictionary<string, string> txtDic)
	{
	}

	public static float SafeConvert(string cell)
	{
		float value;
		return float.TryParse(cell, out value) ? value : 0f;
	}

	public static int SafeConvertInt(string cell)
	{
		int value;
		return int.TryParse(cell, out value) ? value : 0;
	}

	public static NtTutorialUIType SafeConverUIType(string cell)
	{
		return (NtTutorialUIType)SafeConvertInt(cell);
	}

	public static NtSmallHandType SafeConverSmallType(string cell)
	{
		return (NtSmallHandType)SafeConvertInt(cell);
	}

	public static NtBigHandType SafeConverBigType(string cell)
	{
		return (NtBigHandType)SafeConvertInt(cell);
	}
}
