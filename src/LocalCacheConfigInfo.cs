/*
 * Holds the local cache settings text (main content, total size title and value, login tip) plus a
 * list of per-resource entries, and converts them to and from LitJson data. FromJsonData and
 * toJsonData use the same key constants, so the output of one can be read back by the other. When
 * reading, loginTip is optional while the other four keys are indexed directly. ContainsKey and
 * GetKey are static helpers for reading optional string values.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ローカルキャッシュ設定情報
/// </summary>
public class LocalCacheConfigInfo {
    /// <summary>
    /// 本文
    /// </summary>
    public const string MAINCONTENT = "maincontent";

    /// <summary>
    /// 全体容量タイトル
    /// </summary>
    public const string ALLRESOURCETITLE = "allresoucesTitle";

    /// <summary>
    /// 全体容量
    /// </summary>
    public const string ALLRESOURCESPACE = "allresourceSpace";

    /// <summary>
    /// 容量配列
    /// </summary>
    public const string SORTRESOURCE = "sortresource";

    /// <summary>
    /// ログイン認証の文言
    /// </summary>
    public const string LOGINTIP = "loginTip";
    /// <summary>
    /// 本文
    /// </summary>
    public string mainContent = "";

    /// <summary>
    /// 全体容量タイトル
    /// </summary>
    public string allResourceTitle = "";

    /// <summary>
    /// 全体容量
    /// </summary>
    public string allResourceSpace = "";

    /// <summary>
    /// ログイン認証の文言
    /// </summary>
    public string loginTip = "";

    /// <summary>
    /// マルチリソース配列
    /// </summary>
    public List<LocalCacheData> configList = new List<LocalCacheData>();

	/// <summary>
	/// JsonData形式からLocalCacheConfigInfo形式への変換
	/// </summary>
	/// <param name="json">Json形式の設定情報</param>
	public static LocalCacheConfigInfo FromJsonData(JsonData json)
    {
        LocalCacheConfigInfo info = new LocalCacheConfigInfo();
        // These three keys and SORTRESOURCE are read without a presence check, so the source JSON
        // is expected to carry them.
        info.mainContent = json[MAINCONTENT].ToString();
        info.allResourceTitle = json[ALLRESOURCETITLE].ToString();
        info.allResourceSpace = json[ALLRESOURCESPACE].ToString();
        // A missing loginTip gives an empty string.
        info.loginTip = GetKey(json, LOGINTIP);

        // マルチリソース情報をListに変換
        JsonData jd = json[SORTRESOURCE];
        // Each array element is converted by LocalCacheData.FromJsonData in order, so the list
        // order follows the array.
        for (int resCnt = 0; resCnt < jd.Count; resCnt++) {
            info.configList.Add(LocalCacheData.FromJsonData(jd[resCnt]));
        }
        return info;
    }

    /// <summary>
    /// key取得
    /// </summary>
    /// <param name="json">対象JSON</param>
    /// <param name="key">キー</param>
    /// <returns>存在するか</returns>
    public static bool ContainsKey(JsonData json, string key)
    {
        // The JsonData is treated as a dictionary, so this lookup applies to a JSON object.
        if (((IDictionary)json).Contains(key)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Key参照
    /// </summary>
    /// <param name="json">JSON</param>
    /// <param name="key">key</param>
    /// <returns>参照結果</returns>
    public static string GetKey(JsonData json, string key)
    {
        if (ContainsKey(json, key)) {
            // The explicit cast expects the stored value to be a JSON string.
            return (string)json[key];
        }
        return "";
    }

    /// <summary>
    /// JsonData形式に変換
    /// </summary>
    /// <returns>変換したJsonデータ</returns>
    public JsonData toJsonData()
    {
        JsonData configInfo = new JsonData();

        // All four text values are always written, even when empty, so a later FromJsonData finds
        // every key.
        configInfo[MAINCONTENT] = this.mainContent;
        configInfo[ALLRESOURCETITLE] = this.allResourceTitle;
        configInfo[ALLRESOURCESPACE] = this.allResourceSpace;
        configInfo[LOGINTIP] = this.loginTip;

        // マルチリソースリストを1つのデータにまとめる
        JsonData resList = new JsonData();
        // Setting the array type up front makes SORTRESOURCE an empty array, rather than an
        // untyped node, when configList has no entries.
        resList.SetJsonType(JsonType.Array);
        for (int resCnt = 0; resCnt < this.configList.Count; resCnt++) {
            JsonData resInfo = configList[resCnt].toJsonData();
            resList.Add(resInfo);
        }
        configInfo[SORTRESOURCE] = resList;

        return configInfo;
    }
}
