/*
 * Provides one persistent CrashHunterManager object that collects version, user and server details
 * for CrashHunter. GetInstance finds or creates the component, names its GameObject, makes sure
 * Hunter4CS is attached, and marks it to survive scene loads. The properties read their values
 * live from device, save-data, SDK and player state on each access. Init and SetUserInfo then
 * forward those values to CrashHunter's static methods.
 */
using UnityEngine;
using BrivoRix.Unity3d;
using Cute;

namespace BrivoRix.Unity3d
{
    public class CrashHunterManager : MonoBehaviour
    {
        private static CrashHunterManager instance;
        /// <summary>
        /// Setup runs only while the cached instance is null. A scene object that already has the
        /// component is reused instead of being duplicated, and later calls return the cached
        /// instance directly.
        /// </summary>
        public static CrashHunterManager GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CrashHunterManager)) as CrashHunterManager;

                GameObject obj;
                if (instance == null)
                {
                    //场景中不存在
                    obj = new GameObject();
                    instance = obj.AddComponent<CrashHunterManager>();
                }
                else
                {
                    obj = instance.gameObject;
                }

                obj.name = "CrashHunterManager";
                // Hunter4CS is added at most once, even when an existing scene object is reused.
                if (obj.GetComponent<Hunter4CS>() == null)
                {
                    obj.AddComponent<Hunter4CS>();
                }
                DontDestroyOnLoad(obj);
            }

            return instance;
        }

        public string ProjectID = "YOUR_PROJECT_ID";
        public string AppKey = "YOUR_APP_KEY";

        public string AppVersion
        {
            get
            {
                return Toolbox.DeviceManager.GetAppVersionName();
            }
        }

        public string ResourceVersion
        {
            get
            {
                // Falls back to the given default string when no "RES_VER" value has been saved.
                return Toolbox.SavedataManager.GetString("RES_VER", "10000200");
            }
        }

        public string UID
        {
            get
            {
                return UnisdkMgr.GetInstance().UID;
            }
        }

        public string UserName
        {
            get
            {
                return Wizard.PlayerStaticData.UserName;
            }
        }

        public string ServerName
        {
            get
            {
                // Returns an empty string when either the server list manager or its current
                // server entry is null, so callers never receive null here.
                if (Toolbox.ServerListManager != null && Toolbox.ServerListManager.CurServerInfo != null)
                {
                    return Toolbox.ServerListManager.CurServerInfo.ServerName;
                }
                return string.Empty;
            }
        }

        //初始化
        public void Init()
        {
            CrashHunter.startHunter4CS();
            CrashHunter.setVersion(AppVersion, AppVersion);
        }

        public void SetUserInfo()
        {
            // The three properties are evaluated at call time, so the user info reflects whatever
            // login and server state is current when this runs.
            CrashHunter.setUserInfo(ServerName, UID, UserName);
        }
    }
}
