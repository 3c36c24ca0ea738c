/*
 * Runs coroutines for plain C# code through a lazily created singleton whose MonoBehaviour host
 * comes from the Prefab/Game/_BattleCoroutine resource. Start and stop calls forward to that host.
 */
using System.Collections;
using UnityEngine;

public class BattleCoroutine
{
    private static BattleCoroutine m_instance;

    public static BattleCoroutine GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new BattleCoroutine();
        }

        // Checked on every call, so if loading or instantiating the prefab fails, the host stays
        // null and the next GetInstance tries again.
        if (_coroutineObject == null)
        {
            GameObject obj = Object.Instantiate(Resources.Load("Prefab/Game/_BattleCoroutine")) as GameObject;
            if (null != obj)
            {
                // Takes the MonoBehaviour found on the instance as the host.
                _coroutineObject = obj.GetComponent<MonoBehaviour>();
            }
        }

        return m_instance;
    }

    private static MonoBehaviour _coroutineObject;

    /// <summary>
    /// コルーチン
    /// </summary>
    /// <param name="enumerator"></param>
    /// <returns></returns>
    public Coroutine StartCoroutine(IEnumerator enumerator)
    {
        return _coroutineObject.StartCoroutine(enumerator);
    }

    /// <summary>
    /// コルーチン全てを止める
    /// </summary>
    public void StopAllCoroutines()
    {
        _coroutineObject.StopAllCoroutines();
    }

    /// <summary>
    /// コルーチンを止める
    /// </summary>
    public void StopCoroutine(IEnumerator enumerator)
    {
        // A null argument returns without touching the host.
        if (enumerator == null)
        {
            return;
        }

        _coroutineObject.StopCoroutine(enumerator);
    }

    public void StopCoroutine(Coroutine enumerator)
    {
        if (enumerator == null)
        {
            return;
        }

        _coroutineObject.StopCoroutine(enumerator);
    }
}
