/*
 * Reads the CSV manifests packed in StreamingAssets, maps each listed file name to its md5, and on
 * the first run writes those hashes into the local asset hash store. Start resets the map, queues
 * the sound and movie manifests as pending tasks, and loads the main manifest. The main manifest's
 * rows name further manifests, which are queued too and then loaded in turn, followed by sound and
 * movie. Each finished non-main manifest leaves the pending list; when the list empties,
 * Co_SaveDataHash runs and sets IsFinished. A failed load sets IsCanceled and leaves its task
 * pending, so IsFinished stays false.
 */
using Cute;
using LitJson;
using BrivoRix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Wizard;
using Wizard.Title;

namespace Zenvalor
{
    using static Cute.Toolbox;
    public class PersistenceManager : ITitleProc
    {
        public static string StreamingPackageSymbol = "STREAMING_PACKAGE";
        public bool IsFinished { get; private set; }
        public bool IsCanceled { get; private set; }

        private const string manifestPath = "manifest/";
        private const string assetbundlePath = "a/";
        /// <summary>
        /// Static so that CheckUseStreamingAssets can read it without an instance. It is null until
        /// Start runs, and Start replaces it with an empty map.
        /// </summary>
        private static Dictionary<string, PersistAssetHandle> persistData = null;

        string manifestAssetPath { get { return "file://" + Application.streamingAssetsPath + "/" + manifestPath; } }
        /// <summary>
        /// Holds the last app version as ASCII text.
        /// </summary>
        public static string versionPathStatic { get { return Application.persistentDataPath + "/appVersion.bytes"; } }
        string versionPath { get { return versionPathStatic; } }

        private MonoBehaviour m_coroutineObj;
        private const string Func_DeleteFolder = "DeleteFolderFiles";

        List<string> loadedName = new List<string>();
        private int totalManifestCnt = 0;
        /// <summary>
        /// Saved-data key set to "1" once the packaged hashes have been written, which makes later
        /// runs skip the write.
        /// </summary>
        private const string CHECK_FLAG = "STREAMING_PACKAGE_DONE";

        public PersistenceManager(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }
        public void Start()
        {
            string currentVersion = Application.version;
            CheckAppIsNewVersion(currentVersion);
            // Must exist before Co_LoadManifest adds rows to it.
            persistData = new Dictionary<string, PersistAssetHandle>();
            // Queued up front so the pending list cannot empty before these two are loaded at the
            // end of the main manifest.
            AddLoadTask("soundmanifest");
            AddLoadTask("moviemanifest");
            m_coroutineObj.StartCoroutine(Co_LoadManifest("manifest_assetmanifest"));
        }

