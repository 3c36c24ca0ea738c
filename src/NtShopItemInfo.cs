/*
 * Loads the crystal shop table from a CSV asset into a static dictionary keyed by product id,
 * which NtShopCrystalBuyItem reads to pick each product's icon sprite.
 */
using UnityEngine;
using System.Collections;  
using System.Collections.Generic;  
using Cute;

public class NtShopItemInfo {
	//道具ID
	public string ProductID;
    //图片序列编号
    public int SpriteID;

	public static string configName = "nt_shop_crystal_item";
	private static string fileName = Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/"+configName, ResourcesManager.AssetLoadPathType.Master, true);
	public static Dictionary<string, NtShopItemInfo> NtShopItemInfoDic = new Dictionary<string, NtShopItemInfo>();


	// 开始加载配置
	public static void StartLoadNtShopItemInfo(){
		// If the asset is missing, the old dictionary is kept; otherwise it is cleared and
		// refilled, keeping the first row for a repeated product id.
		TextAsset csvText = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
		if(csvText == null) return;
		NtShopItemInfoDic.Clear();
		//将csv文本转换为ArrayList
		foreach (System.Collections.ArrayList item in Utility.ConvertCSV(csvText.ToString(), true))
		{
			NtShopItemInfo info = new NtShopItemInfo((string[])item.ToArray(typeof(string)));
			string key = info.ProductID;
			if (!NtShopItemInfoDic.ContainsKey(key)) {
				NtShopItemInfoDic.Add(key, info);
			}
		}
	}
	
	//构造函数
	public NtShopItemInfo(string[] columns)
	{
		// Column 0 is the product id and column 1 the sprite number; int.Parse throws if column 1
		// is not an integer.
		int i = 0;
		//id
		this.ProductID = columns[i++].ToString();
		//sprite序列号
		this.SpriteID = int.Parse(columns[i++]);
		
	}	

}
