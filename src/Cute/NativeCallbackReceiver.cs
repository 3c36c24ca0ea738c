/*
 * Collects handlers for screenshot events in one multicast delegate. AddCallbackScreenCapture
 * appends a handler and ClearCallbackScreenCapture drops them all. OnScreenCapture invokes every
 * registered handler in the order they were added, and does nothing when none are registered.
 */
using UnityEngine;
using Cute;

namespace Cute
{
public class NativeCallbackReceiver : MonoBehaviour, IManager
{
    public delegate void CallbackFunc();
    public CallbackFunc _callbackOnScreenCapture;

    // Use this for initialization
    void Start()
    {
    }

    void OnApplicationQuit()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    void OnApplicationFocus(bool focusStatus)
    {
    }


    public void AddCallbackScreenCapture(CallbackFunc cf)
    {
        _callbackOnScreenCapture += cf;
    }

    public void ClearCallbackScreenCapture()
    {
        _callbackOnScreenCapture = null;
    }

    //
    // スクリーンショットを撮った時のコールバック
    //
    public void OnScreenCapture()
    {
        if (_callbackOnScreenCapture != null){
            _callbackOnScreenCapture();
        }
    }

    //
    // バッテリー残量低下時のコールバック
    //
    public void OnCatchLawBattery()
    {
    }
}

}
