/*
 * Builds random names from a comma-separated name table chosen by server type. The table is loaded
 * once into static lists, one list per column. InitWithType reads the table from the asset bundle
 * and falls back to Resources. RequestForName initializes the table if needed, then joins one
 * random entry from each column in order. This static state is shared by all callers, so the first
 * successful load fixes the table for the rest of the run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;


public class RandomNameGenerator
{
    public enum ServerType
    {
        Mainland = 0,
        Island,
        Undefine,
    }

    private const string MainLandConfigPath = "zenvalor/random_name_mainland";
    private const string IslandConfigPath = "zenvalor/random_name_HM";

    /// <summary>
    /// One list per column, which RequestForName draws from in index order.
    /// </summary>
    static List<List<string>> nameCollection;

    static bool mIsInitialize = false;

    static ServerType currentType = ServerType.Undefine;

    public static void InitWithType(ServerType type = ServerType.Mainland)
    {
        if(mIsInitialize)
        {
            return;
        }

        if(type == currentType)
        {
            return;
        }

        try
        {
            // Island covers every type except Mainland, including Undefine.
            string origPath = type == ServerType.Mainland ? MainLandConfigPath : IslandConfigPath;
            string assetBundlePath = Toolbox.ResourcesManager.GetAssetTypePath(origPath, ResourcesManager.AssetLoadPathType.Master, true);

            TextAsset textAsset = null;
            AssetManager am = Cute.Toolbox.AssetManager;
            TextAsset assetBundle_textAsset = null;

            if(am != null)
            {
                assetBundle_textAsset = am.LoadObject(assetBundlePath, typeof(TextAsset), false) as TextAsset;
            }

            if(assetBundle_textAsset != null)
            {
                textAsset = assetBundle_textAsset;
            }
            else
            {
                // Used when no AssetManager exists or the bundle load returns no TextAsset.
                textAsset = Resources.Load("Master/" + origPath) as TextAsset;
            }

            if(textAsset != null)
            {
                // 行ごとに分類
                string[] lordsToKnow = textAsset.text.Split(new char[] { '\r' });

                if(lordsToKnow != null && lordsToKnow.Length != 0)
                {
                    // The column count comes from the first row, whose last comma-separated field
                    // is dropped. For example, "A,B," splits into three fields and yields two
                    // columns.
                    var count = lordsToKnow[0].Split(new char[] { ',' }).Length - 1;
                    nameCollection = new List<List<string>>();
                    for(var i = 0; i < count; i++)
                    {
                        List<string> tempCollection = new List<string>();
                        nameCollection.Add(tempCollection);
                    }

                    for(var i = 0; i < lordsToKnow.Length; i++)
                    {
                        // Rows are split on the carriage return, so any line feed left in a row is
                        // removed here. Empty fields are skipped, so columns can differ in length.
                        string[] rowResult = lordsToKnow[i].Replace("\n", String.Empty).Split(new char[] { ',' });

                        for(var j = 0; j < rowResult.Length - 1; j++)
                        {
                            var str = rowResult[j];
                           
                            if(!string.IsNullOrEmpty(str))
                            {
                                nameCollection[j].Add(str);
                            }
                        }
                    }
                    // Set only after every row is parsed. Any exception is logged and leaves the
                    // flag false, so the next request tries the load again.
                    mIsInitialize = true;
                    currentType = type;
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError("RandomName initialize Failed:" + e);
        }
    }

    public static string RequestForName(ServerType type = ServerType.Mainland)
    {
        if(!mIsInitialize)
        {
            InitWithType(type);
        }

        string result = string.Empty;

        // Returns empty when no table could be loaded.
        if(nameCollection == null)
        {
            return result;
        }

        int v = 0;
        for(int i = 0; i < nameCollection.Count; i++)
        {
            var tempCollection = nameCollection[i];
            // The int overload of Range excludes its maximum, so v runs from 0 to Count - 1.
            v = UnityEngine.Random.Range(0, tempCollection.Count);

            result += tempCollection[v];
        }
        return result;
    }
}
