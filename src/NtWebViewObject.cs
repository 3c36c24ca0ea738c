/*
 * Holds the web view operations that the manager calls: setup, callback target, visibility, back
 * navigation, URL loading and margins. Every body here is empty, so these calls return without
 * changing any state.
 */
using UnityEngine;

public class NtWebViewObject : MonoBehaviour
{
    public void Init()
    {
    }

    /// <summary>
    /// 设置webobj
    /// </summary>
    /// <param name="gameobjct"></param>
    public void SetCallback(string gameobjct)
    {

    }

    /// <summary>
    /// 设置是否可视
    /// </summary>
    /// <param name="v"></param>
    public void SetVisibility(bool v)
    {

    }

    /// <summary>
    /// 返回之前的页面
    /// </summary>
    public void LoadBackView()
    {
    }

    public void LoadURL(string url)
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    void OnDestroy()
    {

    }

}
