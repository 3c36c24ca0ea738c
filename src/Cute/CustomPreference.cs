using System.IO;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// The client's connection settings: addresses of the application, resource, version and node
    /// servers with their schemes, the web pages the servers name, and the language and folder
    /// settings the resource paths are built from.
    /// </summary>
    public class CustomPreference
    {
        public enum eSchemeType
        {
            Http,
            Https,
            HTTPS = Https,
        }

        /// <summary>Set once the boot has applied every setting.</summary>
        public static bool isPreferenceComplete = false;

        /// <summary>Download type of the chosen server (1 is the default download).</summary>
        public static int isUseDefaultDownload = 1;

        private static eSchemeType _scheme = eSchemeType.Http;
        private static eSchemeType _schemeCDN = eSchemeType.Https;
        private static string _nodeScheme = "ws://";

        private static string _applicationServerUrl = "";
        private static string _resourceServerUrl = "";
        private static string _versionUrl = "";
        private static string _nodeServerUrl = "";
        private static string _serverListUrl = "";
        private static string _loginQueueUrl = "";
        private static string _informationUrl = "";
        private static string _announcementUrl = "";
        private static string _daBaiKeUrl = "";

        private static string _signature = "";
        private static string _locale = "";
        private static string _textLanguage = "";
        private static string _soundLanguage = "";
        private static string _assetBundleFolderName = "";
        private static string _soundFolderName = "";
        private static string _movieFolderName = "";
        private static string _resourcePath = "";

        private static bool _isNewAccount = true;
        private static bool _showAnnWhenStartGame = false;

        private static string SchemeText(eSchemeType scheme)
        {
            return scheme == eSchemeType.Https ? "https://" : "http://";
        }

        public static void SetScemeMode(eSchemeType scheme)
        {
            _scheme = scheme;
        }

        public static void SetScemeModeCDN(eSchemeType scheme)
        {
            _schemeCDN = scheme;
        }

        /// <summary>Node (socket) connections use a secure socket from here on.</summary>
        public static void SetOptionalNodeSceme()
        {
            _nodeScheme = _scheme == eSchemeType.Https ? "wss://" : "ws://";
        }

        public static void SetSignature(string signature)
        {
            _signature = signature;
        }

        public static void SetApplicationServerURL(string url)
        {
            _applicationServerUrl = url;
        }

        /// <summary>Address the paths of the game's APIs follow, with its scheme.</summary>
        public static string GetApplicationServerURL()
        {
            return SchemeText(_scheme) + _applicationServerUrl;
        }

        /// <summary>The deck builder's APIs are served by the application server.</summary>
        public static string GetDeckBuilderServerURL()
        {
            return GetApplicationServerURL();
        }

        public static void SetResourceServerURL(string url)
        {
            _resourceServerUrl = url;
        }

        public static void SetVersionUrl(string url)
        {
            _versionUrl = url;
        }

        /// <summary>Address of the version server's files, with its scheme.</summary>
        public static string GetVersionUrlPath()
        {
            return SchemeText(_schemeCDN) + _versionUrl;
        }

        /// <summary>List of the zip files of the resources in the text language.</summary>
        public static string GetZipManifestUrlPath()
        {
            return GetVersionUrlPath() + "zip/" + _textLanguage + "/manifest.csv";
        }

        /// <summary>List of the zip files of the sounds in the sound language.</summary>
        public static string GetZipSoundsManifestUrlPath()
        {
            return GetVersionUrlPath() + "zip/sound/" + _soundLanguage + "/manifest.csv";
        }

        /// <summary>List of every resource patch zip.</summary>
        public static string GetZipAllPatchManifestUrlPath()
        {
            return GetVersionUrlPath() + "zip/" + _textLanguage + "/patch_manifest.csv";
        }

        /// <summary>List of every sound patch zip.</summary>
        public static string GetZipAllSoundsPatchManifestUrlPath()
        {
            return GetVersionUrlPath() + "zip/sound/" + _soundLanguage + "/patch_manifest.csv";
        }

        /// <summary>Node server address (host:port); an address with its own scheme is kept as it is.</summary>
        public static void SetNodeServerURL(string url)
        {
            _nodeServerUrl = url ?? "";
        }

        public static string GetNodeServerURL()
        {
            if (_nodeServerUrl.Contains("://"))
            {
                return _nodeServerUrl;
            }
            return _nodeScheme + _nodeServerUrl;
        }

        public static void SetServerListURL(string url)
        {
            _serverListUrl = url;
        }

        public static void SetLoginQueueUrl(string url)
        {
            _loginQueueUrl = url;
        }

        public static string GetLoginQueueUrl()
        {
            return _loginQueueUrl;
        }

        public static void SetInformationUrl(string url)
        {
            _informationUrl = url;
        }

        public static string GetInformationUrl()
        {
            return _informationUrl;
        }

        public static void SetAnnouncementUrl(string url)
        {
            _announcementUrl = url;
        }

        public static void SetDaBaiKeUrl(string url)
        {
            _daBaiKeUrl = url;
        }

        public static void SetLocale(string locale)
        {
            _locale = locale;
        }

        public static void SetTextLanguage(string language)
        {
            _textLanguage = language;
        }

        public static string GetTextLanguage()
        {
            return _textLanguage;
        }

        public static void SetSoundLanguage(string language)
        {
            _soundLanguage = language;
        }

        /// <summary>Sounds and movies share one language.</summary>
        public static string GetSoundMovieLanguage()
        {
            return _soundLanguage;
        }

        public static void SetAssetBundleFolderName(string name)
        {
            _assetBundleFolderName = name;
        }

        public static void SetSoundFolderName(string name)
        {
            _soundFolderName = name;
        }

        public static void SetMovieFolderName(string name)
        {
            _movieFolderName = name;
        }

        /// <summary>
        /// Builds the local folders the downloaded resources are kept in, one a kind below the
        /// persistent data path and the text language.
        /// </summary>
        public static void createResourcePath()
        {
            _resourcePath = Path.Combine(Application.persistentDataPath, _textLanguage ?? "");
            Directory.CreateDirectory(Path.Combine(_resourcePath, _assetBundleFolderName ?? ""));
            Directory.CreateDirectory(Path.Combine(_resourcePath, _soundFolderName ?? ""));
            Directory.CreateDirectory(Path.Combine(_resourcePath, _movieFolderName ?? ""));
        }

        public static void SetIsNewAccount(bool isNewAccount)
        {
            _isNewAccount = isNewAccount;
        }

        public static void SetShowAnnWhenStartGame(bool show)
        {
            _showAnnWhenStartGame = show;
        }

        public static bool GetShowAnnWhenStartGame()
        {
            return _showAnnWhenStartGame;
        }

        public static string GetSignature()
        {
            return _signature;
        }

        /// <summary>Address of the resource server with its scheme; empty while none is set.</summary>
        public static string GetResourceServerURL()
        {
            return string.IsNullOrEmpty(_resourceServerUrl) ? "" : SchemeText(_schemeCDN) + _resourceServerUrl;
        }

        /// <summary>The local folder createResourcePath built; empty before it is built.</summary>
        public static string GetResourcePath()
        {
            return _resourcePath;
        }

        public static string GetAssetBundleFolderName()
        {
            return _assetBundleFolderName;
        }

        public static string GetSoundFolderName()
        {
            return _soundFolderName;
        }

        public static string GetMovieFolderName()
        {
            return _movieFolderName;
        }
    }
}
