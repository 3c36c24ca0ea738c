/*
 * Reads and writes settings and flags through ObscuredPrefs. Start registers this instance as
 * Toolbox.SavedataManager, which lets other code such as DataMigration reach it. Every keyed get,
 * set, delete and has call appends the string that PlayerSaveDataBindViewID_NT.GetViewIdStr
 * returns for that key. The stored name is therefore the given key plus that suffix. DeleteAll and
 * Save take no key and act on ObscuredPrefs as a whole.
 */
using System.Text;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Cute
{
/// <summary>
/// セーブデータマネージャー
/// </summary>
public class SavedataManager : MonoBehaviour, IManager
{
    public const string RESOURCE_VERSION_KEY = "RES_VER";
    public const string LANGUAGE_FIRST_SET = "LANG_FIRST_SET";
    public const string LANGUAGE_KEY = "LANG_SETTING";
    public const string LANGUAGE_SOUND_KEY = "LANG_SOUND_SETTING";
    public const string LANGUAGE_FONT_KEY = "LANG_FONT";
    public static string OMOTENASHI_COUNTRY_KEY = "OMOTE_COUNTRY";
    public static string LANGUAGE_CHANGE = "LANG_CHANGE";

    void Start()
    {
        // Toolbox.SavedataManager stays null until this Start has run, so earlier callers see
        // null.
        Toolbox.SavedataManager = this;
    }

    void OnDestroy()
    {
    }

    public void DeleteAll()
    {
        ObscuredPrefs.DeleteAll();
    }

    public void DeleteKey(string key)
    {
        // The suffix is looked up again on every call. A value written and later read under the
        // same key reaches the same stored name only if GetViewIdStr returns the same string both
        // times.
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        ObscuredPrefs.DeleteKey(key);
    }

    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        return ObscuredPrefs.GetFloat(key, defaultValue);
    }

    public void SetFloat(string key, float value)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        ObscuredPrefs.SetFloat(key, value);
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        return ObscuredPrefs.GetInt(key, defaultValue);
    }

    public void SetInt(string key, int value)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        ObscuredPrefs.SetInt(key, value);
    }

    public string GetString(string key, string defaultValue = "")
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        return ObscuredPrefs.GetString(key, defaultValue);
    }

    public void SetString(string key, string value)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        ObscuredPrefs.SetString(key, value);
    }

    public bool HasKey(string key)
    {
        key += PlayerSaveDataBindViewID_NT.GetViewIdStr( key );

        return ObscuredPrefs.HasKey(key);
    }

    public void Save()
    {
        ObscuredPrefs.Save();
    }

    public void SetResourceVersion( string version )
    {
        SetString(RESOURCE_VERSION_KEY, version);
    }

    /// <summary>
    /// バージョンを取得
    /// </summary>
    public string GetResourceVersion()
    {
        // When no version has been saved, the fixed string 10000200 is returned.
        return GetString(RESOURCE_VERSION_KEY, "10000200");
    }
}

}
