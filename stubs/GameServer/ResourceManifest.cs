// Stand-in for the resource server's manifest: the list of the game's downloadable files, made from
// the files the server holds.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class ResourceManifest
    {
        /// <summary>The folder of the asset files under the patch folder, and the manifest's path there.</summary>
        public const string Folder = "AssetBundles";
        public const string Path = Folder + "/manifest";

        /// <summary>
        /// One row a file, "type,name,hash,size,category,flags": every file is an asset of no
        /// category, downloaded before play and in the tutorial (flags p and t).
        /// </summary>
        public static string Build(string folder)
        {
            StringBuilder manifest = new StringBuilder();
            if (!Directory.Exists(folder))
            {
                return "";
            }
            string root = System.IO.Path.GetFullPath(folder) + System.IO.Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = System.IO.Path.GetFullPath(file).Substring(root.Length).Replace('\\', '/');
                if (name == "manifest")
                {
                    continue;
                }
                byte[] bytes = File.ReadAllBytes(file);
                manifest.Append("AssetBundle,").Append(name).Append(',').Append(Hash(bytes)).Append(',')
                    .Append(bytes.Length).Append(",,pt\n");
            }
            return manifest.ToString();
        }

        private static string Hash(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }
    }
}
