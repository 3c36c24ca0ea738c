/*
 * Keeps a table of AssetHandles keyed by manifest name. InitializeManifest builds it from the
 * pre-installed manifest and then the downloaded one, whose rows overwrite matching names. The
 * download lists filter that table by flags, category, data mode and each handle's IsLatest.
 * DownloadAssets queues the files it needs on an AsyncJob with four workers; each success writes
 * the file, records its hash in a static key-value store shared by all instances, and marks the
 * handle current. LoadObject and the unload methods share a cache of loaded objects keyed by path,
 * and paths containing a no-unload group name are spared. Start creates the job and the paths, so
 * it must run before any download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// アセットマネージャー
    /// Keeps the resource manifest (one AssetHandle per file), the folders the files are saved
    /// in, the hashes of the copies on disk, the download of files and the cache of loaded assets.
    /// </summary>
    public class AssetManager : MonoBehaviour, IManager
    {
        public enum _tag_datamode
        {
            DATAMODE_PREIN,
            DATAMODE_ALLDL,
            DATAMODE_HYBRID,
        }

        /// <summary>
        /// Static, so every manager shares one data mode. PREIN keeps Sound files out of the
        /// download lists unless _isUsePersistSound_PreIncircumstance is set, and ALLDL makes
        /// IsShouldLoadPreinResource always false.
        /// </summary>
        public static _tag_datamode s_DriveDataMode = _tag_datamode.DATAMODE_HYBRID;

        public const string MANIFEST_FILE_NAME = "manifest";
        private const string DATAHASH_DB_NAME = "manifest_datahash.db";
        private const string TEMPORARY_FOLDER = "Temporary/";
        /// <summary>
        /// The AsyncJob is built in Start with this number of workers.
        /// </summary>
        private const int DOWNLOAD_THREAD_NUM = 4;

        public bool _isUseStreamingAsset = false;
        public bool _isUsePersistSound_PreIncircumstance = false;

        /// <summary>
        /// Opened lazily through DatahashKVS and shared across instances; OnDestroy closes it and
        /// clears it.
        /// </summary>
        private static ManifestDatahashKVS s_datahashKVS;
        /// <summary>
        /// Once set, DatahashKVS stops trying to open the database and keeps returning null.
        /// </summary>
        private static bool s_isResourceDataBaseError;
        /// <summary>
        /// One HttpClient is shared by all downloads.
        /// </summary>
        private static readonly HttpClient s_httpClient = new HttpClient();

        private readonly Dictionary<string, AssetHandle> _assetHandleDict = new Dictionary<string, AssetHandle>();
        /// <summary>
        /// Keyed by the exact path passed to LoadObject.
        /// </summary>
        private readonly Dictionary<string, UnityEngine.Object> _loadedAssets = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// These are substrings: a loaded path containing any of them is kept by UnloadAsset and
        /// UnloadAssetAll.
        /// </summary>
        private readonly HashSet<string> _noUnloadGroupNames = new HashSet<string>();
        /// <summary>
        /// Names whose cache entries ClearTemporaryFileAll removes.
        /// </summary>
        private readonly HashSet<string> _temporaryAssets = new HashSet<string>();
        /// <summary>
        /// When empty, every category passes IsInCategory.
        /// </summary>
        private string[] _categoryList = new string[0];
        private AsyncJob _downloadJob;
        private bool _isDownloadAsBg;
        /// <summary>
        /// Counts objects LoadObject newly put into the cache since the last ResetLoadCount.
        /// </summary>
        private int _loadCount;
        private string _savePath;
        private string _packagePath;

        void Start()
        {
            _downloadJob = new AsyncJob(this, DOWNLOAD_THREAD_NUM);
            _downloadJob.Start();
            createSavePath();
            createPackagePath();
            Toolbox.AssetManager = this;
        }

        void OnDestroy()
        {
            // The hash database is the manager's: it closes with it.
            if (s_datahashKVS != null)
            {
                // Nulling the field lets a later access open the database afresh, unless the error
                // flag has been set.
                s_datahashKVS.Dispose();
                s_datahashKVS = null;
            }
        }

        /// <summary>
        /// 1024 steps with a unit: "512B", "1.5KB", "20.3MB", "1.2GB".
        /// </summary>
        public static string GetSuffixByDigit(float size)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            int unit = 0;
            // Division stops at GB, so 2 TB of bytes shows as "2048.0GB".
            while (size >= 1024f && unit < units.Length - 1)
            {
                size /= 1024f;
                unit++;
            }
            // Plain bytes are shown whole and truncated (1023.9 gives "1023B"); larger units get
            // one decimal, e.g. 1536 gives "1.5KB".
            return unit == 0 ? string.Format("{0}{1}", (long)size, units[unit]) : string.Format("{0:0.0}{1}", size, units[unit]);
        }

        /// <summary>Folder of cached banner pictures.</summary>
        public static string cachePicPath
        {
            get { return Application.persistentDataPath + "/CachePic/"; }
        }

        /// <summary>
        /// The folder downloaded files of that type are saved in, ending with a slash: below the
        /// resource path CustomPreference builds (the persistent data path until it is built), in
        /// the folder CustomPreference names for the type.
        /// </summary>
        public static string getAssetSavePath(AssetHandle.AssetType type)
        {
            string root = CustomPreference.GetResourcePath();
            if (string.IsNullOrEmpty(root))
            {
                root = Application.persistentDataPath;
            }
            // Trailing slashes on the root are trimmed, so exactly one slash separates it from the
            // folder name.
            return root.TrimEnd('/') + "/" + getFolderName(type);
        }

        /// <summary>The server folder files of that type are downloaded from, ending with a slash.</summary>
        public static string getResourceURL(AssetHandle.AssetType type)
        {
            // A null server URL becomes "", so the result is just the folder name, and
            // InitializeManifest, finding no "://", skips the download.
            string url = CustomPreference.GetResourceServerURL() ?? "";
            if (url.Length > 0 && !url.EndsWith("/"))
            {
                url += "/";
            }
            return url + getFolderName(type);
        }

        private static string getFolderName(AssetHandle.AssetType type)
        {
            switch (type)
            {
                case AssetHandle.AssetType.Sound:
                case AssetHandle.AssetType.SoundManifest:
                    return CustomPreference.GetSoundFolderName();
                case AssetHandle.AssetType.TemporarySound:
                    // Temporary sounds sit in a subfolder of the sound folder, so
                    // ClearTemporaryFileAll can delete them without touching the other sounds.
                    return CustomPreference.GetSoundFolderName() + TEMPORARY_FOLDER;
                case AssetHandle.AssetType.Movie:
                case AssetHandle.AssetType.MovieManifest:
                    return CustomPreference.GetMovieFolderName();
                default:
                    // Manifest, AssetBundle and any other type not listed above share the asset
                    // bundle folder.
                    return CustomPreference.GetAssetBundleFolderName();
            }
        }

        private static ManifestDatahashKVS DatahashKVS
        {
            get
            {
                // The open is attempted on first access and retried on each access until it fails
                // once.
                if (s_datahashKVS == null && !s_isResourceDataBaseError)
                {
                    try
                    {
                        s_datahashKVS = new ManifestDatahashKVS(Path.Combine(Application.persistentDataPath, DATAHASH_DB_NAME));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("AssetManager: the hash database can't be opened: " + e.Message);
                        s_isResourceDataBaseError = true;
                    }
                }
                return s_datahashKVS;
            }
        }

        /// <summary>Records the hash of the copy on disk of a file ("directory/filename").</summary>
        public static void SaveLocalDatahash(string name, string hash)
        {
            if (DatahashKVS != null)
            {
                // A null hash is stored as "".
                DatahashKVS.Set(name, hash ?? "");
            }
        }

        public static string LoadLocalDatahash(string name)
        {
            // Without a database, every lookup gives "".
            return DatahashKVS != null ? DatahashKVS.Get(name) : "";
        }

        /// <summary>True when the hash database could not be opened.</summary>
        public bool IsResourceDataBaseError
        {
            // Reading DatahashKVS may itself try to open the database first.
            get { return DatahashKVS == null && s_isResourceDataBaseError; }
        }

        public void SetCategoryList(string[] categorys)
        {
            // Null and empty names are dropped, so a list of blanks means no category filter.
            _categoryList = categorys.Where(c => !string.IsNullOrEmpty(c)).ToArray();
        }

        public void createSavePath()
        {
            _savePath = getAssetSavePath(AssetHandle.AssetType.AssetBundle);
        }

        public void createPackagePath()
        {
            // This path lies under streaming assets, not the save path; InitializeManifest reads
            // the pre-installed manifest from here.
            _packagePath = Application.streamingAssetsPath + "/" + CustomPreference.GetAssetBundleFolderName();
        }

        /// <summary>Makes every folder downloads are written to; false when one can't be made.</summary>
        public bool CreateLocalFileCacheDirectories()
        {
            try
            {
                // One call per AssetType; types that share a folder simply create it again, which
                // CreateDirectory allows.
                foreach (AssetHandle.AssetType type in Enum.GetValues(typeof(AssetHandle.AssetType)))
                {
                    Directory.CreateDirectory(getAssetSavePath(type));
                }
                Directory.CreateDirectory(cachePicPath);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("AssetManager: " + e.Message);
                return false;
            }
        }

        public void AddNoUnloadAssetGroupName(string name)
        {
            _noUnloadGroupNames.Add(name);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so a caller's changes alter the table.
        /// </summary>
        public Dictionary<string, AssetHandle> GetAssetHandelDict()
        {
            return _assetHandleDict;
        }

        /// <summary>
        /// The handle of a manifest name. With ignoreCase the name is also tried in lower case,
        /// as bundle names are written.
        /// </summary>
        public AssetHandle GetAssetHandle(string name, bool ignoreCase = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            AssetHandle handle;
            if (_assetHandleDict.TryGetValue(name, out handle))
            {
                return handle;
            }
            // Only the exact name and then its lower-case form are tried, so a mixed-case key in
            // the table is not found from another casing.
            if (ignoreCase && _assetHandleDict.TryGetValue(name.ToLowerInvariant(), out handle))
            {
                return handle;
            }
            return null;
        }

        /// <summary>
        /// Reads the manifest: the pre-installed one from the streaming assets folder, then the
        /// downloaded one, fetching it first when a resource server is set. Rows are
        /// "type,name,hash,size,category,flags" where flags holds p (pre-download), t (tutorial)
        /// and b (big).
        /// </summary>
        public IEnumerator InitializeManifest(Action callback, bool isTutorial)
        {
            // Clearing also drops handles that CachePersistantAssetBeforeManifestLoad registered
            // earlier.
            _assetHandleDict.Clear();
            // Pre-installed rows go in first; a downloaded row with the same name replaces its row
            // and leaves useStreamingAsset false.
            ReadManifest(Path.Combine(_packagePath ?? Application.streamingAssetsPath, MANIFEST_FILE_NAME), true);

            string localPath = getAssetSavePath(AssetHandle.AssetType.Manifest) + MANIFEST_FILE_NAME;
            string url = getResourceURL(AssetHandle.AssetType.Manifest) + MANIFEST_FILE_NAME;
            if (url.Contains("://"))
            {
                // A failed download writes nothing, so any earlier file at localPath is read as it
                // is, and with no file nothing is added.
                yield return DownloadFile(url, localPath, null);
            }
            ReadManifest(localPath, false);

            if (isTutorial)
            {
                // Until the tutorial is done only its own files count as needed.
                foreach (AssetHandle handle in _assetHandleDict.Values)
                {
                    // The AND keeps the p flag only on rows that are also marked t;
                    // isTutorialDownload itself is left unchanged.
                    handle.isPreDownload = handle.isPreDownload && handle.isTutorialDownload;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void ReadManifest(string path, bool isPackage)
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                // Comment lines starting with # and rows with fewer than three fields are skipped.
                // For example, a row whose size is 2048, category ui and flags pt gives fileSize
                // 2048, category "ui", pre-download and tutorial set, and big unset.
                string[] row = line.Trim().Split(',');
                if (row.Length < 3 || row[0].StartsWith("#"))
                {
                    continue;
                }
                AssetHandle handle = new AssetHandle(row[0], row[1], row[2], null, false, false);
                long size;
                // A missing or unparsable size keeps whatever fileSize the constructor set.
                if (row.Length > 3 && long.TryParse(row[3], out size))
                {
                    handle.fileSize = size;
                }
                handle.category = row.Length > 4 ? row[4] : "";
                string flags = row.Length > 5 ? row[5] : "";
                // Flags are matched as substrings, so their order does not matter and other
                // letters are ignored.
                handle.isPreDownload = flags.Contains("p");
                handle.isTutorialDownload = flags.Contains("t");
                handle.isBig = flags.Contains("b");
                handle.useStreamingAsset = isPackage;
                if (!isPackage)
                {
                    // Only downloaded rows set isReDownloadAsset, taken from the handle's IsLatest
                    // at the moment it is read.
                    handle.isReDownloadAsset = !handle.IsLatest;
                }
                // A later row with the same manifest name overwrites an earlier one.
                _assetHandleDict[handle.manifestName] = handle;
            }
        }

        private bool IsInCategory(AssetHandle handle)
        {
            // A handle passes when no categories are set, when it has no category, or when its
            // category is in the list.
            return _categoryList.Length == 0 || string.IsNullOrEmpty(handle.category) || _categoryList.Contains(handle.category);
        }

        private bool IsNeedDownload(AssetHandle handle, bool onlyTutorial)
        {
            // Pre-installed, manifest and temporary sound files are never in either list, whatever
            // their flags.
            if (handle.useStreamingAsset || handle.IsManifests() || handle.assetType == AssetHandle.AssetType.TemporarySound)
            {
                return false;
            }
            // onlyTutorial chooses the flag that matters: t for the tutorial list, p for the
            // pre-download list.
            if (onlyTutorial && !handle.isTutorialDownload)
            {
                return false;
            }
            if (!onlyTutorial && !handle.isPreDownload)
            {
                return false;
            }
            // IsBigNotDownload is a static switch on AssetHandle that keeps b-flagged files out of
            // both lists.
            if (AssetHandle.IsBigNotDownload && handle.isBig)
            {
                return false;
            }
            if (s_DriveDataMode == _tag_datamode.DATAMODE_PREIN && !_isUsePersistSound_PreIncircumstance && handle.assetType == AssetHandle.AssetType.Sound)
            {
                return false;
            }
            // The category filter and IsLatest come last; a handle that is already latest is never
            // listed.
            return IsInCategory(handle) && !handle.IsLatest;
        }

        /// <summary>
        /// The files to download before play, with their total size. With
        /// skipTutorialFiles the files the tutorial downloads are left out.
        /// </summary>
        public List<string> GetPreDownloadList(out long totalSize, bool skipTutorialFiles)
        {
            List<string> list = new List<string>();
            totalSize = 0;
            foreach (AssetHandle handle in _assetHandleDict.Values)
            {
                // skipTutorialFiles also drops rows flagged p when they are flagged t as well.
                if (IsNeedDownload(handle, false) && !(skipTutorialFiles && handle.isTutorialDownload))
                {
                    list.Add(handle.manifestName);
                    // The total adds each handle's fileSize; a row without a size adds whatever
                    // fileSize the handle was built with.
                    totalSize += handle.fileSize;
                }
            }
            return list;
        }

        public List<string> GetTutorialDownloadList(out long totalSize)
        {
            List<string> list = new List<string>();
            totalSize = 0;
            foreach (AssetHandle handle in _assetHandleDict.Values)
            {
                if (IsNeedDownload(handle, true))
                {
                    list.Add(handle.manifestName);
                    totalSize += handle.fileSize;
                }
            }
            return list;
        }

        public float GetDownloadSize()
        {
            long size;
            GetPreDownloadList(out size, false);
            return size;
        }

        public IEnumerator PreDownloadListCoroutine(Action<List<string>> callback, bool skipTutorialFiles = false)
        {
            // Wraps the one-argument callback so that the size is dropped.
            return PreDownloadListCoroutine((list, size) => callback(list), skipTutorialFiles);
        }

        /// <summary>Works out the pre-download list a frame later, so it can run beside the UI.</summary>
        public IEnumerator PreDownloadListCoroutine(Action<List<string>, float> callback, bool skipTutorialFiles = false)
        {
            // Yielding null waits one frame before the list is built.
            yield return null;
            long size;
            List<string> list = GetPreDownloadList(out size, skipTutorialFiles);
            if (callback != null)
            {
                callback(list, size);
            }
        }

        public void SetDownloadAsBg(bool isBackground)
        {
            _isDownloadAsBg = isBackground;
            // Background mode sets WantedWaitFramesBetweenJobs to 1; foreground mode sets it back
            // to null.
            _downloadJob.WantedWaitFramesBetweenJobs = isBackground ? (int?)1 : null;
        }

        public bool IsDownloadAsBg
        {
            get { return _isDownloadAsBg; }
        }

        public void CancelDownloadAsyncJob()
        {
            _downloadJob.Cancel();
        }

        /// <summary>
        /// Downloads the files of the names that are out of date, a few at a time; onFileDone is
        /// called after each file with its size (0 when it failed).
        /// </summary>
        public IEnumerator DownloadAssets(List<string> names, Action<string, long> onFileDone)
        {
            // rest counts queued downloads not yet reported; the coroutine returns once it reaches
            // 0.
            int rest = 0;
            foreach (string name in names)
            {
                AssetHandle handle = GetAssetHandle(name, true);
                // Unknown names report size 0 and up-to-date ones report their size, in both cases
                // without downloading.
                if (handle == null || handle.IsLatest)
                {
                    if (onFileDone != null)
                    {
                        onFileDone(name, handle == null ? 0 : handle.fileSize);
                    }
                    continue;
                }
                rest++;
                // rest is decremented both in the completion callback and in the second delegate
                // given to Add.
                _downloadJob.Add(DownloadHandle(handle, ok =>
                {
                    rest--;
                    if (onFileDone != null)
                    {
                        onFileDone(name, ok ? handle.fileSize : 0);
                    }
                }), () => rest--);
            }
            // Polls once per frame until every queued file has been accounted for.
            while (rest > 0)
            {
                yield return null;
            }
        }

        private IEnumerator DownloadHandle(AssetHandle handle, Action<bool> onDone)
        {
            bool ok = false;
            yield return DownloadFile(handle.BuildURL(), handle.LocalPath, result => ok = result);
            if (ok)
            {
                // The hash is keyed by directory plus filename, the same key
                // DeleteUnity3dAssetHash removes, and is recorded only after the file is written.
                SaveLocalDatahash(handle.directory + handle.filename, handle.curManifestDataHash);
                // The handle takes the manifest hash as its own and clears isReDownloadAsset, so
                // the in-memory state matches the disk.
                handle.dataHash = handle.curManifestDataHash;
                handle.isReDownloadAsset = false;
            }
            // onDone is also called on failure, with false.
            onDone(ok);
        }

        private static IEnumerator DownloadFile(string url, string path, Action<bool> onDone)
        {
            System.Threading.Tasks.Task<byte[]> task;
            try
            {
                // The request starts here; an exception while starting, such as a malformed URL,
                // is caught and handled as a failed download.
                task = s_httpClient.GetByteArrayAsync(url);
            }
            catch (Exception e)
            {
                Debug.LogWarning("AssetManager: " + url + ": " + e.Message);
                task = null;
            }
            // Polls once per frame instead of blocking the main thread.
            while (task != null && !task.IsCompleted)
            {
                yield return null;
            }
            // Only a task that ran to completion counts; a faulted or cancelled task is logged and
            // reports false without writing anything.
            bool ok = task != null && task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
            if (ok)
            {
                // The folder is created first so that a write into a new folder works; the whole
                // body is written at once, replacing any old file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, task.Result);
            }
            else if (task != null)
            {
                Debug.LogWarning("AssetManager: " + url + ": " + (task.Exception != null ? task.Exception.GetBaseException().Message : "failed"));
            }
            if (onDone != null)
            {
                onDone(ok);
            }
        }

        /// <summary>Downloads one file if needed, then calls back.</summary>
        public void CacheAsset(string name, Action callback)
        {
            // Runs as a coroutine of this MonoBehaviour, so it follows Unity's coroutine lifetime
            // for this object.
            StartCoroutine(CacheAssetCoroutine(name, callback));
        }

        private IEnumerator CacheAssetCoroutine(string name, Action callback)
        {
            // The callback runs whether or not the download succeeded.
            yield return DownloadAssets(new List<string> { name }, null);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// For files needed before the manifest is read: the copy on disk is used as it is, and
        /// the file is registered so later lookups find it.
        /// </summary>
        public void CachePersistantAssetBeforeManifestLoad(string name, Action callback)
        {
            if (GetAssetHandle(name, true) == null)
            {
                // The manifest hash is empty here, so curManifestDataHash is set to the handle's
                // own dataHash to make the two equal.
                AssetHandle handle = new AssetHandle(AssetHandle.AssetType.AssetBundle.ToString(), name, "", null, false, false);
                handle.curManifestDataHash = handle.dataHash;
                // Keyed by the name as given, not lower-cased.
                _assetHandleDict[name] = handle;
            }
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>True when the pre-installed copy of the file is to be used rather than a download.</summary>
        public bool IsShouldLoadPreinResource(string name)
        {
            if (s_DriveDataMode == _tag_datamode.DATAMODE_ALLDL)
            {
                return false;
            }
            // When persist sound is on, acb and awb files are never taken from the pre-installed
            // copy.
            if (_isUsePersistSound_PreIncircumstance && (name.EndsWith(AudioManager.ACB_EXTENSION) || name.EndsWith(AudioManager.AWB_EXTENSION)))
            {
                return false;
            }
            // Otherwise the pre-installed copy is used only if the file exists under streaming
            // assets.
            return File.Exists(Path.Combine(Application.streamingAssetsPath, name));
        }

        /// <summary>Voices of the story are temporary sound files, downloaded when a story needs them.</summary>
        public bool IsTemporaryVoice(string voiceId)
        {
            // For example, voiceId "abc" becomes "v/t/abc" plus the ACB extension; a name that
            // already ends with that extension is used as it is.
            string name = voiceId.EndsWith(AudioManager.ACB_EXTENSION) ? voiceId : "v/t/" + voiceId + AudioManager.ACB_EXTENSION;
            AssetHandle handle = GetAssetHandle(name, true);
            return handle != null && handle.assetType == AssetHandle.AssetType.TemporarySound;
        }

        /// <summary>True when each file's copy on disk has the hash the manifest gives.</summary>
        public bool CheckSavedDataAccuracy(List<string> names)
        {
            foreach (string name in names)
            {
                AssetHandle handle = GetAssetHandle(name, true);
                // Unknown names and files not on disk pass; the check fails only for a file on
                // disk whose handle is not IsLatest.
                if (handle != null && File.Exists(handle.LocalPath) && !handle.IsLatest)
                {
                    return false;
                }
            }
            return true;
        }

        public void DeleteUnity3dAssetHash(List<string> names)
        {
            foreach (string name in names)
            {
                AssetHandle handle = GetAssetHandle(name, true);
                // For an unknown name, the name itself is used as the key to delete.
                string key = handle != null ? handle.directory + handle.filename : name;
                if (DatahashKVS != null)
                {
                    DatahashKVS.Delete(key);
                }
                if (handle != null)
                {
                    handle.ResetDataHash();
                }
            }
        }

        /// <summary>Deletes every downloaded file and every recorded hash.</summary>
        public void ClearAllAssetFile()
        {
            // Unloading first drops cached objects, except those of the no-unload groups.
            UnloadAssetAll();
            // Manifest files share the asset bundle folder and temporary sounds sit below the
            // sound folder, so deleting these three folders removes those files too.
            foreach (AssetHandle.AssetType type in new[] { AssetHandle.AssetType.AssetBundle, AssetHandle.AssetType.Sound, AssetHandle.AssetType.Movie })
            {
                string path = getAssetSavePath(type);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            if (DatahashKVS != null)
            {
                DatahashKVS.DeleteAll();
            }
            // The in-memory handles are reset to match the emptied database.
            foreach (AssetHandle handle in _assetHandleDict.Values)
            {
                handle.ResetDataHash();
            }
        }

        public void ClearTemporaryFileAll()
        {
            string path = getAssetSavePath(AssetHandle.AssetType.TemporarySound);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            // Only names registered through RegistTemporaryAsset leave the cache, and the
            // no-unload groups are not consulted.
            foreach (string name in _temporaryAssets)
            {
                _loadedAssets.Remove(name);
            }
            _temporaryAssets.Clear();
        }

        /// <summary>Drops every loaded asset, those of the no-unload groups too.</summary>
        public void ClearAssetCacheAssetBundle()
        {
            // Unlike UnloadAssetAll, this does not spare the no-unload groups.
            _loadedAssets.Clear();
            Resources.UnloadUnusedAssets();
        }

        public void RegistTemporaryAsset(string name)
        {
            _temporaryAssets.Add(name);
        }

        public void ResetLoadCount()
        {
            _loadCount = 0;
        }

        public int LoadCount
        {
            get { return _loadCount; }
        }

        public bool IsLoaded(string path)
        {
            return _loadedAssets.ContainsKey(path);
        }

        /// <summary>
        /// Loads an asset: the one already loaded, else the engine's resources, else the
        /// downloaded file (as text). With showLog a miss is logged.
        /// </summary>
        public UnityEngine.Object LoadObject(string path, Type type, bool showLog)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            UnityEngine.Object obj;
            // A cached object of another type is passed over, and the path is loaded again; the
            // new object replaces the cache entry.
            if (_loadedAssets.TryGetValue(path, out obj) && obj != null && type.IsInstanceOfType(obj))
            {
                return obj;
            }
            obj = Resources.Load(path, type);
            // Downloaded files are read only when a TextAsset can satisfy the requested type, such
            // as TextAsset itself or Object; asking for a Texture2D never reads from disk.
            if (obj == null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                AssetHandle handle = GetAssetHandle(path, true);
                // For an unknown name, the path is taken relative to the asset bundle save folder.
                string file = handle != null ? handle.LocalPath : getAssetSavePath(AssetHandle.AssetType.AssetBundle) + path;
                if (File.Exists(file))
                {
                    obj = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                }
            }
            if (obj != null)
            {
                _loadedAssets[path] = obj;
                // LoadCount counts only loads that were not served from the cache.
                _loadCount++;
            }
            else if (showLog)
            {
                Debug.LogWarning("AssetManager: no asset at " + path);
            }
            return obj;
        }

        /// <summary>A loaded asset whose path ends with that file name.</summary>
        public UnityEngine.Object FindLoadedByLastPath(string path, Type type)
        {
            // Takes the text after the last '/', or the whole path when it has no slash.
            string last = path.Substring(path.LastIndexOf('/') + 1);
            foreach (KeyValuePair<string, UnityEngine.Object> pair in _loadedAssets)
            {
                // Matches the exact key or a key ending in "/" plus the name, so "a/b.png" finds
                // "x/b.png" but not "xb.png"; the first match in dictionary order wins.
                if ((pair.Key == last || pair.Key.EndsWith("/" + last)) && pair.Value != null && type.IsInstanceOfType(pair.Value))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public void UnloadAsset(string path)
        {
            if (!IsNoUnload(path))
            {
                _loadedAssets.Remove(path);
            }
        }

        /// <summary>Drops every loaded asset except those of the no-unload groups.</summary>
        public void UnloadAssetAll()
        {
            // ToList copies the keys first, so entries can be removed while looping.
            foreach (string path in _loadedAssets.Keys.Where(p => !IsNoUnload(p)).ToList())
            {
                _loadedAssets.Remove(path);
            }
            Resources.UnloadUnusedAssets();
        }

        private bool IsNoUnload(string path)
        {
            foreach (string name in _noUnloadGroupNames)
            {
                // A group name matches anywhere in the path, not only as a folder prefix.
                if (path.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
