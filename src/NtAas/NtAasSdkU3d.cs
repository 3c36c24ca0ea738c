/*
 * Static entry points through which NtAasManager reaches the anti-addiction SDK: server route
 * setup, info queries, kick notices, foreground and background changes, and logout.
 */
using UnityEngine;


namespace NtAas
{
    public class NtAasSdkU3d : MonoBehaviour
    {
        static void log(string msg)
        {
        }

        public static void setCallbackModule(string module)
        {
        }

        public static void InitServerInfo(int nDelegateType, string strServerUrl, bool bShowLog)
        {
        }

        public static void SendGetInfoMsg(string strSelfSessionID, string strSelfUserID, string strSelfSignID)
        {
        }

        public static void SendKickRoleMsg()
        {
        }

        public static void AppChangeToFront()
        {
        }

        public static void AppChangeToBack()
        {
        }

        public static void Logout()
        {
        }
    }
}
