/*
 * Removes a leftover ObbShifter clone if one exists and then destroys its own object, doing
 * nothing else.
 */
using System.Collections;
using Cute;
using UnityEngine;

namespace Cute
{

public class DebugSeed : MonoBehaviour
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

        Destroy(gameObject);
        yield break;
    }
}

}
