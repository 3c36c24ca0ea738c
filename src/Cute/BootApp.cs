/*
 * Starts the application. It makes sure only one copy is running, waits for the boot system,
 * initializes the SDK manager, keeps the screen awake and asks the scene manager for the first
 * scene. The single-instance check holds a named mutex in Toolbox, so the mutex stays held while
 * the process runs. The first scene is the static BootScene when it has been set, and the splash
 * scene otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cute;
using NativeHelper;
using UnityEngine;
using UnityEngine.SceneManagement;
using Wizard;
using Wizard.Network;
using Wizard.UI;
using Object = UnityEngine.Object;

namespace Cute
{
public class BootApp : MonoBehaviour
{
    /// <summary>
    /// When this is set before Start reaches changeScene, the scene it names replaces the splash
    /// scene as the first scene.
    /// </summary>
    public static string BootScene;
    private bool IsFixScreenOrientationEnd;

    /// <summary>
    /// コルーチンを使用する場合はStartで開始を指示する
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {

        // 画面の向きが変になる問題の修正（実機向けには効果なしと思われます。エディタで発生するらしい）
        FixWrongScreenOrientation();

        // 相互排他的に起動するためのプログラム
        createMutex();

        // OSXのプロセス制限
        restrainOSXProcess();

        // Steamのクライアント起動チェック/起動
        startSteamClient();
       
        // システム部の準備を待つ
        while( Cute.Toolbox.BootSystem == null )
        {
            yield return 0;
        }

        UnisdkMgr.GetInstance().App_channel.Contains("yykj");
        UnisdkMgr.GetInstance().Init();

        NgPushMgr.instance.ToString();
        // -1 is Unity's SleepTimeout.NeverSleep, so the display does not dim while the game is
        // running.
        Screen.sleepTimeout = -1;

        changeScene();
    }

    /// <summary>
    /// 相互排他的に起動するためのプログラム
    /// </summary>
    private void createMutex()
    {
        // When the SDK plugin reports that it is installed, the single-instance check is skipped
        // entirely.
        if (BrivoRix.Unity3d.SdkU3d.isInstallPlugin())
        {
            return;
        }

        // The Global\ prefix puts the name in the machine-wide namespace on Windows, so the mutex
        // is shared across user sessions.
        Cute.Toolbox.mute = new Mutex(false, "Global\\NtShadowversePcPlatformGlobalThread");
        // WaitOne with a zero timeout returns at once. A false result means another process
        // already owns the mutex, so this copy releases its handle and quits with a message.
        if (Cute.Toolbox.mute != null && !Cute.Toolbox.mute.WaitOne(0, false))
        {
            Cute.Toolbox.mute.Close();
            Cute.Toolbox.mute = null;

            // Traditional Chinese systems get the message in traditional characters, and every
            // other language gets the simplified one.
            switch (Application.systemLanguage) {
                case SystemLanguage.ChineseTraditional:
                    NtCustomPlugin.QuitApplication("無法打開", "《影之詩》已經在運行中");
                    break;
                case SystemLanguage.ChineseSimplified:
                default:
                    NtCustomPlugin.QuitApplication("无法打开", "《影之诗》已经在运行中");
                    break;
            }
        }
    }

    /// <summary>
    /// Steamクライアントを開く処理
    /// </summary>
    private void startSteamClient()
    {
    }

    private void restrainOSXProcess()
    {
    }

    IEnumerator copyObbSounds()
    {
        while (Cute.Toolbox.SavedataManager == null || Cute.Toolbox.QualityManager == null){
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        GameObject CamObject = (GameObject)Resources.Load("Prefab/ObbCamera");
        GameObject ShiftObject = (GameObject)Resources.Load("Prefab/ObbShifter");
        GameObject CamObj = Instantiate(CamObject);
        GameObject shiftObj = Instantiate(ShiftObject);
        while (GameObject.Find("ObbShifter(Clone)")){
            yield return null;
        }

        Destroy(CamObj);
        Destroy(shiftObj);
    }

    private void changeScene()
    {
        // The one-argument call passes no state name, while the splash call passes an empty one.
        if( BootScene != null ){
            Cute.Toolbox.SceneManager.ChangeScene( BootScene );
        }else{
            Cute.Toolbox.SceneManager.ChangeScene( SceneType._Splash, "" );
        }
    }


    // 画面の向きが変になる問題のフェールセーフ
    private void FixWrongScreenOrientation()
    {
    }

    // 画面の向きが変になる問題のフェールセーフ
    IEnumerator ForceAndFixLandscape()
    {
        var before = ScreenOrientation.Portrait;

        // この処理を3回繰り返す
        for (int i = 0; i < 3; i++)
        {
            // 向きを切り替えて、実際に変化するまで待つ
            var current = before == ScreenOrientation.Portrait || before == ScreenOrientation.PortraitUpsideDown
                ? ScreenOrientation.AutoRotation
                : ScreenOrientation.Portrait;
            Screen.orientation = current;
            yield return new WaitWhile(() => before == Screen.orientation);

            before = Screen.orientation;
            yield return new WaitForSeconds(0.5f);
        }

        IsFixScreenOrientationEnd = true;
    }
}

}
