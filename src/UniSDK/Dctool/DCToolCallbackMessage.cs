/*
 * A component that GetInstance attaches to the DCToolManager object; OnSdkMsgCallback ignores its
 * message.
 */
using UnityEngine;
using SimpleJson;
using System;

//EventMessage的回调函数都写这

namespace UniSDK.Dctool
{
    public class DCToolCallbackMessage : MonoBehaviour
    {
        public void OnSdkMsgCallback(String msg)
        {
        }
    }
}
