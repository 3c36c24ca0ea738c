/*
 * Tracks an account combine or migration that runs outside the app. CombineStart or MigrationStart
 * opens a URL and raises a static in-progress flag. ProgressOver lowers the flag and wipes the
 * parsed URLScheme result. A success from either path is stored as the saved key COMBINED set to
 * 1, which isCombineSucceed reads back.
 */
using UnityEngine;

namespace Cute
{
public class DataMigration
{
    public enum status
    {
        NONE = 0,
        OVER,
        FAIL,
    }

    private static bool inProgress = false;

    public static bool canCombine()
    {
        // Combining is offered only once Certification.ViewerId is non-zero.
        if (Certification.ViewerId != 0)
        {
            return true;
        }
        return false;
    }

    public static void CombineStart(string url)
    {
        Application.OpenURL(url);
        inProgress = true;
    }

    public static bool isCombineSucceed()
    {
        if (Toolbox.SavedataManager.GetInt("COMBINED") != 1)
        {
            return false;
        }
        return true;
    }

    public static bool isProgressing()
    {
        return inProgress;
    }

    public static void ProgressOver()
    {
        inProgress = false;
        URLScheme.Clear();
    }

    public static void CombineSucceed()
    {
        Toolbox.SavedataManager.SetInt("COMBINED", 1);
    }

    public static void CombineFailed()
    {
    }

    public static void MigrationStart(string url)
    {
        Application.OpenURL(url);
        inProgress = true;
    }

    public static void MigrationSucceed()
    {
        CombineSucceed();
    }

    public static void MigrationFailed()
    {
    }
}
}
