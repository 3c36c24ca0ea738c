/*
 * Reads a CSV of area codes into two static collections: the first row for each code goes into
 * AreaCodeInfoDic, and any later row with the same code goes into infoList. StartLoadAreaCode
 * tries the master asset first. If that asset is missing, it loads the asset group and tries
 * again, then falls back to the copy under Resources. Each row keeps its 1-based CSV position in
 * orderNum, so a caller can merge both collections back into file order. GetName picks the
 * simplified or traditional name from the text language setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

public class AreaCodeInfo
{
	public static void StartLoadAreaCode()
	{
		TextAsset textAsset = Toolbox.ResourcesManager.LoadObject(AreaCodeInfo.fileName, true, false) as TextAsset;
		if (textAsset == null)
		{
			// The asset is not loaded yet, so its group is fetched first, and the lookup is
			// retried in the callback.
			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(Toolbox.ResourcesManager.GetAssetTypePath(AreaCodeInfo.configName, ResourcesManager.AssetLoadPathType.Master, false), delegate
			{
				textAsset = Toolbox.ResourcesManager.LoadObject(AreaCodeInfo.fileName, true, false) as TextAsset;
				if (textAsset != null)
				{
					AreaCodeInfo.ParseCSV(textAsset);
					return;
				}
				// If the asset is still absent after the group load, the built-in copy under
				// Resources is parsed instead.
				textAsset = (Resources.Load("CSV/nt_area_code") as TextAsset);
				AreaCodeInfo.ParseCSV(textAsset);
			}, true);
			return;
		}
		AreaCodeInfo.ParseCSV(textAsset);
	}

	private static void ParseCSV(TextAsset CsvSet)
	{
		// Both collections are cleared, so a second load replaces the data rather than appending
		// to it.
		AreaCodeInfo.AreaCodeInfoDic.Clear();
		ArrayList arrayList = Utility.ConvertCSV(CsvSet.ToString(), true);
		AreaCodeInfo.infoList.Clear();
		int rowNumber = 0;
		foreach (object row in arrayList)
		{
			rowNumber++;
			AreaCodeInfo areaCodeInfo = new AreaCodeInfo((string[])((ArrayList)row).ToArray(typeof(string)));
			int areaCode = areaCodeInfo.AreaCode;
			areaCodeInfo.orderNum = rowNumber;
			// Rows with a repeated code are kept, not dropped. For example, code 5 on rows 1 and
			// 3: row 1 goes into the dictionary, and row 3 goes into infoList with orderNum 3.
			if (!AreaCodeInfo.AreaCodeInfoDic.ContainsKey(areaCode))
			{
				AreaCodeInfo.AreaCodeInfoDic.Add(areaCode, areaCodeInfo);
			}
			else
			{
				AreaCodeInfo.infoList.Add(areaCodeInfo);
			}
		}
	}

	public AreaCodeInfo()
	{
	}

	/// <summary>
	/// Columns are read in a fixed order: code, simplified name, traditional name. Any further
	/// columns are ignored, and int.Parse throws if the first column is not an integer.
	/// </summary>
	public AreaCodeInfo(string[] columns)
	{
		int index = 0;
		this.AreaCode = int.Parse(columns[index++]);
		this.ChsName = columns[index++];
		this.ChtName = columns[index++];
	}

	public string GetName()
	{
		string textLanguage = CustomPreference.GetTextLanguage();
		if (textLanguage.Equals(Global.LANG_TYPE.Chs.ToString()))
		{
			return this.ChsName;
		}
		if (textLanguage.Equals(Global.LANG_TYPE.Cht.ToString()))
		{
			return this.ChtName;
		}
		// Any language other than the two handled above falls back to the simplified name.
		return this.ChsName;
	}

	public static string configName = "nt_area_code";

	private static string fileName = Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/" + AreaCodeInfo.configName, ResourcesManager.AssetLoadPathType.Master, true);

	public static Dictionary<int, AreaCodeInfo> AreaCodeInfoDic = new Dictionary<int, AreaCodeInfo>();

	public static List<AreaCodeInfo> infoList = new List<AreaCodeInfo>();

	public int AreaCode;

	public string ChsName;

	public string ChtName;

	public int orderNum;
}
