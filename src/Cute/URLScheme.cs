/*
 * Parses the URL the app is reopened with after a combine or migration flow, keeps the parsed
 * fields in static state and passes the outcome to DataMigration. Each platform entry point clears
 * that state, parses, and then calls ProcessSetting, which does nothing unless a scheme was found.
 * The Is checks compare the parsed process, result and identifiers against Certification.
 * DataMigration.ProgressOver calls Clear when the flow ends.
 */
using UnityEngine;

namespace Cute
{
public class URLScheme
{
    private enum CPTYPE
    {
        IORI = 1,
        ALIVE
    }

    private const string COMBINE = "combine";
    private const string MIGRATION = "migration";
    private const string OK = "ok";
    private const string NG = "ng";
    private const string IORI = "cg";
    private const string ALIVE = "pc";

    public const string EC_MIGRATION_CANCEL = "3070";
    public const string EC_COMBINE_CANCEL = "3060";
    public const string EC_MIGRATION_ALREADY_RECORDED = "3061";
    public const string EC_COMBINE_NO_URL = "3054";
    public const string EC_MIGRATION_NO_URL = "3063";
    public const string EC_COMBINE_EXEC_HAVE_RECORD = "3057";
    

    private static string process = "";
    private static string result = "";

    private static string scheme = "";
    private static int short_udid = 0;
    private static string udid = "";
    private static string error_code = "";
    private static string campaign_data = "";
    private static int app_type = 0;

    public static string CampaignData { get => campaign_data; }
    public static int AppType { get => app_type; }

    public static void URLSchemeStartAndroid()
    {
        GetURLSchemeParamsAndroid();
        ProcessSetting();
    }

    public static void URLSchemeStartiOS(string message)
    {
        GetURLSchemeParamsiOS(message);
        ProcessSetting();
    }

    public static bool IsCombineOK()
    {
        // A combine counts as OK only if short_udid equals Certification.ShortUdid; a result
        // carrying any other value falls through.
        return (process == COMBINE && result == OK && short_udid == Certification.ShortUdid);
    }

    public static bool IsCombineNG()
    {
        return (process == COMBINE && result == NG && error_code != "");
    }

    public static bool IsMigrationOK()
    {
        return (process == MIGRATION && result == OK && udid == Certification.Udid);
    }

    public static bool IsMigrationNG()
    {
        return (process == MIGRATION && result == NG && error_code != "");
    }

    public static bool IsMigrationFinished()
    {
        // Matches a migration NG carrying EC_MIGRATION_ALREADY_RECORDED, and such a result also
        // satisfies IsMigrationNG.
        return (process == MIGRATION && result == NG && error_code == EC_MIGRATION_ALREADY_RECORDED);
    }

    public static void Clear()
    {
        // campaign_data and app_type are left alone here, and only ClearCampaignData resets them.
        scheme = "";
        process = "";
        result = "";
        short_udid = 0;
        udid = "";
        error_code = "";
    }

    public static void ClearCampaignData()
    {
        campaign_data = "";
        app_type = 0;
    }

    private static void GetURLSchemeParamsAndroid()
    {
        Clear();
    }

    private static void GetURLSchemeParamsiOS(string url)
    {
        Clear();
        // An empty message falls back to the URL stored under iOSUrlScheme in PlayerPrefs. That
        // entry is deleted after reading, so it is handled only once.
        if (url == "")
        {
            url = PlayerPrefs.GetString("iOSUrlScheme");
            PlayerPrefs.DeleteKey("iOSUrlScheme");
        }
        // Without :// the fields stay cleared, so ProcessSetting sees an empty scheme and
        // dispatches nothing.
        if (url.IndexOf("://") < 0)
        {
            return;
        }
        scheme = url.Substring(0, url.IndexOf("://"));
        AnalysisResult(url.Substring(url.IndexOf("://") + 3));
    }

    private static void ProcessSetting()
    {
        if (scheme == "")
        {
            return;
        }
        // The checks run in the order combine OK, combine NG, migration OK, migration NG, and only
        // the first match is dispatched.
        if (IsCombineOK())
        {
            DataMigration.CombineSucceed();
        }
        else if (IsCombineNG())
        {
            DataMigration.CombineFailed();
        }
        else if (IsMigrationOK())
        {
            DataMigration.MigrationSucceed();
        }
        else if (IsMigrationNG())
        {
            DataMigration.MigrationFailed();
        }
    }

    private static void AnalysisResult(string host)
    {
        UIManager.GetInstance().AccountTransferHelper.GetAppleData(host);
    }
}
}
