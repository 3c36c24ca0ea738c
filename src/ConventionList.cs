/*
 * Builds a list of ConventionInfo entries, one for each element of a JSON array.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// コンベンションのリストデータ
/// </summary>
public class ConventionList
{
    public List<ConventionInfo> List { get; private set; }

    public void Parse(JsonData data)
    {
        // Each Parse call replaces List with a new list, so earlier entries are dropped. List
        // stays null until Parse runs.
        List = new List<ConventionInfo>();

        for(int i = 0; i < data.Count; i++)
        {
            List.Add(new ConventionInfo(data[i]));
        }
    }
}
