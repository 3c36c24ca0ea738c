/*
 * Loads the sex-info master CSV into a static dictionary keyed by ID, building one instance per
 * row through the string-array constructor. StartLoadSexInfo must run before SexInfoDic is read.
 * If the asset is missing, the dictionary stays as it was. When an ID repeats, the first row wins.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;

public class NtSexInfo
{

    public static string configName = "nt_sexInfo";

    /// <summary>
    /// Resolved once, when the type is first initialised, from the master asset path for
    /// configName.
    /// </summary>
    static string fileName = Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/" + configName, ResourcesManager.AssetLoadPathType.Master, true);

    #region table sheet data 

    public int  SexID;
    public string SexTextureName;

    public static Dictionary<int, NtSexInfo>  SexInfoDic = new Dictionary<int, NtSexInfo>();

    /// <summary>
    /// 外部起動
    /// </summary>
    public static void StartLoadSexInfo()
    {
        UnityEngine.TextAsset masterText = Toolbox.ResourcesManager.LoadObject(fileName) as UnityEngine.TextAsset;
        if (masterText == null)
        {
            return;
        }

        ArrayList arrayList = Utility.ConvertCSV(masterText.ToString());
        List<NtSexInfo> list = new List<NtSexInfo>();

        foreach (ArrayList rows in arrayList)
        {
            NtSexInfo sexInfo = new NtSexInfo((string[])rows.ToArray(typeof(string)));

            int sexId = sexInfo.SexID;
            // Repeated calls also keep existing entries, so reloading never replaces a row.
            if (!SexInfoDic.ContainsKey(sexId))
            {
                SexInfoDic.Add(sexId, sexInfo);
            }
        }
    }

    public NtSexInfo()
    {
    }

    public NtSexInfo(string[] columns)
    {
        int index = 0;

        // Column 0 must parse as an int or this throws; column 1 is taken verbatim.
        SexID = int.Parse(columns[index++]);
        SexTextureName = columns[index++];
    }

    #endregion

}