        private void SaveAppVersionFile(string currentVersion)
        {
            try
            {
                // FileMode.Create truncates any earlier file; errors are logged, not thrown.
                using (FileStream fs = new FileStream(versionPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] contentBytes = Encoding.ASCII.GetBytes(currentVersion);
                    fs.Write(contentBytes, 0, contentBytes.Length);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (System.Exception e)
            { Debug.LogError(e.Message); Debug.LogError(e.StackTrace); }
        }

        /// <summary>
        /// Returns true when the version file is missing or holds a different string, and each of
        /// these cases sends a cache-delete log. Returns false on a match, and also when reading
        /// throws.
        /// </summary>
        private bool CheckAppIsNewVersion(string currentVersion)
        {
            try
            {

                if (!File.Exists(versionPath))
                {
                    NtDRPF.SendCacheDeleteLog("[PersistManager] " + "CheckAppIsNewVersion no versionfile");
                    return true;
                }

                using (FileStream fs = new FileStream(versionPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] bytes = new byte[fs.Length];
                    int length = (int)fs.Length;
                    int ret = fs.Read(bytes, 0, length);
                    string lastVersion = Encoding.ASCII.GetString(bytes, 0, ret);
                    fs.Flush();
                    fs.Close();
                    if (lastVersion != currentVersion)
                    {
                        NtDRPF.SendCacheDeleteLog("[PersistManager] " + "CheckAppIsNewVersion lastVersion != currentVersion");
                        return true;
                    }
                    return false;
                }
            }
            catch (System.Exception e)
            { Debug.LogError(e.Message); Debug.LogError(e.StackTrace); }
            return false;
        }

        private void DeleteResourceFolder()
        {
        }

        private IEnumerator Co_LoadManifest(string name)
        {
            // Only the main manifest lists further manifests. Its rows are loaded and queued, but
            // the main manifest is never added as a task itself.
            bool isMainManifest = name == "manifest_assetmanifest";
            string assetPath = manifestAssetPath + name;

            WWW www = new WWW(assetPath);
            if (www == null) { IsCanceled = true; yield break; }
            while (!www.isDone)
                yield return null;

            if (!string.IsNullOrEmpty(www.error))
            {
                IsCanceled = true; yield break;
            }

            string result = www.text;
            if (!string.IsNullOrEmpty(result))
            {
                ArrayList records = null;
                records = Cute.Utility.ConvertCSV(result, false);
                // Yields a frame after every 200 rows so that a large manifest is spread over
                // several frames.
                int loopCounter = 0;
                for (int i = 0; i < records.Count; i++)
                {
                    loopCounter += 1;
                    if (loopCounter > 200)
                    {
                        yield return new WaitForEndOfFrame();
                        loopCounter = 0;
                    }
 
                    string[] record = (string[])((ArrayList)records[i]).ToArray(typeof(string));
                    // Rows need more than four columns; shorter ones are skipped.
                    if (record.Length > 4)
                    {
                        string filename = string.Empty;
                        string directory = string.Empty;
                        // Column 0 is split at '/': "a/xyz" gives directory "a/" and filename
                        // "xyz", and with no '/' the directory is empty. Only the first two
                        // segments are used.
                        if (record[0].Split('/').Length > 1) 
                        {
                            filename = record[0].Split('/')[1];
                            directory = record[0].Split('/')[0] + "/";
                        }
                        else // streaming/manifest..
                        {
                            filename = record[0];
                            directory = string.Empty;    
                        }
                       

                        PersistAssetHandle handle = new PersistAssetHandle();

                        handle.isManifest = isMainManifest;
                        handle.directory = directory;
                        handle.filename = filename;
                        handle.md5 = record[1];

                        // Keyed by file name alone, so the first row with a given name wins and
                        // later duplicates are dropped, even from another directory.
                        if (!persistData.ContainsKey(filename))
                            persistData.Add(filename, handle);

                        if (isMainManifest)
                        {
                            AddLoadTask(filename);
                            loadedName.Add(filename);
                        }
                    }
                }
            }

            www.Dispose();

            // Non-main manifests report completion one frame later, and that report may start
            // Co_SaveDataHash.
            if (!isMainManifest)
            {
                yield return null;
                DoneLoadTask(name);
            }
            else
            {
                // Sub-manifests load strictly in order, each one awaited and followed by an
                // end-of-frame wait.
                for (int i = 0; i < loadedName.Count; i++)
                {
                    yield return m_coroutineObj.StartCoroutine(Co_LoadManifest(loadedName[i]));
                    yield return new WaitForEndOfFrame();
                }
                yield return Co_LoadManifest("soundmanifest");
                yield return new WaitForEndOfFrame();
                yield return Co_LoadManifest("moviemanifest");
            }
        }

        /// <summary>
        /// Returns true only when Start has built the map, the file is listed, and its md5 matches
        /// the packaged one.
        /// </summary>
        public static bool CheckUseStreamingAssets(string filename, string md5, string versionCode)
        {
            if (persistData == null) return false;
            if (!persistData.ContainsKey(filename)) return false;

            if (persistData[filename].md5 == md5)
            {
                return true;
            }
            // 否则ok，这里本地无数据，md5不一致，由后边的检查来返回结果
            return false;
        }

        private List<string> _currentManifestTask = new List<string>();

        /// <summary>
        /// Duplicate names are ignored, so a manifest is counted once however often it is queued.
        /// </summary>
        private void AddLoadTask(string manifestName)
        {
            if (!_currentManifestTask.Contains(manifestName))
            {
                _currentManifestTask.Add(manifestName);
            }
        }

        /// <summary>
        /// Names that are not pending are ignored; removing the last pending one starts the hash
        /// save.
        /// </summary>
        private void DoneLoadTask(string manifestName)
        {
            if (_currentManifestTask.Contains(manifestName))
            {
                _currentManifestTask.Remove(manifestName);
                if (_currentManifestTask.Count == 0)
                {
                    m_coroutineObj.StartCoroutine(Co_SaveDataHash());
                }
            }
        }

        private IEnumerator Co_SaveDataHash()
        {
            // An unset key reads as "0", so the write happens on the first completed run and is
            // skipped once the flag is "1".
            if (SavedataManager.GetString(CHECK_FLAG, "0") == "0")
            {
                foreach (PersistAssetHandle data in persistData.Values)
                {
                    // Manifest files themselves are not recorded. Hashes are saved under directory
                    // plus file name, e.g. "a/xyz".
                    if (!data.isManifest)
                    {
                        AssetManager.SaveLocalDatahash(data.directory + data.filename, data.md5);
                    }
                }
                SavedataManager.SetString(CHECK_FLAG, "1");
            }

            // Set whether or not the hashes were written this time.
            IsFinished = true;
            yield break;
        }
    }

    /// <summary>
    /// 资源处理对象
    /// </summary>
    public class PersistAssetHandle
    {
        /// <summary>
        /// True for rows read from the main manifest, i.e. entries that are themselves manifests.
        /// </summary>
        public bool isManifest { get; set; }
        public string filename { get; set; }
        public string md5 { get; set; }
        public string directory { get; set; }
    }
}
