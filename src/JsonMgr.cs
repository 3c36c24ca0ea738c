using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>Reads the JSON lists the game keeps among its resources (such as the effect lists).</summary>
public static class JsonMgr
{
    /// <summary>The list a JSON resource holds; empty when there is no such resource.</summary>
    public static IList GetJSON(string path)
    {
        var textAsset = Resources.Load<TextAsset>(path);
        if (textAsset == null)
        {
            return new List<object>();
        }
        return Json.Deserialize(textAsset.text) as IList ?? new List<object>();
    }
}
