/*
 * Prepares networking at boot and stays alive across scene loads. After the boot system and
 * network manager exist, it registers itself in Toolbox, starts login when _autoSetup is on, and
 * resolves the saved language. Start then waits for the static IsDoneLanguageSetting to become
 * true, which this code does only when a language is already saved. SetupNetworkCertification is
 * meant for an existing user: it waits for the game start check and then initializes the asset
 * manifest.
 */
using System.Collections;
using UnityEngine;
using Wizard;
using Wizard.UI;

namespace Cute
{
public class BootNetwork : MonoBehaviour
{
    public bool _autoSetup;

    public bool IsDoneGameStartCheck { get; set; }

    public static bool IsDoneLanguageSetting;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator Start()
    {
        while( Cute.Toolbox.BootSystem == null )
        {
            yield return 0;
        }

        while (Cute.Toolbox.NetworkManager == null)
        {
            yield return 0;
        }

        Cute.Toolbox.BootNetwork = this;

        if (_autoSetup)
        {
            SetupNetwork();
        }

        SetupNetworkLanguage();

        while (IsDoneLanguageSetting == false)
        {
            yield return 0;
        }
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// 通信の初期設定を行う
    /// </summary>
    public void SetupNetwork()
    {
        // Once the check is done, further calls do nothing. Before that, each call starts another
        // login coroutine.
        if (IsDoneGameStartCheck == false)
        {
            StartCoroutine(SetupNetworkCoroutine());
        }
    }

    /// <summary>
    /// 言語設定の初期設定を行う
    /// </summary>
    public void SetupNetworkLanguage()
    {
        // A missing key falls back to Chs. So only a stored empty string, or a stored Jpn that
        // gets cleared below, reaches the unset branch.
        string type = Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", Global.LANG_TYPE.Chs.ToString());

        // A saved Jpn setting is deleted together with the sound language key and all downloaded
        // asset files and cached bundles. It is then handled as if no language had been saved.
        if (type == "Jpn")
        {
            Cute.Toolbox.SavedataManager.DeleteKey("LANG_SETTING");
            Cute.Toolbox.SavedataManager.DeleteKey("LANG_SOUND_SETTING");
            type = "";
            
            Cute.Toolbox.AssetManager.ClearAllAssetFile();
            Cute.Toolbox.AssetManager.ClearAssetCacheAssetBundle();
        }

        // With no language, only the scheme and server URL are set and IsDoneLanguageSetting stays
        // false, so Start keeps waiting.
        if (string.IsNullOrEmpty(type))
        {
            CustomPreference.SetScemeMode(SystemDefine._scheme);
            CustomPreference.SetApplicationServerURL(SystemDefine._applicationServerUrl);
        }
        else
        {
            IsDoneLanguageSetting = true;
        }
    }

    // 本来はパスワードの認証も行うが今はこれで動作させる
    IEnumerator SetupNetworkCoroutine()
    {
        if (IsDoneGameStartCheck)
        {
            yield break;
        }

        yield return StartCoroutine(Cute.Toolbox.NetworkManager._certification.Login());
    }

    /// <summary>
    /// 差分クライアントを含めた、ネットワークの初期設定を行う（ユーザが既に存在することが条件）
    /// </summary>
    public IEnumerator SetupNetworkCertification()
    {
        SetupNetwork();

        while (IsDoneGameStartCheck == false)
        {
            yield return 0;
        }

        bool isPath = false;

        // チュートリアル未完了の場合
        if (Wizard.Data.Load.data._userTutorial.tutorial_step != 100)
        {
            isPath = true;
        }
        yield return StartCoroutine(Cute.Toolbox.AssetManager.InitializeManifest(null, isPath));
    }
}

}
