// Stand-in for the NtCustomPlugin native plug-in (OS facts, native alerts and the window's buttons) on a desktop.
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public static class NtCustomPlugin
{
    public static bool IsMiniSizeBtnHidden { get; private set; }

    public static string GetOSName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "Windows";
        }
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return "macOS";
        }
        return "Linux";
    }

    public static string GetOSVersion()
    {
        return Environment.OSVersion.Version.ToString();
    }

    /// <summary>A desktop has no IMEI.</summary>
    public static string GetIEMI()
    {
        return "";
    }

    /// <summary>No location service on a desktop.</summary>
    public static string GetLocation()
    {
        return "";
    }

    /// <summary>Not an emulator.</summary>
    public static bool IsImitator()
    {
        return false;
    }

    /// <summary>Names of the running processes, comma separated.</summary>
    public static string GetProcessInfoList()
    {
        try
        {
            return string.Join(",", Process.GetProcesses().Select(p => p.ProcessName).Distinct().OrderBy(n => n));
        }
        catch (Exception)
        {
            return "";
        }
    }

    public static void HideMiniSizeBtn(bool enable)
    {
        IsMiniSizeBtnHidden = enable;
    }

    /// <summary>The native alert is shown as a log line; nothing is sent back.</summary>
    public static void OpenNetworkSolutionAlert(string url, string title, string message, string buttonLabelRetry, string buttonLabelDevAccount, string returnTargetName, string returnMethodRetry)
    {
        UnityEngine.Debug.LogWarning(string.Format("[NetworkSolutionAlert] {0}: {1} ({2})", title, message, url));
    }

    /// <summary>Shows the message, then quits.</summary>
    public static void QuitApplication(string title, string message)
    {
        UnityEngine.Debug.LogError(title + ": " + message);
        Application.Quit();
    }
}
