using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// リソースマネージャー
    /// Names assets by type, loads groups of them (downloading what is out of date first) and
    /// keeps count of who uses each, so a group is unloaded when its last user removes it.
    /// On this engine an asset's group is named by the asset's own path, and the objects come
    /// from AssetManager.LoadObject.
    /// </summary>
    public partial class ResourcesManager : MonoBehaviour, IManager
    {
        public enum AssetLoadPathType
        {
            Background,
            BattlePass,
            BattleStage,
            BattleTexture,
            CardDeco,
            CardFrameMaterialPlus,
            CardFrameMesh,
            CardFrameTextureCommon,
            CardMenu,
            CharaMaster,
            ClassCharaBase,
            ClassCharaBaseLose,
            ClassCharaBaseWin,
            ClassCharaEncampment,
            ClassCharaFrameTexture,
            ClassCharaHeader,
            ClassCharaIconLevel,
            ClassCharaMaterial,
            ClassCharaMaterialMain,
            ClassCharaMesh,
            ClassCharaProfile,
            ClassCharaSkinThumbnail,
            ClassCharaSpine,
            ClassCharaStory,
            ClassCharaTexture,
            ClassCharaWideThumbnail,
            ContestQuizzes,
            Country_M,
            Country_S,
            DeckListTexture,
            DegreeMask,
            DegreeMaterial,
            Degree_M,
            Degree_S,
            Effect2D,
            Effect2DMaterials,
            Effect3D,
            EmblemMask,
            EmblemMaterial,
            Emblem_M,
            Emblem_S,
            Exchange,
            ExchangeCurrency,
            ExchangeEmotionItem,
            ExchangeIcon,
            ExchangeItem,
            ExchangeTicketItem,
            FirstTips,
            FoilTextures,
            GrandPrixSpecialAtlas,
            HandCard,
            HonourMask,
            HonourMaterial,
            HonourTexture,
            Item,
            LoadingTips,
            Lottery,
            Master,
            MasterEtc,
            MutationCardModelPrefab,
            MutationSpellCardTexture,
            NgShare,
            NtActivity,
            NtDeckClassCharaBackground,
            NtDeckClassCharaButton,
            NtEmotion_M,
            NtEmotion_S,
            NtFreshMan,
            NtJumpTips,
            NtMissionGuide,
            NtShareEventTitle,
            OfflineCompetition,
            OtherHeader,
            PackBox,
            RankIcon_L,
            RankIcon_S,
            SexIconS,
            ShopBuildDeck,
            ShopBuildDeckThumbnail,
            ShopCardPack,
            ShopSleeve,
            SleeveMaterial,
            SleeveMesh,
            SleeveTexture,
            SpecialCrystal,
            SpellCardMaterial,
            SpellCardTexture,
            SpellCardTextures,
            Stamp,
            StoryBackground,
            StoryChapterHeader,
            StoryCharacter,
            StoryMovieSubtitles,
            StoryParam,
            StoryParamBase,
            StoryParamDiff,
            StorySubChapterBtnTexture,
            StoryText,
            StoryTutorial,
            Textures,
            Tutorial,
            UiDownLoad,
            UiDownLoadInfo,
            UiDownloadAddition,
            UiOtherTexture,
            UiStory,
            UiStorySectionSummary,
            Uilang3DField,
            UilangOtherTexture,
            UnitCardMaterial,
            UnitCardTextures,
            UnitHeader,
        }

        public enum BackgroundDownloadState
        {
            None,
            Init,
            Download,
            Complete,
        }

        /// <summary>The sleeve shown when a sleeve's own asset does not exist.</summary>
        public const long DEFAULT_SLEEVE_ID = 3000011;

        public BackgroundDownloadState BgDownloadState = BackgroundDownloadState.None;

        /// <summary>Assets the card list screens loaded, released by whoever leaves them.</summary>
        public List<string> CardListAssetPathList = new List<string>();

        /// <summary>Assets a battle loaded, released when the battle ends.</summary>
        public List<string> BattleListAssetPathList = new List<string>();

        private readonly Dictionary<string, int> _refCount = new Dictionary<string, int>();
        private readonly Dictionary<AssetLoadPathType, string> _folderCache = new Dictionary<AssetLoadPathType, string>();
        private bool _isDownloadProcessLock;
        private bool _isMainDownloadRunning;
        private long _downloadMaxSize;
        private long _downloadCompletedSize;
        private int _loadingMax;
        private int _loadingCompleted;

        public static ResourcesManager Instance
        {
            get { return Toolbox.ResourcesManager; }
        }

        void Start()
        {
            Toolbox.ResourcesManager = this;
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// The folder of a type: its name in lower case with words split by "_", e.g.
        /// ClassCharaBase gives "class_chara_base/".
        /// </summary>
        public string GetAssetTypeFolder(AssetLoadPathType type)
        {
            string folder;
            if (!_folderCache.TryGetValue(type, out folder))
            {
                string name = type.ToString();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < name.Length; i++)
                {
                    char c = name[i];
                    if (char.IsUpper(c) && i > 0 && name[i - 1] != '_' && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
                    {
                        sb.Append('_');
                    }
                    sb.Append(char.ToLowerInvariant(c));
                }
                folder = sb.Append('/').ToString();
                _folderCache[type] = folder;
            }
            return folder;
        }

        /// <summary>
        /// The path of an asset of that type. isFetch false gives the name of its group (what
        /// LoadAssetGroupAsync and RemoveAssetGroup take), true the path of the object to fetch
        /// from the loaded group; here both are the asset's path. The other flags pick among the
        /// variants of a name that a store of bundles keeps apart (low quality, renamed file,
        /// added or tail path, prefix, kept across scenes, complete path, searched assets); on
        /// this engine they all name the same asset.
        /// </summary>
        public string GetAssetTypePath(string name, AssetLoadPathType type, bool isFetch = false, bool isLow = false, bool isFileNameChange = false,
            bool inAddPath = false, bool isPrefix = false, bool crossScene = false, bool isComplete = false, bool tailPath = false, bool isFindAssets = false)
        {
            return GetAssetTypeFolder(type) + (name ?? "");
        }

        /// <summary>The folder of the type alone, for types that hold one asset.</summary>
        public string GetAssetTypePath(AssetLoadPathType type, bool isFetch = false)
        {
            return GetAssetTypeFolder(type).TrimEnd('/');
        }

        public UnityEngine.Object LoadObject(string path, bool isFetch = false, bool showLog = true, bool onlyLastPath = false, bool crossScene = false,
            bool tryFetchIfCanbeIgnored = false, bool isThrowException = false, bool isVersioning = false, bool isCLuaRuntime = false)
        {
            return LoadObject(path, typeof(UnityEngine.Object), showLog && !tryFetchIfCanbeIgnored, onlyLastPath, crossScene, isThrowException);
        }

        public T LoadObject<T>(string path, bool isFetch = false, bool showLog = true, bool onlyLastPath = false, bool crossScene = false,
            bool tryFetchIfCanbeIgnored = false, bool isThrowException = false, bool isVersioning = false, bool isCLuaRuntime = false) where T : UnityEngine.Object
        {
            return LoadObject(path, typeof(T), showLog && !tryFetchIfCanbeIgnored, onlyLastPath, crossScene, isThrowException) as T;
        }

        /// <summary>
        /// The object at the path. With onlyLastPath an object already loaded under the same
        /// file name is used when the full path finds nothing; crossScene keeps the object
        /// loaded across scene changes; isThrowException throws when nothing is found.
        /// </summary>
        private UnityEngine.Object LoadObject(string path, Type type, bool showLog, bool onlyLastPath, bool crossScene, bool isThrowException)
        {
            AssetManager assetManager = Toolbox.AssetManager;
            UnityEngine.Object obj = assetManager.LoadObject(path, type, showLog && !onlyLastPath);
            if (obj == null && onlyLastPath)
            {
                obj = assetManager.FindLoadedByLastPath(path, type);
                if (obj == null && showLog)
                {
                    Debug.LogWarning("ResourcesManager: no asset at " + path);
                }
            }
            if (obj == null && isThrowException)
            {
                throw new System.IO.FileNotFoundException("ResourcesManager: no asset at " + path, path);
            }
            if (obj != null && crossScene)
            {
                assetManager.AddNoUnloadAssetGroupName(path);
            }
            return obj;
        }

        public bool IsLoadedAssetBundle(string path)
        {
            return _refCount.ContainsKey(path);
        }

        public bool IsLoadedAssetBundleAndObjectArrayExist(string path)
        {
            return IsLoadedAssetBundle(path) && Toolbox.AssetManager.IsLoaded(path);
        }

        /// <summary>
        /// Loads each asset of the group, downloading the out-of-date ones first, counts one more
        /// user of each and then calls back. isBackground lets a frame pass between assets.
        /// isPrefix tells that the paths carry their type's folder, which on this engine they
        /// always do.
        /// </summary>
        public IEnumerator LoadAssetGroupAsync(IEnumerable<string> paths, Action callback = null, bool isBackground = false, bool isPrefix = false)
        {
            List<string> list = paths == null ? new List<string>() : paths.Where(p => !string.IsNullOrEmpty(p)).ToList();
            _loadingMax += list.Count;

            List<string> download = list.Where(p => { AssetHandle h = Toolbox.AssetManager.GetAssetHandle(p, true); return h != null && !h.IsLatest; }).ToList();
            if (download.Count > 0)
            {
                yield return Toolbox.AssetManager.DownloadAssets(download, null);
            }

            foreach (string path in list)
            {
                int count;
                _refCount.TryGetValue(path, out count);
                _refCount[path] = count + 1;
                Toolbox.AssetManager.LoadObject(path, typeof(UnityEngine.Object), false);
                _loadingCompleted++;
                if (isBackground)
                {
                    yield return null;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        public IEnumerator LoadAssetGroupAsync(string path, Action callback = null, bool isBackground = false)
        {
            return LoadAssetGroupAsync(new[] { path }, callback, isBackground);
        }

        public IEnumerator LoadAssetGroupSync(IEnumerable<string> paths, Action callback = null, bool isBackground = false)
        {
            return LoadAssetGroupAsync(paths, callback, false);
        }

        public IEnumerator LoadAssetGroup(IEnumerable<string> paths, Action callback = null)
        {
            return LoadAssetGroupAsync(paths, callback, false);
        }

        public Coroutine StartCoroutine_LoadAssetGroupAsync(IEnumerable<string> paths, Action callback = null, bool isBackground = false)
        {
            return StartCoroutine(LoadAssetGroupAsync(paths, callback, isBackground));
        }

        public Coroutine StartCoroutine_LoadAssetGroupAsync(string path, Action callback = null, bool isBackground = false)
        {
            return StartCoroutine(LoadAssetGroupAsync(path, callback, isBackground));
        }

        public Coroutine StartCoroutine_LoadAssetGroupSync(IEnumerable<string> paths, Action callback = null, bool isBackground = false)
        {
            return StartCoroutine(LoadAssetGroupAsync(paths, callback, isBackground));
        }

        public Coroutine StartCoroutine_LoadAssetGroupSync(string path, Action callback = null, bool isBackground = false)
        {
            return StartCoroutine(LoadAssetGroupAsync(path, callback, isBackground));
        }

        public IEnumerator LoadAssetAsync(string path, Action callback = null)
        {
            return LoadAssetGroupAsync(path, callback, false);
        }

        /// <summary>One user less of each asset; an asset nobody uses any more is unloaded.</summary>
        public void RemoveAssetGroup(IEnumerable<string> paths)
        {
            if (paths == null)
            {
                return;
            }
            foreach (string path in paths.ToList())
            {
                RemoveAsset(path);
            }
        }

        public void RemoveAsset(string path)
        {
            int count;
            if (string.IsNullOrEmpty(path) || !_refCount.TryGetValue(path, out count))
            {
                return;
            }
            if (count > 1)
            {
                _refCount[path] = count - 1;
                return;
            }
            _refCount.Remove(path);
            Toolbox.AssetManager.UnloadAsset(path);
        }

        /// <summary>Marks an asset as temporary: it is dropped when the temporary files are cleared.</summary>
        public void RegistTemporaryAsset(string path)
        {
            Toolbox.AssetManager.RegistTemporaryAsset(path);
        }

        /// <summary>
        /// Downloads the files of the list (without loading them), counting the bytes done, then
        /// calls back.
        /// </summary>
        public IEnumerator DownloadAssetGroup(List<string> paths, Action callback = null, bool isMainDownload = false, bool countSize = false)
        {
            if (isMainDownload)
            {
                _isMainDownloadRunning = true;
            }
            if (countSize)
            {
                foreach (string path in paths)
                {
                    AssetHandle handle = Toolbox.AssetManager.GetAssetHandle(path, true);
                    _downloadMaxSize += handle != null ? handle.fileSize : 0;
                }
            }
            while (_isDownloadProcessLock && !isMainDownload)
            {
                yield return null;
            }
            yield return Toolbox.AssetManager.DownloadAssets(paths, (name, size) =>
            {
                if (countSize)
                {
                    _downloadCompletedSize += size;
                    Zenvalor.NtCaculateDownloadRate.AddDonwloadBytes(size);
                }
            });
            if (isMainDownload)
            {
                _isMainDownloadRunning = false;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public IEnumerator DownloadAssetGroupWithLoadAsset(List<string> paths, Action callback = null, bool isBackground = false)
        {
            yield return DownloadAssetGroup(paths, null);
            yield return LoadAssetGroupAsync(paths, callback, isBackground);
        }

        public void ClearLoadCount()
        {
            _downloadMaxSize = 0;
            _downloadCompletedSize = 0;
            _loadingMax = 0;
            _loadingCompleted = 0;
            Toolbox.AssetManager.ResetLoadCount();
        }

        public long GetDownloadCompletedSize()
        {
            return _downloadCompletedSize;
        }

        public long GetDownloadMaxSize()
        {
            return _downloadMaxSize;
        }

        public long GetDownLoadMax()
        {
            return GetDownloadMaxSize();
        }

        public long GetDownLoadCompleted()
        {
            return GetDownloadCompletedSize();
        }

        public int GetLoadingCompleted()
        {
            return _loadingCompleted;
        }

        public int GetLoadingMax()
        {
            return _loadingMax;
        }

        /// <summary>
        /// While locked, downloads other than the main one wait.
        /// </summary>
        public void SetDownloadProcessLock(bool isLock)
        {
            _isDownloadProcessLock = isLock;
        }

        /// <summary>A story's download may start once the background download has stopped.</summary>
        public bool CanStartDownload()
        {
            return !_isMainDownloadRunning && (BgDownloadState == BackgroundDownloadState.None || BgDownloadState == BackgroundDownloadState.Complete);
        }

        public bool CanStartBgDownload()
        {
            return !_isMainDownloadRunning && !_isDownloadProcessLock;
        }

        /// <summary>Stops the background download so the main download can run.</summary>
        public void RequestDownloadStopForMainDownload()
        {
            SetDownloadProcessLock(true);
            if (BgDownloadState == BackgroundDownloadState.Download)
            {
                Toolbox.AssetManager.CancelDownloadAsyncJob();
            }
        }

        /// <summary>Stops the background download while a movie plays, as both are heavy.</summary>
        public void RequestDownloadStopForMovie()
        {
            RequestDownloadStopForMainDownload();
        }

        /// <summary>The sleeve id if the sleeve's texture exists, else the default sleeve.</summary>
        public long GetExistingSleeveId(long sleeveId)
        {
            string path = GetAssetTypePath(sleeveId.ToString(), AssetLoadPathType.SleeveTexture, true);
            if (Toolbox.AssetManager.GetAssetHandle(path, true) != null || Toolbox.AssetManager.LoadObject(path, typeof(UnityEngine.Object), false) != null)
            {
                return sleeveId;
            }
            return DEFAULT_SLEEVE_ID;
        }
    }

    public static class ResourcesManagerExtension
    {
        public static string GetAssetTypePath(this string name, ResourcesManager.AssetLoadPathType type, bool isFetch = false)
        {
            return Toolbox.ResourcesManager.GetAssetTypePath(name, type, isFetch);
        }
    }
}
