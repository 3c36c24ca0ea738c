/*
 * Converts server and identity entries between JSON and objects. DicFromJsonData reads a JSON
 * object whose values are arrays and turns each array element into an object through FromJsonData.
 * FromJsonData reads five string keys through GetKey. toJsonData writes the same five keys back,
 * so an entry can be read, written and read again with the same values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ViewIDListInfo
{
	/// <summary>
	/// Each constant is the JSON key for the field that follows it, and both reading and writing
	/// use it, so changing one affects both directions.
	/// </summary>
	public const string SERVERURL = "ServerUrl";
	public	string	ServerUrl 	= 	"";
	public const string KEYNAME = "KeyName";
	public	string	KeyName 	= 	"";
	public const string UDID = "Udid";
	public	string	Udid 		= 	"";
	public const string VIEWERID = "Viewer_id";
	public	string	ViewerID 	= 	"";
	public const string SHORTUDID = "Short_udid";
	public	string	ShortUdid 	= 	"";


	public static Dictionary<string, List<ViewIDListInfo>> DicFromJsonData(JsonData json)
	{
		var dataDic = new Dictionary<string, List<ViewIDListInfo>>();
		var keylist = json.Keys;

		foreach (var key in keylist) {
			var dataList = new List<ViewIDListInfo>();

			// An empty array gives an empty list under that key.
			var data = json[key];

			for (int i = 0; i < data.Count; ++i) {
				var viewIDListInfo = ViewIDListInfo.FromJsonData (data[i]);

				dataList.Add (viewIDListInfo);
			}

			dataDic.Add(key, dataList);
		}

		return dataDic;
	}

	public static bool ContainsKey(JsonData json, string key)
	{
		// Checks for the key through the IDictionary interface that JsonData implements.
		if (((IDictionary)json).Contains (key))
		{
			return true;
		}
		return false;
	}
	public static string GetKey(JsonData json, string key)
	{
		if (ContainsKey (json, key))
		{
			// The explicit cast expects the stored value to be a JSON string.
			return (string)json[key];
		}
		// Missing keys become empty strings, which matches the field defaults.
		return "";
	}

	public static ViewIDListInfo FromJsonData(JsonData json)
	{
		var viewIDListInfo = new ViewIDListInfo
		{
			ServerUrl 	= GetKey(json, SERVERURL),
			KeyName 	= GetKey(json, KEYNAME),
			Udid 		= GetKey(json, UDID),
			ViewerID 	= GetKey(json, VIEWERID),
			ShortUdid 	= GetKey(json, SHORTUDID),
		};

		return viewIDListInfo;
	}

	public JsonData toJsonData()
	{
		// Writes all five keys, including empty ones, so FromJsonData reads back the same values.
		var jsonData = new JsonData
		{
			[SERVERURL]		= ServerUrl,
			[KEYNAME]		= KeyName,
			[UDID]			= Udid,
			[VIEWERID]		= ViewerID,
			[SHORTUDID]		= ShortUdid,
		};

		return jsonData;
	}
}
