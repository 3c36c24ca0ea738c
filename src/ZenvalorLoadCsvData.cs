using System;
using System.Collections.Generic;
using System.Reflection;
using Cute;
using UnityEngine;

/// <summary>
/// Loads a Zenvalor master table: each CSV row becomes a T through its constructor that takes
/// the row's cells. Text cells that are keys of the table's text are replaced by the text.
/// </summary>
public class ZenvalorLoadCsvData
{
	// 行の ID のメンバー名
	private const string ID_MEMBER = "id";

	private static ZenvalorLoadCsvData _inst;

	public static ZenvalorLoadCsvData GetInst()
	{
		if (_inst == null)
		{
			_inst = new ZenvalorLoadCsvData();
		}
		return _inst;
	}

	/// <summary>
	/// Fills dic with the rows of the table, by their id; a repeated id keeps the last row.
	/// </summary>
	public void StartToLoadCommonDict<T>(string fileName, IDictionary<int, T> dic, IDictionary<string, string> textDic) where T : class
	{
		foreach (T row in LoadRows<T>(fileName, textDic))
		{
			dic[GetId(row)] = row;
		}
	}

	/// <summary>
	/// Fills list with the rows of the table, in order.
	/// </summary>
	public void StatToLoadCommonList<T>(string fileName, List<T> list, IDictionary<string, string> textDic) where T : class
	{
		list.AddRange(LoadRows<T>(fileName, textDic));
	}

	private static List<T> LoadRows<T>(string fileName, IDictionary<string, string> textDic) where T : class
	{
		List<T> rows = new List<T>();
		TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
		if (csv == null)
		{
			return rows;
		}
		foreach (string[] columns in Utility.ConvertCSV_Array(csv.ToString()))
		{
			T row = (T)Activator.CreateInstance(typeof(T), new object[] { columns });
			if (textDic != null)
			{
				ReplaceTexts(row, textDic);
				ZenvalorCommonData common = row as ZenvalorCommonData;
				if (common != null)
				{
					common.InitText(textDic);
				}
			}
			rows.Add(row);
		}
		return rows;
	}

	private static int GetId(object row)
	{
		Type type = row.GetType();
		FieldInfo field = type.GetField(ID_MEMBER, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (field != null)
		{
			return Convert.ToInt32(field.GetValue(row));
		}
		PropertyInfo property = type.GetProperty(ID_MEMBER, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (property != null)
		{
			return Convert.ToInt32(property.GetValue(row));
		}
		throw new ArgumentException(type.Name + " has no " + ID_MEMBER);
	}

	private static void ReplaceTexts(object row, IDictionary<string, string> textDic)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		string text;
		foreach (FieldInfo field in row.GetType().GetFields(flags))
		{
			string key = field.FieldType == typeof(string) ? field.GetValue(row) as string : null;
			if (key != null && textDic.TryGetValue(key, out text))
			{
				field.SetValue(row, text);
			}
		}
		foreach (PropertyInfo property in row.GetType().GetProperties(flags))
		{
			if (property.PropertyType != typeof(string) || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
			{
				continue;
			}
			string key = property.GetValue(row) as string;
			if (key != null && textDic.TryGetValue(key, out text))
			{
				property.SetValue(row, text);
			}
		}
	}
}
