/*
 * Adds the _Network scene on top of the current one unless an object named _Network already
 * exists. It waits frame by frame until the load completes, then destroys itself.
 */
using System.Collections;
using Cute;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cute
{

public class NetworkSeed : MonoBehaviour
{
    static private AsyncOperation async;

    /// <summary>
    /// コルーチンを使用する場合はStartで開始を指示する
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        if (GameObject.Find("_Network") == null)
        {
            async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("_Network", LoadSceneMode.Additive);
            do
            {
                yield return new WaitForEndOfFrame();
            } while (!async.isDone);
        }

        Destroy(this.gameObject);
    }
}

}
