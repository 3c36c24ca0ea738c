using System;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// Who the client is to the server: the device's udid, the viewer id and short udid the server
    /// gave at sign-up, and the session id of the current login. The udid and the viewer id are kept
    /// in the save data; every request carries them (see NetworkManager).
    /// </summary>
    public partial class Certification
    {
        private const string UDID_KEY = "udid";
        private const string KEYCHAIN_VIEWER_ID_KEY = "keychain_viewer_id";

        public static int ViewerId;
        public static int ShortUdid;
        public static string Udid = "";
        public static string SessionId = "";

        /// <summary>Set from the sign-up answer: the server asks for the restricted resources.</summary>
        public static bool IsBanshuFlag;

        /// <summary>Whether the restricted resources are in use.</summary>
        public static bool IsBanshuOpen
        {
            get { return IsBanshuFlag; }
        }

        // Account of the PC store, sent with its purchases.
        public static string dmmViewerId = "";
        public static string dmmOnetimeToken = "";

        /// <summary>
        /// Reads the udid and viewer id kept in the save data, and makes a udid when there is none.
        /// </summary>
        public void Initialize()
        {
            Udid = PlayerPrefs.GetString(UDID_KEY, "");
            if (string.IsNullOrEmpty(Udid))
            {
                GenerateUdid();
            }
            int viewerId;
            if (int.TryParse(GetKeyChainViewerId(), out viewerId))
            {
                ViewerId = viewerId;
            }
        }

        /// <summary>Makes a new udid for this device and keeps it.</summary>
        public void GenerateUdid()
        {
            Udid = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(UDID_KEY, Udid);
            PlayerPrefs.Save();
        }

        public static string GetKeyChainViewerId()
        {
            return PlayerPrefs.GetString(KEYCHAIN_VIEWER_ID_KEY, "");
        }

        public static void SetKeyChainViewerId(string viewerId)
        {
            PlayerPrefs.SetString(KEYCHAIN_VIEWER_ID_KEY, viewerId);
            PlayerPrefs.Save();
        }

        /// <summary>Forgets the account: ids, session and what is kept of them.</summary>
        public static void InitializeFileds()
        {
            ViewerId = 0;
            ShortUdid = 0;
            Udid = "";
            SessionId = "";
            IsBanshuFlag = false;
            PlayerPrefs.DeleteKey(UDID_KEY);
            PlayerPrefs.DeleteKey(KEYCHAIN_VIEWER_ID_KEY);
            PlayerPrefs.Save();
        }
    }
}
