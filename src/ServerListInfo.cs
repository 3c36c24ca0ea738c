/*
 * Parses, stores, writes back and compares one server-list entry held in LitJson data.
 * ListFromJsonData hands each array element to FromJsonData. FromJsonData reads every key through
 * GetKey, so a missing key leaves an empty string or the field's default. The raw strings are then
 * turned into a resource version list, int flags and an int title type list. toJsonData and
 * IsEqual cover the same eleven core fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// サーバーリスト情報
/// </summary>
public class ServerListInfo
{
	#region json参照用定義
  public const string PLATFORM = "platform";
  public const string CHANNEL = "channel";
  public const string ISDEBUG = "isDebug";
  public const string SERVERNAME = "server";
  public const string URLADDRESS = "address";
	public const string RESOURCESERVERURL = "res_url";
	public const string NODESERVERURL = "node_url";
  public const string VERSIONURL = "version_url";
  public const string APPVER = "appVer";
	public const string BANSHURESDIR = "banshu_res_dir";
	public const string RESVER = "resVer";
	public const string DOWNLOADTYPE = "downLoadType";
	public const string ISGREY = "isGrey";
	public const string ISBIGNOTDOWNLOAD = "isBigNotDownload";
	public const string NTTITLETYPELIST = "NtTitleTypeList";
	public const string NTTITLEAGETEXT = "NtTitleAgeText";
	#endregion

	/// <summary>
	/// Both flags stay 0 unless the entry has a non-empty value for the key, and that value must
	/// parse as an int.
	/// </summary>
	public int IsGrey = 0;
	public int IsBigNotDownload = 0;

  #region リスト読み込み
  /// <summary>
  /// Expects a JSON array; elements are converted in order, and an empty array gives an empty list.
  /// </summary>
  public static List<ServerListInfo> ListFromJsonData(JsonData json)
  {
    List<ServerListInfo> list = new List<ServerListInfo>();

    for (int i = 0; i < json.Count; i++)
    {
      ServerListInfo info = FromJsonData(json[i]);
      list.Add(info);
    }

    return list;
  }
  #endregion

  #region jsonからのデータ取得
  /// <summary>
  /// Looks the key up through the IDictionary view that LitJson's JsonData implements, so only an
  /// object's own keys count.
  /// </summary>
  public static bool ContainsKey(JsonData json, string key)
	{
		IDictionary idict = json as IDictionary;

		if (idict.Contains (key))
      return true;

    return false;
	}

	/// <summary>
	/// Returns the value when the key is present and the empty string otherwise; a present value
	/// must be a JSON string for the cast to succeed.
	/// </summary>
	public static string GetKey(JsonData json, string key)
	{
		if (ContainsKey (json, key)) {
			return (string)json[key];
		}
		return "";
	}

	public static ServerListInfo FromJsonData(JsonData json)
  {
    ServerListInfo info = new ServerListInfo();

    info.Platform = GetKey(json, PLATFORM);
    info.Channel = GetKey(json, CHANNEL);
    info.IsDebug = GetKey(json, ISDEBUG);
    info.ServerName = GetKey(json, SERVERNAME);
    info.URLAddress = GetKey(json, URLADDRESS);
    info.ResourceURL = GetKey(json, RESOURCESERVERURL);
		info.NodeURL = GetKey(json, NODESERVERURL);
    info.VersionURL = GetKey(json, VERSIONURL);
    info.AppVer = GetKey(json, APPVER);
		info.BanshuResDir = GetKey(json, BANSHURESDIR);
		info.ResVer = GetKey(json, RESVER);

		// Splits on commas and drops empty pieces, so "a,,b," adds just "a" and "b", and an empty
		// ResVer adds nothing; ResVer keeps the raw text.
		string[] resvers = info.ResVer.Split(',');
		for(int i = 0; i < resvers.Length; ++i) {
			if(!string.IsNullOrEmpty(resvers[i])) {
				info.ResVerList.Add(resvers[i]);
			}
		}

		// DownLoadType keeps its default of 1 when the key is missing or empty; any other text
		// must be an integer, or int.Parse throws.
		string value = GetKey(json, DOWNLOADTYPE);
		if (!string.IsNullOrEmpty(value)) {
			info.DownLoadType = int.Parse (value);
		}

		string isgreyvalue = GetKey(json, ISGREY);
		if (!string.IsNullOrEmpty(isgreyvalue)) {
			info.IsGrey = int.Parse(isgreyvalue);
		}

		string isBigNotDownload = GetKey(json, ISBIGNOTDOWNLOAD);
		if(!string.IsNullOrEmpty(isBigNotDownload)) {
			info.IsBigNotDownload = int.Parse(isBigNotDownload);
		}

		// Splits on '#' and parses each non-empty piece, so "3#5#" yields 3 and 5; a non-numeric
		// piece throws.
		string titleyleList = GetKey(json, NTTITLETYPELIST);
		if (!string.IsNullOrEmpty(titleyleList)) {
			string[] ntTitleTypeListStr = titleyleList.Split('#');
			for(int i = 0; i < ntTitleTypeListStr.Length; ++i){
				if(!string.IsNullOrEmpty(ntTitleTypeListStr[i])){
					info.NtTitleTypeList.Add(int.Parse(ntTitleTypeListStr[i]));
				}
			}
		}

		info.NtTitleAgeText = GetKey (json, NTTITLEAGETEXT);

    return info;
  }
	#endregion

	#region jsonデータ作成
	/// <summary>
	/// Writes DownLoadType as text so FromJsonData can parse it back. BanshuResDir, the two flags,
	/// ResVerList and the title fields are not written and come back as defaults after a round
	/// trip.
	/// </summary>
	public JsonData toJsonData() {
		JsonData json = new JsonData();

		json [PLATFORM] = Platform;
		json [CHANNEL] = Channel;
		json [ISDEBUG] = IsDebug;
		json [SERVERNAME] = ServerName;
		json [URLADDRESS] = URLAddress;
		json [RESOURCESERVERURL] = ResourceURL;
		json [NODESERVERURL] = NodeURL;
		json [VERSIONURL] = VersionURL;
		json [APPVER] = AppVer;
		json [RESVER] = ResVer;
		json [DOWNLOADTYPE] = DownLoadType.ToString ();

		return json;
	}
	#endregion

	#region 比較
	/// <summary>
	/// True only when all eleven fields written by toJsonData match, the strings by ordinal
	/// equality and DownLoadType by value.
	/// </summary>
	public bool IsEqual(ServerListInfo info) {
		if (info.Platform.Equals (this.Platform) &&
		    info.Channel.Equals (this.Channel) &&
		    info.IsDebug.Equals (this.IsDebug) &&
		    info.ServerName.Equals (this.ServerName) &&
		    info.URLAddress.Equals (this.URLAddress) &&
		    info.AppVer.Equals (this.AppVer) &&
		    info.ResourceURL.Equals (this.ResourceURL) &&
		    info.NodeURL.Equals (this.NodeURL) &&
		    info.VersionURL.Equals (this.VersionURL) &&
		    info.ResVer.Equals (this.ResVer) &&
		    info.DownLoadType.Equals (this.DownLoadType)) 
    {
			return true;
		}
		return false;
	}
	#endregion

  #region データ参照用
	public string Platform = "";
	public string Channel = "";
  public string IsDebug = "";
	public string ServerName = "";
	public string URLAddress = "";
	public string ResourceURL = "";
  public string NodeURL = "";
	public string VersionURL = "";
  public string AppVer = "";
	public string BanshuResDir = "";
	public string ResVer = "";
	public List<string> ResVerList = new List<string>();
  public int DownLoadType = 1;

  public List<int> NtTitleTypeList = new List<int>();
	public string NtTitleAgeText = "";
  #endregion
}
