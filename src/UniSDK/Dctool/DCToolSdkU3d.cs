/*
 * A static facade that DCToolManager calls to build and send each report. It has configuration
 * setters, ntSetProp for free key/value pairs, ntSetScene and ntSetStartType for DCToolConstant
 * codes, and ntStart to finish. Every method body is empty, so every call returns without effect,
 * and the class keeps no state even though it is a MonoBehaviour.
 */
using UnityEngine;

namespace UniSDK.Dctool
{
    public class DCToolSdkU3d : MonoBehaviour
    {

        /// <summary>
        /// DCToolManager.GetInstance passes the name of its GameObject, DCToolManager.
        /// </summary>
        public static void setCallbackModule(string module)
        {
        }
        /// <summary>
        /// DCToolManager calls this last in each report, after all fields are set.
        /// </summary>
        public static void ntStart()
        {
        }
        public static void ntSetLogOpen(bool v)
        {
           
        }
        public static void ntSetSaURL(string URL)
        {
           
        }
        public static void ntSetGroupId(string gid)
        {
           
        }
        public static void ntSetRegionURL(string URL)
        {
           
        }
        public static void ntSetUploadURL(string URL)
        {
           
        }
        public static void ntSetRegion(int region)
        {
           
        }
        public static void ntSetProduct(string result)
        {
           
        }
        public static void ntSetOs(string result)
        {
           
        }
        public static void ntSetOsVersion(string result)
        {
           
        }
        public static void ntSetMobileType(string result)
        {
           
        }
        public static void ntSetNetworkType(string result)
        {
           
        }
        public static void ntSetStartType(string result)
        {
           
        }
        public static void ntSetUserName(string result)
        {
            
        }
        public static void ntSetChannelName(string result)
        {
           
        }
        public static void ntSetChannelSDKInitial(bool result)
        {
           
        }
        public static void ntSetChannelSDKSignIn(bool result)
        {
           
        }
        public static void ntSetChannelSDKPayment(bool result)
        {
           
        }
        public static void ntSetScene(int scene)
        {
           
        }

        public static void ntSetServerName(string host)
        {
           
        }

        /// <summary>
        /// DCToolManager passes its ServerUrl value here.
        /// </summary>
        public static void ntSetServerIP(string host)
        {
           
        }
        public static void ntSetServerPort(int port)
        {
           
        }
        public static void ntSetServerListURL(string host)
        {
            
        }
        public static void ntSetPatchURL(string host)
        {
           
        }
        public static void ntSetPatchListURL(string host)
        {
            
        }
        public static void ntResetDocument()
        {
            
        }
        /// <summary>
        /// DCToolManager uses keys such as error_log, http_code, scene_id and play_stage. Values
        /// are strings, so the caller formats numbers and bools.
        /// </summary>
        public static void ntSetProp(string key, string value)
        {

        }

        private static void log(string msg)
        {
        }
    }
}
