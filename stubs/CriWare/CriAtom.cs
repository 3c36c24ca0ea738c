// Stand-in for the CriWare audio runtime (CriAtom): cue sheets, categories and the server, kept as plain state; no sound is made.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>The cue sheets added by name, and the category and bus settings.</summary>
public class CriAtom : MonoBehaviour
{
    private static readonly Dictionary<string, CriAtomCueSheet> s_CueSheets = new Dictionary<string, CriAtomCueSheet>();
    private static readonly Dictionary<string, float> s_CategoryVolumes = new Dictionary<string, float>();
    private static bool s_BusAnalyzer;
    private static string s_DspBusSetting;

    /// <summary>Adds a cue sheet; its acb is there only when the acb file is (a relative path is under the streaming assets).</summary>
    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile)
    {
        CriAtomCueSheet sheet = new CriAtomCueSheet();
        sheet.name = name;
        sheet.acbFile = acbFile;
        sheet.awbFile = awbFile;
        string path = ResolvePath(acbFile);
        if (path != null && File.Exists(path))
        {
            sheet.acb = new CriAtomExAcb(path);
        }
        s_CueSheets[name] = sheet;
        return sheet;
    }

    public static CriAtomCueSheet GetCueSheet(string name)
    {
        CriAtomCueSheet sheet;
        return name != null && s_CueSheets.TryGetValue(name, out sheet) ? sheet : null;
    }

    public static void RemoveCueSheet(string name)
    {
        CriAtomCueSheet sheet = GetCueSheet(name);
        if (sheet == null)
        {
            return;
        }
        if (sheet.acb != null)
        {
            sheet.acb.Dispose();
        }
        s_CueSheets.Remove(name);
    }

    public static CriAtomExAcb GetAcb(string cueSheetName)
    {
        CriAtomCueSheet sheet = GetCueSheet(cueSheetName);
        return sheet != null ? sheet.acb : null;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        s_CategoryVolumes[name] = volume;
    }

    public static void AttachDspBusSetting(string settingName)
    {
        s_DspBusSetting = settingName;
    }

    public static void SetBusAnalyzer(bool sw)
    {
        s_BusAnalyzer = sw;
    }

    /// <summary>The levels of a bus: silence, as nothing is played aloud.</summary>
    public static CriAtomExAsr.BusAnalyzerInfo GetBusAnalyzerInfo(string busName)
    {
        return new CriAtomExAsr.BusAnalyzerInfo();
    }

    private static string ResolvePath(string file)
    {
        if (string.IsNullOrEmpty(file))
        {
            return null;
        }
        return Path.IsPathRooted(file) ? file : Path.Combine(Application.streamingAssetsPath, file);
    }
}

public class CriAtomCueSheet
{
    public string name = "";
    public string acbFile = "";
    public string awbFile = "";
    public CriAtomExAcb acb;
}

/// <summary>A loaded cue sheet file; its cue table is not read, so no cue has info.</summary>
public class CriAtomExAcb : IDisposable
{
    private readonly string _path;
    private bool _disposed;

    public CriAtomExAcb(string path)
    {
        _path = path;
    }

    public bool GetCueInfo(int cueId, out CriAtomEx.CueInfo info)
    {
        info = new CriAtomEx.CueInfo();
        return false;
    }

    public void Dispose()
    {
        _disposed = true;
    }
}

public static class CriAtomEx
{
    public struct CueInfo
    {
        public long length;
    }
}

public static class CriAtomExAsr
{
    public class BusAnalyzerInfo
    {
        public float[] peakLevels = new float[8];
    }
}

/// <summary>Volume, mute and pause by category name.</summary>
public static class CriAtomExCategory
{
    private static readonly Dictionary<string, float> s_Volumes = new Dictionary<string, float>();
    private static readonly HashSet<string> s_Muted = new HashSet<string>();
    private static readonly HashSet<string> s_Paused = new HashSet<string>();

    public static void SetVolume(string name, float volume)
    {
        s_Volumes[name] = volume;
    }

    public static void Mute(string name, bool mute)
    {
        if (mute) s_Muted.Add(name); else s_Muted.Remove(name);
    }

    public static void Pause(string name, bool pause)
    {
        if (pause) s_Paused.Add(name); else s_Paused.Remove(name);
    }
}

/// <summary>The runtime's server object; made by CriWareInitializer, it passes the application's pause on to its listeners.</summary>
public class CriAtomServer : MonoBehaviour
{
    private static CriAtomServer _instance;

    public Action<bool> onApplicationPausePreProcess;
    public Action<bool> onApplicationPausePostProcess;

    internal static void CreateInstance()
    {
        if (_instance != null)
        {
            return;
        }
        GameObject go = new GameObject("CriAtomServer");
        _instance = go.AddComponent<CriAtomServer>();
        DontDestroyOnLoad(go);
    }

    private void OnApplicationPause(bool pause)
    {
        if (onApplicationPausePreProcess != null)
        {
            onApplicationPausePreProcess(pause);
        }
        if (onApplicationPausePostProcess != null)
        {
            onApplicationPausePostProcess(pause);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}

/// <summary>Starts the runtime: after Initialize the server object is there.</summary>
public class CriWareInitializer : MonoBehaviour
{
    public void Initialize()
    {
        CriAtomServer.CreateInstance();
    }
}
