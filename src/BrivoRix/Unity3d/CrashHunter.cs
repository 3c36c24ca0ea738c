/*
 * A static crash-reporting facade whose methods all have empty bodies. Calling any of them reports
 * nothing. The three string-returning methods always return "ok" whatever their arguments are.
 */
using UnityEngine;

namespace BrivoRix.Unity3d
{
    public class CrashHunter : MonoBehaviour
    {

        public static void startHunter4CS()
        {

        }

        public static void start()
        {

        }

        public static void setProjectInfo(string projectID, string appKey)
        {

        }

        public static void setVersion(string engineVersion, string resVersion)
        {

        }

        public static void setUserInfo(string server_name, string uid, string username)
        {

        }

        public static void postScriptDump(string file_name, string content)
        {

        }

        public static string postMessage(string title, string msg)
        {
            return "ok";
        }

        public static string postUserInfo(string urs, string uid, string user_name, string server_name)
        {
            return "ok";
        }

        public static string postUserInfo(string uid, string user_name, string server_name)
        {
            return "ok";
        }
    }
}
