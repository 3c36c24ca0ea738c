/*
 * Holds static client configuration: server endpoints, connection schemes, resource folder names,
 * version strings and frame rate limits. Several endpoint and scheme fields are non-const statics,
 * so they can be reassigned at runtime; the rest are constants. Locale and language both resolve
 * to traditional Chinese when the SDK reports the ZH_HK language code, and to simplified Chinese
 * otherwise.
 */
using System;
using Cute.Network;
using UnityEngine;
using Cute;
using Cute.Network;
using LitJson;
using BrivoRix.Unity3d;

namespace Wizard
{		
	public class SystemDefine
	{
		public const String _viewIDUrl = "http://203.0.113.10/client/trunk/viewIDList.txt";
		public static String _applicationServerUrl = "203.0.113.11/index.php/";
		public static String _resourceServerUrl = "203.0.113.12/ma68/patch/";
		public static String _nodeServerUrl = "203.0.113.11:13560";
		public static String _versionServerUrl = "203.0.113.12/ma68/patch/";
       public static string _banshuResDir = "";

		public const String _serverListUrl = "https://patch.example/serverlist_pc";
		/// <summary>
		/// Starts equal to the server list constant and, being a static field, can be replaced
		/// later.
		/// </summary>
		public static string nt_serverlist_content_url = _serverListUrl;
		public static string nt_serverlist_content_md5 = "";

		// NT SDK 不用transid登录
		public const String NT_LOGIN_STR="YOUR_NT_LOGIN_STR";//cbt
		public const String NT_LOGIN_STR_STABLE = "cy_wy_sv";

		// 一键登录白名单
		public const String _loginRejectConfigUrl = "https://patch.example/patch_list/Chs/cbt/loginRejectConfig";

		 public static Cute.CustomPreference.eSchemeType _scheme = CustomPreference.eSchemeType.Http;//default
		 public static string _nodeServerScheme = "ws://";//default
		 public const string _nodeWssServerScheme = "wss://";//default
		 public static Cute.CustomPreference.eSchemeType _schemeCDN = CustomPreference.eSchemeType.Https;

		public const string _resourceFolderRoot = "/_WizardResources/Resources/";
		public const string _assetBundleFolder = "AssetBundles/";
		public const string _soundFolder = "Sound/";
		public const string _movieFolder = "Movie/";
    // ------	Locale定義 --------
    /*
     * テキストのデータベースのLocale定義
     * 下記Locale値を取り得る
     * Chs = 簡体字
     * Cht = 繁体字
     * Kor = 韓国語
     * Eng = 英語
     */
    public static string _localePref
        {
        // Not cached: each read queries the SDK property again and writes a log line through
        // isOverSea.
        get
        {
               
            if (isOverSea())
            {
                    return Global.LANG_TYPE.Cht.ToString(); // デフォルトの親Locale
            }
            else
            {
                return Global.LANG_TYPE.Chs.ToString(); // デフォルトの親Locale
            }
               
        }
        }
	    public const string _currentAppliversion= "1.0.0"; 	// アプリ・バージョン

		public const string _defaultResourceVersionName = "10000200";
		// ------ フレームレート定義（Android用の設定値）------
		// 端末のスペックで変更を行ない易くする為にまとめて定義する
		public const int _defaultFrameRate = 30;	// 標準のフレームレート:30くらいを推奨
		// このゲームで使用するフレームレート
		public const int _maxFrameRate = 60;		// 最大値:10以上にすること
		public const int _minFrameRate = 30;		// 最小値:10以上くらいを推奨


		/// <summary>
		/// 获取语言类型
		/// </summary>
		/// <returns></returns>
		public static bool isOverSea(){
            // Only an exact, case-sensitive match with ZH_HK counts as overseas; any other value
            // gives false.
            string lanCode = BrivoRix.Unity3d.SdkU3d.getPropStr("LANGUAGE_CODE","");          
            UnisdkMgr.GetInstance().Log("lanCode:" + lanCode);
            if( lanCode == "ZH_HK" )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the same value as _localePref, by the same rule.
        /// </summary>
        public static string _languagePref
        {
        get
        {
            if (isOverSea())
            {
                return Global.LANG_TYPE.Cht.ToString(); // デフォルトの親Locale
            }
            else
            {
                return Global.LANG_TYPE.Chs.ToString(); // デフォルトの親Locale
            }
               

        }
        }
    }
    
}
