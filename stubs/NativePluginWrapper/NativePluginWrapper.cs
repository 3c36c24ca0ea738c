// Stand-in for the framework's native plug-in wrapper (clipboard and web cache) on a desktop.
using System.IO;
using UnityEngine;

namespace Cute
{
    public static class NativePluginWrapper
    {
        /// <summary>The text last copied.</summary>
        public static string Clipboard { get; private set; } = "";

        public static void SetStringToClipboard(string text)
        {
            Clipboard = text ?? "";
        }

        /// <summary>Empties the cache of web downloads.</summary>
        public static void ClearWWWCache()
        {
            DirectoryInfo cache = new DirectoryInfo(Application.temporaryCachePath);
            foreach (FileInfo file in cache.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo dir in cache.GetDirectories())
            {
                dir.Delete(true);
            }
        }
    }
}
