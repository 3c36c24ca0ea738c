// Stands in for the device's native time plugin (how long the app has been running on the device).
public static class TimeNativePlugin
{
    /// <summary>Seconds since the app started on the device.</summary>
    public static double GetDeviceOperatingTime()
    {
        return (System.DateTime.Now - System.Diagnostics.Process.GetCurrentProcess().StartTime).TotalSeconds;
    }
}
