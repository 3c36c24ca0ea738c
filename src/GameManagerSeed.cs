/*
 * Makes sure a GameMgr object exists. If none is found, the GameMgr scene is loaded additively and
 * each frame is awaited until the load finishes; then this seed object is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManagerSeed : MonoBehaviour
{
    IEnumerator Start()
    {
        if (GameObject.Find("GameMgr") == null)
        {
            AsyncOperation async = SceneManager.LoadSceneAsync("GameMgr", LoadSceneMode.Additive);
            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (!async.isDone);
        }
        // Runs whether or not a load was needed.
        Destroy(this.gameObject);
    }
}
