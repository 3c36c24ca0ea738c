/*
 * A global registry of static references to the framework's managers, which components fill in
 * from their own Start methods, as SavedataManager and SceneManager do. isFrameWorkLoaded reports
 * readiness only when ten core references are all set. Clear resets most of them.
 */
using UnityEngine;

namespace Cute
{
    public class Toolbox
    {
        private enum SYSTEM_INIT
        {
            SYSTEM_NOT_READY = 0,
            SYSTEM_READY
        }
        
        public static bool isLoadFromLocal = false;
        public static bool isLoadLocalSound = false;

        // マネージャークラス
        public static BootSystem BootSystem = null;
        public static BootNetwork BootNetwork = null;
        public static SceneManager SceneManager = null;
        public static NetworkManager NetworkManager = null;
        public static AssetManager AssetManager = null;
        public static SavedataManager SavedataManager = null;
        public static DeviceManager DeviceManager = null;
        public static QualityManager QualityManager = null;
        public static ResourcesManager ResourcesManager = null;
        public static AudioManager AudioManager = null;
        public static MovieManager MovieManager = null;
        public static DebugManager DebugManager = null;
        public static ServerListManager ServerListManager = null;
        public static TitleUI TitleUI = null;

        public static System.Threading.Mutex mute;
        

        /// <summary>
        /// top戻り
        /// </summary>
        public static void Clear()
        {
            // Nulls the ten references that isFrameWorkLoaded checks, plus ServerListManager, so
            // isFrameWorkLoaded returns false until each manager registers again. MovieManager,
            // DebugManager and TitleUI keep their values.
            BootSystem = null;
            BootNetwork = null;
            SceneManager = null;

            NetworkManager = null;
            AssetManager = null;
            SavedataManager = null;
            DeviceManager = null;
            QualityManager = null;
            ResourcesManager = null;
            AudioManager = null;

            ServerListManager = null;
        }

        public static bool isFrameWorkLoaded()
        {
            // ServerListManager, MovieManager, DebugManager and TitleUI are not checked, so the
            // framework counts as loaded without them.
            if (    null != BootSystem      &&
                    null != BootNetwork     &&
                    null != SceneManager    &&
                    null != NetworkManager  &&
                    null != AssetManager    &&
                    null != SavedataManager &&
                    null != DeviceManager   &&
                    null != QualityManager  &&
                    null != ResourcesManager  &&
                    null != AudioManager){
                return true;
            }

            return false;
        }
    }
}
