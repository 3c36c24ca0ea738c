/*
 * Removes a leftover ObbShifter clone and adds the _Game scene on top of the current one. It then
 * waits until loading finishes and destroys itself.
 */
using System.Collections;
using Cute;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cute
{

public class GameSeed : MonoBehaviour
{
    /// <summary>
    /// コルーチンを使用する場合はStartで開始を指示する
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        GameObject obj = GameObject.Find("ObbShifter(Clone)");
        if(obj != null)
        {
            Destroy(obj);
        }

        // The name check stops a second copy of _Game from being added when one is already loaded.
        if(GameObject.Find("_Game") == null){
            AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("_Game", LoadSceneMode.Additive);
            do {
                yield return new WaitForEndOfFrame();
            } while (!async.isDone);
        }

        Destroy(gameObject);
    }
}

}
