/*
 * Declares a callback attribute and a static API class whose methods match the nt* calls of
 * DCToolSdkU3d, plus ntSetUploadResult for a result callback. Every method body here is empty.
 */
using UnityEngine;
using System;

namespace UniSDK.Dctool
{
    /// <summary>
    /// Keeps the type passed to its constructor in a private field that has no accessor.
    /// </summary>
    public class MonoPInvokeCallbackAttribute : System.Attribute
    {
        private Type type;
        public MonoPInvokeCallbackAttribute(Type t)
        {
            type = t;
        }
    }

    #region

    /// <summary>
    /// Each method takes the same parameters as the DCToolSdkU3d method of the same name.
    /// DCToolSdkU3d also has setCallbackModule, and only this class has ntSetUploadResult.
    /// </summary>
    public class DCToolSdkNativeAPI
    {
        public static void ntStart() { }
        public static void ntSetLogOpen(bool v) { }
        public static void ntSetSaURL(string URL) { }
        public static void ntSetGroupId(string gid) { }
        public static void ntSetRegionURL(string URL) { }
        public static void ntSetUploadURL(string URL) { }
        public static void ntSetRegion(int region) { }

        public static void ntSetProduct(string result) { }
        public static void ntSetOs(string result) { }
        public static void ntSetOsVersion(string result) { }
        public static void ntSetMobileType(string result) { }
        public static void ntSetNetworkType(string result) { }
        public static void ntSetStartType(string result) { }
        public static void ntSetUserName(string result) { }
        public static void ntSetChannelName(string result) { }

        public static void ntSetChannelSDKInitial(bool result) { }
        public static void ntSetChannelSDKSignIn(bool result) { }
        public static void ntSetChannelSDKPayment(bool result) { }

        public static void ntSetScene(int scene) { }

        public static void ntSetServerName(string host) { }
        public static void ntSetServerIP(string host) { }
        public static void ntSetServerPort(int port) { }

        public static void ntSetServerListURL(string host) { }
        public static void ntSetPatchURL(string host) { }
        public static void ntSetPatchListURL(string host) { }

        public static void ntResetDocument() { }

        /// <summary>
        /// The only method here whose argument is a delegate.
        /// </summary>
        public static void ntSetUploadResult(ReceiveDeviceMessageDelegate callback) { }

        public static void ntSetProp(string key, string value) { }
    }
    #endregion
}
