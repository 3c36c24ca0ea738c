/*
 * Danmaku view component whose methods all return immediately, so the calls NtDanmakuManager makes
 * on it change nothing here.
 */
using UnityEngine;

public class NtDanmakuObject : MonoBehaviour
{
    public void Init()
    {
        return;
    }

    public void SetVisibility(bool v)
    {
        return;
    }

    public void AddDanmaku(string content)
    {
        return;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        return;
    }

    void OnDestroy()
    {
        return;
    }
}
