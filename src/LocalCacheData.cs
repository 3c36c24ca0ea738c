/*
 * Keeps a title, a space value and two string lists, and converts them to and from a LitJson
 * object in which each list is stored as one comma-joined string. FromJsonData and toJsonData
 * mirror each other's keys, and GetKey turns any missing key into an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LocalCacheData
{

    public string title = "";
    public string space = "";
    /// <summary>
    /// Filled by splitting the "menu" string on commas, so an empty or missing "menu" still yields
    /// one entry: "" becomes [""].
    /// </summary>
    public List<string> menuList = new List<string>();
    /// <summary>
    /// Left empty when "spaceDetail" is missing or empty, because FromJsonData skips splitting in
    /// that case.
    /// </summary>
    public List<string> spaceList = new List<string>();

    /// <summary>
    /// These keys are shared by FromJsonData and toJsonData, so renaming one changes the stored
    /// format in both directions.
    /// </summary>
    public const string TITLE = "title";
    public const string SPACE = "space";
    public const string MENU = "menu";
    public const string SPACEDETAIL = "spaceDetail";

    public static LocalCacheData FromJsonData(JsonData json)
    {
        LocalCacheData data = new LocalCacheData();
        data.title = GetKey(json, TITLE);
        data.space = GetKey(json, SPACE);

        // The split runs even for an empty string. Example: "a,b" gives ["a","b"], while "" gives
        // [""].
        string[] menu = GetKey(json, MENU).Split(',');
        for (int i = 0; i < menu.Length; ++i)
        {
            data.menuList.Add(menu[i]);
        }

        string spaceDetail = GetKey(json, SPACEDETAIL);
        if (!string.IsNullOrEmpty(spaceDetail))
        {
            string[] space = spaceDetail.Split(',');
            for (int i = 0; i < space.Length; ++i)
            {
                data.spaceList.Add(space[i]);
            }
        }

        return data;
    }

    public static bool ContainsKey(JsonData json, string key)
    {
        if (((IDictionary)json).Contains(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Falls back to "" for an absent key, which lets callers split or compare the result without a
    /// null check.
    /// </summary>
    public static string GetKey(JsonData json, string key)
    {
        if (ContainsKey(json, key))
        {
            return (string)json[key];
        }
        return "";
    }

    public JsonData toJsonData()
    {
        JsonData data = new JsonData();
        data[TITLE] = title;
        data[SPACE] = space;
        // Joins the list by hand. ["a","b","c"] becomes "a,b,c", and an empty list becomes "".
        string menu = menuList.Count > 0 ? menuList[0] : "";
        for (int i = 1; i < menuList.Count; ++i)
        {
            menu = menu + "," + menuList[i];
        }
        data[MENU] = menu;
        // An empty spaceList is written as "", which FromJsonData reads back as an empty list.
        if (spaceList.Count > 0)
        {
            string spaceDetail = spaceList[0];
            for (int i = 1; i < spaceList.Count; ++i)
            {
                spaceDetail = spaceDetail + "," + spaceList[i];
            }
            data[SPACEDETAIL] = spaceDetail;
        }
        else
        {
            data[SPACEDETAIL] = "";
        }

        return data;
    }
}
