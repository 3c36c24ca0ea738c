using System;
using System.IO;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// One file of the resource manifest: where it lives on the server and on disk, the hash the
    /// manifest gives for it and the hash of the copy on disk.
    /// </summary>
    public class AssetHandle
    {
        public enum AssetType
        {
            AssetBundle,
            Sound,
            Movie,
            TemporarySound,
            Manifest,
            SoundManifest,
            MovieManifest,
        }

        /// <summary>
        /// Set from the server list: when true, files flagged as big are left out of the
        /// pre-download.
        /// </summary>
        public static bool IsBigNotDownload = false;

        public const string MANIFEST_SUFFIX = "manifest";

        public AssetType assetType { get; private set; }

        /// <summary>The name the manifest gives, e.g. "a/abc.acb" or "card_foil".</summary>
        public string manifestName { get; private set; }

        /// <summary>Folder of the file below its save folder, with a trailing slash or empty.</summary>
        public string directory { get; private set; }

        public string filename { get; private set; }

        public long fileSize { get; set; }

        public string curManifestDataHash { get; set; }

        public string curPatchManifestName { get; set; }

        public string category { get; set; }

        public bool isPreDownload { get; set; }

        public bool isReDownloadAsset { get; set; }

        public bool isTutorialDownload { get; set; }

        public bool isBig { get; set; }

        /// <summary>When set, the handle is not counted twice by the checks that look for duplicates.</summary>
        public bool isMultipleHandleIgnorAsset { get; set; }

        /// <summary>True when the file ships in the streaming assets folder instead of being downloaded.</summary>
        public bool useStreamingAsset { get; set; }

        private string _dataHash;
        private bool _isCheckedDataHash;

        public AssetHandle(string assetType, string manifestName, string dataHash, string fileName, bool isPreDown, bool isReDownloadAsset)
        {
            this.assetType = ParseAssetType(assetType, manifestName);
            this.manifestName = manifestName ?? "";
            string name = string.IsNullOrEmpty(fileName) ? this.manifestName : fileName;
            int slash = name.LastIndexOf('/');
            directory = slash < 0 ? "" : name.Substring(0, slash + 1);
            filename = slash < 0 ? name : name.Substring(slash + 1);
            curManifestDataHash = dataHash ?? "";
            isPreDownload = isPreDown;
            this.isReDownloadAsset = isReDownloadAsset;
        }

        private static AssetType ParseAssetType(string type, string name)
        {
            AssetType result;
            if (!string.IsNullOrEmpty(type) && Enum.TryParse(type, true, out result))
            {
                return result;
            }
            string lower = (type ?? "").ToLowerInvariant();
            if (lower.StartsWith("sound") || lower == "s")
            {
                return AssetType.Sound;
            }
            if (lower.StartsWith("movie") || lower == "m")
            {
                return AssetType.Movie;
            }
            if (lower.StartsWith("temporary") || lower == "t")
            {
                return AssetType.TemporarySound;
            }
            return AssetType.AssetBundle;
        }

        /// <summary>The hash the current manifest gives for this file.</summary>
        public string manifestDataHash
        {
            get { return curManifestDataHash; }
        }

        public long manifestDataSize
        {
            get { return fileSize; }
        }

        /// <summary>
        /// The hash recorded for the copy on disk; empty when there is none. It is read once and
        /// read again after ResetCheckAssetHanldeFlag.
        /// </summary>
        public string dataHash
        {
            get
            {
                if (!_isCheckedDataHash)
                {
                    _dataHash = File.Exists(LocalPath) ? AssetManager.LoadLocalDatahash(directory + filename) : "";
                    _isCheckedDataHash = true;
                }
                return _dataHash;
            }
            set
            {
                _dataHash = value ?? "";
                _isCheckedDataHash = true;
            }
        }

        /// <summary>True when the copy on disk matches the manifest.</summary>
        public bool IsLatest
        {
            get { return useStreamingAsset || (!string.IsNullOrEmpty(curManifestDataHash) && dataHash == curManifestDataHash); }
        }

        public bool IsManifests()
        {
            return assetType == AssetType.Manifest || assetType == AssetType.SoundManifest || assetType == AssetType.MovieManifest
                || filename.Contains(MANIFEST_SUFFIX);
        }

        public void ResetCheckAssetHanldeFlag()
        {
            _isCheckedDataHash = false;
        }

        /// <summary>Forgets the hash of the copy on disk, so the file counts as out of date.</summary>
        public void ResetDataHash()
        {
            _dataHash = "";
            _isCheckedDataHash = true;
        }

        public string filenameNoMD5()
        {
            // Patch zips are named "<name>.<md5>.zip"; the key without the hash is the name alone.
            int dot = filename.IndexOf('.');
            return dot < 0 ? filename : filename.Substring(0, dot);
        }

        public string LocalPath
        {
            get { return Path.Combine(useStreamingAsset ? Application.streamingAssetsPath : AssetManager.getAssetSavePath(assetType), directory + filename); }
        }

        public string BuildURL()
        {
            return AssetManager.getResourceURL(assetType) + directory + filename;
        }

        public string BuildZipURL()
        {
            return AssetManager.getResourceURL(AssetType.Manifest) + directory + filename;
        }

        public string BuildZipLocalPath()
        {
            return Path.Combine(Application.temporaryCachePath, directory + filename);
        }
    }
}
