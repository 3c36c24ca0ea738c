/*
 * Carries a scene change through an empty in-between scene. Once the shared scene manager exists,
 * it unloads all assets unless asked to keep them, loads the next scene asynchronously, passes the
 * requested state name to the new scene's state machine and then removes itself. All three steps
 * read the manager's SceneChangeParameter, so that parameter must be filled in before this scene
 * starts.
 */
using NativeHelper;
using System.Collections;
using Wizard;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cute
{
public class BlankScene : MonoBehaviour
{
    /// <summary>
    /// コルーチンを使用する場合はStartで開始を指示する
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        // Kept alive across the load so that this coroutine keeps running after the next scene
        // replaces the current one.
        DontDestroyOnLoad(gameObject);

        // シーン管理部の準備を待つ
        while (Cute.Toolbox.SceneManager == null)
        {
            yield return 0;
        }

        yield return StartCoroutine(ClearResource(Cute.Toolbox.SceneManager.SceneChangeParameter.KeepAssets));

        yield return StartCoroutine(LoadLevel(Cute.Toolbox.SceneManager.SceneChangeParameter.NextScene));

        // Stateを変更する
        SetState(Cute.Toolbox.SceneManager.SceneChangeParameter.NextState);

        //ゲームオブジェクトをすべて削除する
        Destroy(gameObject);
    }

    IEnumerator ClearResource(bool bKeepAssets)
    {
        if (!bKeepAssets)
        {
            Cute.Toolbox.AssetManager.UnloadAssetAll();
        }

        yield return null;
    }

    IEnumerator LoadLevel(SceneType scene)
    {
        // The scene is looked up by the enum member's name, so SceneType._Splash loads the scene
        // named "_Splash".
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.ToString());
        while (async.isDone == false)
        {
            yield return 0;
        }
    }


    //
    //StateFlowのシーン遷移
    //(StateMachineを探して、ChangeState を呼ぶだけ)
    //
    void SetState(string state)
    {
        // An empty name, or no object named StateMachine in the new scene, leaves the new scene's
        // states as they are.
        if (string.IsNullOrEmpty(state))
            return;

        GameObject obj = GameObject.Find("StateMachine");
        if (obj == null)
            return;

        Cute.SceneState scene_state = obj.GetComponent<Cute.SceneState>();
        scene_state.ChangeState(state);
    }
}

}
